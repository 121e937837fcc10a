using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A loot of a list of found loot: its icon in its rarity frame and its name in its colours; in a scrolling list it
	/// drags the scroll view. Prefab Resources/UI/Components/CmpLootItem: children "Frame", "Icon" (UISprite),
	/// "Name" (UILabel, TinyLabel); a UIDragScrollView on the root.
	/// </summary>
	public class CmpLootItem : TinyCmp
	{
		const string CMP_NAME = "CmpLootItem";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UIDragScrollView CmpLootItem_UIDragScrollView;
		[NonSerialized] public int index;

		public static CmpLootItem Spawn(Transform parent)
		{
			CmpLootItem cmp = UIComponents.ObjFromPrefab<CmpLootItem>(ref prefab, CMP_NAME, parent) as CmpLootItem;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Frame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Frame_UISprite", dic);
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
				cmp.Name_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Name_TinyLabel", dic);
				cmp.CmpLootItem_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "CmpLootItem_UIDragScrollView", dic);
			}
			return cmp;
		}

		public void SetContent(ILootDrop loot, int index, bool scrollable)
		{
			this.index = index;
			Frame_UISprite.spriteName = loot.GetLootDropRarity().GetRarityFrameName();
			Icon_UISprite.atlas = loot.GetLootDropBigIconAtlas();
			Icon_UISprite.spriteName = loot.GetLootDropBigIconSpriteName();
			Name_UILabel.text = loot.GetLootDropName();
			Name_TinyLabel.SetColorAndStroke(loot.GetLootDropNameColorType(), loot.GetLootDropNameStrokeType());
			CmpLootItem_UIDragScrollView.enabled = scrollable;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
