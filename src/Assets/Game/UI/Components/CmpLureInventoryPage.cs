/*
 * One page of the lure inventory, built from a list of lure lists. SetContent releases any
 * previous rows and spawns one CmpLureInventoryRow per inner list. It returns every slot those
 * rows created, so the caller can address the slots directly.
 */
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpLureInventoryPage : TinyCmp
	{
		List<CmpLureInventoryRow> _inventoryRows;

		const string CMP_NAME = "CmpLureInventoryPage";
		static GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public Transform CmpLureInventoryPage_T;
		[System.NonSerialized] public UIGrid CmpLureInventoryPage_UIGrid;
		[System.NonSerialized] public UISprite CmpLureInventoryPage_UISprite;

		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			CmpLureInventoryPage_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpLureInventoryPage_T", components);
			CmpLureInventoryPage_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "CmpLureInventoryPage_UIGrid", components);
			CmpLureInventoryPage_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CmpLureInventoryPage_UISprite", components);
		}

		public static CmpLureInventoryPage Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpLureInventoryPage>(ref prefab, CMP_NAME, parent) as CmpLureInventoryPage;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public List<CmpLureInventorySlot> SetContent(List<List<LureInstance>> lures)
		{
			// Rows from a previous SetContent are passed to CleanupTinyCmpList before the list is
			// replaced.
			Cleanup();
			_inventoryRows = new List<CmpLureInventoryRow>();
			List<CmpLureInventorySlot> inventorySlots = new List<CmpLureInventorySlot>();
			for (int i = 0; i < lures.Count; i++)
			{
				CmpLureInventoryRow inventoryRow = CmpLureInventoryRow.Spawn(CmpLureInventoryPage_T);
				// Slots are appended in row order. For [[a, b, c], [d]] two rows are spawned and
				// the result holds four slots: a, b, c, d. An empty outer list yields no rows and
				// an empty result.
				inventorySlots.AddRange(inventoryRow.SetContent(lures[i]));
				_inventoryRows.Add(inventoryRow);
			}
			// The grid is laid out once, after all rows exist.
			CmpLureInventoryPage_UIGrid.Reposition();
			return inventorySlots;
		}

		public void Cleanup()
		{
			UIComponents.CleanupTinyCmpList(_inventoryRows);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
