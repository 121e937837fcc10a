using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The choice between the two ways of a split in the path. Prefab Resources/UI/Components/CmpAreaSplitChoice:
	/// children "LeftButton" and "RightButton" (TinyButton, UISprite, BoxCollider2D).
	/// </summary>
	public class CmpAreaSplitChoice : TinyCmp
	{
		const string CMP_NAME = "CmpAreaSplitChoice";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyButton LeftButton_TinyButton;
		[NonSerialized] public TinyButton RightButton_TinyButton;

		public static CmpAreaSplitChoice Spawn(Transform parent)
		{
			CmpAreaSplitChoice cmp = UIComponents.ObjFromPrefab<CmpAreaSplitChoice>(ref prefab, CMP_NAME, parent) as CmpAreaSplitChoice;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.LeftButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "LeftButton_TinyButton", dic);
				cmp.RightButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "RightButton_TinyButton", dic);
			}
			return cmp;
		}

		public void SetContent(MapPathType leftPath, MapPathType rightPath, Action<MapPathType> onChoose)
		{
			LeftButton_TinyButton.clickCallback = () => Choose(onChoose, leftPath);
			RightButton_TinyButton.clickCallback = () => Choose(onChoose, rightPath);
		}

		void Choose(Action<MapPathType> onChoose, MapPathType path)
		{
			Destroy();
			onChoose(path);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
