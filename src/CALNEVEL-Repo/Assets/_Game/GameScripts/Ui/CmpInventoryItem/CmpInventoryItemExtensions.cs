/*
 * Extension methods that refresh and rebuild lists of inventory item components, plus the default
 * comparison used to order the items. Fill clears the list, sorts the caller's item list in place,
 * spawns one component per item, and then sizes the grid and resets the scroll view and bar. The
 * default comparison reads the current class from PlayerManager for each pair it compares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public static class CmpInventoryItemExtentions
	{
		/// <summary>
		/// If the rows' total height is above this many units, each row gets scrolling enabled.
		/// </summary>
		private const int GRID_HEIGHT = 160;

		public static void Refresh(this List<CmpInventoryItem> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i].Refresh();
			}
		}

		public static void Fill(this List<CmpInventoryItem> list, List<IInventoryItem> items, Transform p, 
			UIGrid grid, UIScrollView sv, UIScrollBar sb, IComparer<IInventoryItem> customSort = null)
		{
			// Clearing first means calling Fill again replaces the old rows instead of adding to
			// them.
			UIComponents.CleanupTinyCmpList(list);

			if (customSort != null)
			{
				// Sort reorders the caller's items list itself, not a copy.
				items.Sort(customSort);
			}
			else
			{
				items.Sort(SortInventoryItems);
			}

			// With no items, the loop never runs and the grid's cell height stays 1.
			int height = 1;
			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				var cmp = CmpInventoryItem.Spawn(p);
				cmp.SetContent(item, i);
				list.Add(cmp);

				height = cmp.Height;

				// For example, rows of height 40: 5 items give 200 > 160, so scrolling is on; 4
				// items give exactly 160, so it stays off.
				var scrolling = (height * items.Count) > GRID_HEIGHT;
				cmp.EnableScrolling(scrolling);
			}

			// Uses the height of the last spawned row.
			grid.cellHeight = height;
			grid.Reposition();

			sv.ResetPosition();
			sb.value = 0.0f;
			sv.RestrictWithinBounds(true);
		}

		public static int SortInventoryItems(IInventoryItem a, IInventoryItem b)
		{
			//sorting order:
			//# currentlyEquipped true
			//# canEquip true
			//# rarity desc
			//# baseLevel desc
			//# merchantDefId asc

			CharacterClassInst currentClass = PlayerManager.CurrentClassInst;

			bool aEquipped = a.IsEquipped(currentClass);
			bool bEquipped = b.IsEquipped(currentClass);
			if (aEquipped && !bEquipped)
			{
				//a goes first
				return -1;
			}
			else if (bEquipped && !aEquipped)
			{
				//a goes last
				return 1;
			}
			else if (aEquipped && bEquipped && !(a is CharacterClassDef)) //special case for character class
			{
				//assumes a and b are equipment, since they're both equipped
				int aIndex = currentClass.GetEquipSlotIndex(a);
				int bIndex = currentClass.GetEquipSlotIndex(b);
				// When both items are equipped, the one in the lower slot index comes first.
				return aIndex - bIndex;
			}

			//only check canEquip if we're not trying to sort an equipped item
			string bogusInfo;
			// The info text is not used; only the yes/no result affects the order.
			bool aCanEquip = a.CanEquip(currentClass, out bogusInfo);
			bool bCanEquip = b.CanEquip(currentClass, out bogusInfo);

			if (!aCanEquip && bCanEquip)
			{
				return 1;
			}
			else if (aCanEquip && !bCanEquip)
			{
				return -1;
			}

			Rarity aRarity = a.GetRarity();
			Rarity bRarity = b.GetRarity();
			// For example, a = 1 and b = 3 gives 2, so b, the higher rarity, sorts first.
			int rarityComparison = (int)bRarity - (int)aRarity;
			if (rarityComparison != 0)
			{
				return rarityComparison;
			}

			int aBaseLevel = a.GetBaseLevel(currentClass);
			int bBaseLevel = b.GetBaseLevel(currentClass);
			int baseLevelComparison = bBaseLevel - aBaseLevel;
			if (baseLevelComparison != 0)
			{
				return baseLevelComparison;
			}

			// Subtracting gives the lower id first.
			return a.GetMerchantDefId() - b.GetMerchantDefId();
		}
    }
}
