using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public static class CmpMiniEquipExtentions
	{
		public static void Refresh(this List<CmpMiniEquipSlot> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i].Refresh();
			}
		}

		// one mini slot per equip slot of the type that the current class has
		public static void Fill(this List<CmpMiniEquipSlot> list, UIGrid parent, Transform parentT, EquipSlotType filterType)
		{
			UIComponents.CleanupTinyCmpList(list);
			EquipSlot[] slots = PlayerManager.CurrentClassInst.GetEquipSlotsOfType(filterType);
			for (int i = 0; i < slots.Length; i++)
			{
				CmpMiniEquipSlot slot = CmpMiniEquipSlot.Spawn(parentT);
				slot.SetContent(filterType, slots[i].slotIndex);
				list.Add(slot);
			}
			parent.Reposition();
		}
	}
}
