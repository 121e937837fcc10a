using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A small view of one equip slot of the current class: the icon of what is equipped there.
	/// Prefab Resources/UI/Components/CmpMiniEquipSlot: children "Frame" and "Icon" (UISprite).
	/// </summary>
	public class CmpMiniEquipSlot : TinyCmp
	{
		const string CMP_NAME = "CmpMiniEquipSlot";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public EquipSlotType slotType;
		[NonSerialized] public int slotIndex;

		public static CmpMiniEquipSlot Spawn(Transform parent)
		{
			CmpMiniEquipSlot cmp = UIComponents.ObjFromPrefab<CmpMiniEquipSlot>(ref prefab, CMP_NAME, parent) as CmpMiniEquipSlot;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Frame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Frame_UISprite", dic);
			}
			return cmp;
		}

		public void SetContent(EquipSlotType type, int index)
		{
			slotType = type;
			slotIndex = index;
			Refresh();
		}

		public void Refresh()
		{
			IInventoryItem item = PlayerManager.CurrentClassInst.GetInventoryItemForEquipSlot(slotType, slotIndex);
			Icon_UISprite.spriteName = item != null ? item.GetIconSpriteName() : string.Empty;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
