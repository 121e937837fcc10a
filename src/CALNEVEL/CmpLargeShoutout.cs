using System;
using System.Collections;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A large text shouted across the HUD (ScreenHUD.currentLargeShoutout): it pops in, stays and fades.
	/// Prefab Resources/UI/Components/CmpLargeShoutout: a UILabel on the root.
	/// </summary>
	public class CmpLargeShoutout : TinyCmp
	{
		const string CMP_NAME = "CmpLargeShoutout";
		public const float SHOW_TIME = 1.5f;
		public const float FADE_TIME = 0.3f;
		static GameObject prefab;

		[NonSerialized] public UILabel label;

		public static CmpLargeShoutout Spawn(Transform parent, string text)
		{
			CmpLargeShoutout cmp = UIComponents.ObjFromPrefab<CmpLargeShoutout>(ref prefab, CMP_NAME, parent) as CmpLargeShoutout;
			if (cmp.label == null)
			{
				cmp.label = cmp.gameObject.GetComponent<UILabel>();
			}
			cmp.label.text = text;
			cmp.label.alpha = 1f;
			cmp.transform.Pop(0.15f, 0.15f);
			Game.StartCR(cmp.ShowCR());
			return cmp;
		}

		IEnumerator ShowCR()
		{
			yield return new WaitForSeconds(SHOW_TIME);
			yield return Coroutines.Fade(label, 1f, 0f, FADE_TIME);
			Destroy();
		}

		public override void Destroy()
		{
			base.Destroy();
			if (ScreenHUD.currentLargeShoutout == this)
			{
				ScreenHUD.currentLargeShoutout = null;
			}
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
