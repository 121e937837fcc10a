using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The banner with the name of the place the player enters: it fades in over the HUD, stays and fades out, then
	/// the callback runs. Prefab Resources/UI/Components/CmpEnterDungeon: a UIWidget on the root; child "Name" (UILabel).
	/// </summary>
	public class CmpEnterDungeon : TinyCmp
	{
		const string CMP_NAME = "CmpEnterDungeon";
		static GameObject prefab;

		[NonSerialized] public UIWidget main;
		[NonSerialized] public UILabel Name_UILabel;

		public static void ShowDungeonEnter(DungeonNameParams showParams, string name, Action onDone)
		{
			CmpEnterDungeon cmp = UIComponents.ObjFromPrefab<CmpEnterDungeon>(ref prefab, CMP_NAME, UI.labelOverlay.cachedTransform) as CmpEnterDungeon;
			if (cmp.main == null)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.main = cmp.gameObject.GetComponent<UIWidget>();
				cmp.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
			}
			cmp.Name_UILabel.text = name;
			Game.StartCR(cmp.ShowCR(showParams, onDone));
		}

		IEnumerator ShowCR(DungeonNameParams showParams, Action onDone)
		{
			yield return Coroutines.Fade(main, 0f, 1f, showParams.fadeInTime);
			yield return new WaitForSeconds(showParams.displayTime);
			yield return Coroutines.Fade(main, 1f, 0f, showParams.fadeOutTime);
			Destroy();
			if (onDone != null)
			{
				onDone();
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
