/*
 * A row of lure slots. SetContent spawns one CmpLureInventorySlot under the grid for each entry in
 * the given list, fills it, and then lays out the grid. The created slots are kept for Destroy and
 * are also returned so the owning page can collect them.
 */
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpLureInventoryRow : TinyCmp
	{
		List<CmpLureInventorySlot> _slots;
		List<LureInstance> _lureInstances;

		const string CMP_NAME = "CmpLureInventoryRow";
		static GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public Transform CmpLureInventoryRow_T;
		[System.NonSerialized] public Transform Grid_T;
		[System.NonSerialized] public UIGrid Grid_UIGrid;

		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			CmpLureInventoryRow_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpLureInventoryRow_T", components);
			Grid_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Grid_T", components);
			Grid_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "Grid_UIGrid", components);
		}

		public static CmpLureInventoryRow Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpLureInventoryRow>(ref prefab, CMP_NAME, parent) as CmpLureInventoryRow;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public List<CmpLureInventorySlot> SetContent(List<LureInstance> lures)
		{
			List<CmpLureInventorySlot> inventorySlots = new List<CmpLureInventorySlot>();
			_lureInstances = lures;
			_slots = new List<CmpLureInventorySlot>();
			for (var i = 0; i < lures.Count; i++)
			{
				var slot = CmpLureInventorySlot.Spawn(Grid_T);
				// A null entry is passed through and shows as an empty slot.
				slot.SetContent(lures[i]);
				inventorySlots.Add(slot);
				_slots.Add(slot);
			}

			Grid_UIGrid.Reposition();
			return inventorySlots;
		}

		public override void Destroy()
		{
			base.Destroy();
			// Child slots are cleaned up after the base teardown and before this row is despawned.
			UIComponents.CleanupTinyCmpList(_slots);
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
