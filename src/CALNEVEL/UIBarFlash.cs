namespace CALNEVEL
{
	/// <summary>
	/// The animations of a HUD bar (HP or AP): a gain flash, and on a loss a drain fill that shows the lost part and
	/// empties toward the bar's value after a short hold.
	/// </summary>
	public class UIBarFlash
	{
		public const float DRAIN_HOLD_TIME = 0.4f;
		public const float DRAIN_SPEED = 0.8f;

		UISprite _drainFill;
		TinyUIAnim _barAnim;
		TinyUIAnim _iconAnim;
		UIAnimationType _barGain;
		UIAnimationType _barDrain;
		UIAnimationType _iconGain;
		UIAnimationType _iconDrain;
		float _holdTime;

		public UIBarFlash(UISprite drainFill, TinyUIAnim barAnim, TinyUIAnim iconAnim, UIAnimationType barGain, UIAnimationType barDrain, UIAnimationType iconGain, UIAnimationType iconDrain)
		{
			_drainFill = drainFill;
			_barAnim = barAnim;
			_iconAnim = iconAnim;
			_barGain = barGain;
			_barDrain = barDrain;
			_iconGain = iconGain;
			_iconDrain = iconDrain;
		}

		public void PlayGainAnimation()
		{
			Play(_barAnim, _barGain);
			Play(_iconAnim, _iconGain);
		}

		public void StartDrainAnimation(float ratio)
		{
			_holdTime = DRAIN_HOLD_TIME;
			Play(_barAnim, _barDrain);
			Play(_iconAnim, _iconDrain);
		}

		static void Play(TinyUIAnim anim, UIAnimationType type)
		{
			if (anim != null)
			{
				anim.gameObject.SetActive(true);
				anim.onAnimationFinished = () => anim.gameObject.SetActive(false);
				anim.PlayAnimation(type);
			}
		}

		public void Tick(float dt, float ratio)
		{
			if (_drainFill.fillAmount <= ratio)
			{
				_drainFill.fillAmount = ratio;
				return;
			}
			if (_holdTime > 0f)
			{
				_holdTime -= dt;
				return;
			}
			_drainFill.fillAmount = UnityEngine.Mathf.Max(ratio, _drainFill.fillAmount - DRAIN_SPEED * dt);
		}
	}
}
