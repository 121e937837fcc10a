/*
 * Displays a status effect icon with a stack count. In the effect's last two seconds the icon
 * flashes faster and faster. Spawn looks up the icon and the amount label on first use. SetContent
 * binds the effect, and the owner is expected to call Tick each frame. Destroy unbinds the effect
 * so Tick does nothing while the instance sits in the pool.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class CmpStatusEffect : TinyCmp
	{
		public static GameObject prefab;
		public static string cmpName = "cmpStatusEffect";
		public UISprite icon;
		public UILabel amount;
		private StatusEffect _statusEffect;
		private const float FLASH_DURATION = 2f;
		private const float START_FREQUENCY = 1f;
		private const float END_FREQUENCY = 5f;

		public static CmpStatusEffect Spawn(Transform parent, string transformName)
		{
			CmpStatusEffect cmpStatusEffect = UIComponents.ObjFromPrefab<CmpStatusEffect>(ref CmpStatusEffect.prefab, CmpStatusEffect.cmpName, parent) as CmpStatusEffect;
			if (cmpStatusEffect != null)
			{
				cmpStatusEffect.transform.name = transformName;
				if (cmpStatusEffect.icon == null)
				{
					cmpStatusEffect.icon = cmpStatusEffect.transform.GetComponent<UISprite>();
					cmpStatusEffect.amount = cmpStatusEffect.transform.Find("amountLabel").GetComponent<UILabel>();
				}
			}
			return cmpStatusEffect;
		}

		public override void Destroy()
		{
			base.Destroy();
			this._statusEffect = null;
			ObjectPooling.Despawn(this, CmpStatusEffect.cmpName);
		}

		public void SetContent(StatusEffect statusEffect, int count)
		{
			this._statusEffect = statusEffect;
			this.icon.spriteName = statusEffect.def.Icon;
			this.icon.alpha = 1f;
			// A count of 0 or 1 shows no number; 2 or more shows the count.
			this.amount.text = ((count <= 1) ? string.Empty : count.ToString());
		}

		/// <summary>
		/// The effect is a no-op when no status effect is bound; alpha only changes while
		/// currentDuration is below 2 seconds.
		/// </summary>
		public void Tick(float dt)
		{
			if (this._statusEffect == null)
			{
				return;
			}
			if (this._statusEffect.currentDuration < 2f)
			{
				float num = 2f - this._statusEffect.currentDuration;
				// num2 goes from 0 to 1 as the remaining duration falls from 2 to 0. Over the same
				// span the frequency b rises from 1 to 5.
				float num2 = num / 2f;
				float b = Mathf.Lerp(1f, 5f, num2);
				// Alpha is |cos(2π·num2·b)|. With 1.75 seconds left, num2 = 0.125 and b = 1.5,
				// which gives |cos(0.375π)| ≈ 0.38. With 1 second left, num2 = 0.5 and b = 3,
				// which gives 1.
				float alpha = Mathf.Abs(Mathf.Cos(6.28318548f * num2 * b));
				this.icon.alpha = alpha;
			}
		}
	}
}
