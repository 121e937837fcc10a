using System.Collections;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A full screen sprite over the UI (UI.blackOverlay) that fades the screen to a colour and back.
	/// Prefab Resources/UI/Components/CmpOverlay: a UISprite (white, stretched over the screen) on the root.
	/// </summary>
	public class CmpOverlay : TinyCmp
	{
		const string CMP_NAME = "CmpOverlay";
		static GameObject prefab;

		public UISprite sprite;
		Coroutine _running;

		public static CmpOverlay Spawn(Transform parent)
		{
			CmpOverlay cmp = UIComponents.ObjFromPrefab<CmpOverlay>(ref prefab, CMP_NAME, parent) as CmpOverlay;
			if (cmp.sprite == null)
			{
				cmp.sprite = cmp.transform.GetComponent<UISprite>();
			}
			UI.SetMaxDimensions(cmp.sprite);
			cmp.sprite.alpha = 0f;
			return cmp;
		}

		public void FadeOut(float time)
		{
			Run(Coroutines.Fade(sprite, sprite.alpha, 0f, time));
		}

		public void RunOverlayParams(UIOverlayParams overlayParams)
		{
			Color c = overlayParams.color;
			c.a = sprite.alpha;
			sprite.color = c;
			Run(RunOverlayParamsCR(overlayParams));
		}

		IEnumerator RunOverlayParamsCR(UIOverlayParams overlayParams)
		{
			yield return Coroutines.Fade(sprite, sprite.alpha, overlayParams.maxAlpha, overlayParams.fadeInTime);
			yield return new WaitForSeconds(overlayParams.holdTime);
			yield return Coroutines.Fade(sprite, overlayParams.maxAlpha, 0f, overlayParams.fadeOutTime);
		}

		void Run(IEnumerator routine)
		{
			UI.SetMaxDimensions(sprite);
			if (_running != null)
			{
				Game.StopCR(_running);
			}
			_running = Game.StartCR(routine);
		}

		public override void Destroy()
		{
			base.Destroy();
			if (_running != null)
			{
				Game.StopCR(_running);
			}
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
