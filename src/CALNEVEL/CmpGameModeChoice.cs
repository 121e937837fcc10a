using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The choice to enter a place (dungeon, minigame, fishing nook, warp portal) or walk on. Prefab
	/// Resources/UI/Components/CmpGameModeChoice: children "EnterButton" and "ContinueButton" (TinyButton, UISprite, BoxCollider2D).
	/// </summary>
	public class CmpGameModeChoice : TinyCmp
	{
		const string CMP_NAME = "CmpGameModeChoice";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyButton EnterButton_TinyButton;
		[NonSerialized] public TinyButton ContinueButton_TinyButton;

		public static CmpGameModeChoice Spawn(Transform parent)
		{
			CmpGameModeChoice cmp = UIComponents.ObjFromPrefab<CmpGameModeChoice>(ref prefab, CMP_NAME, parent) as CmpGameModeChoice;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.EnterButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "EnterButton_TinyButton", dic);
				cmp.ContinueButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "ContinueButton_TinyButton", dic);
			}
			return cmp;
		}

		public void SetContent(Action onEnter, Action onContinue)
		{
			EnterButton_TinyButton.clickCallback = () => Choose(onEnter);
			ContinueButton_TinyButton.clickCallback = () => Choose(onContinue);
		}

		void Choose(Action choice)
		{
			Destroy();
			choice();
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
