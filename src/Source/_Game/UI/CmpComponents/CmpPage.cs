/*
 * Holds one page of inventory rows in a grid with a background frame. SetBackground copies another
 * sprite's look onto the frame, and each TickActiveState call activates the page's rows only while
 * part of the frame is visible in the given panel.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL {
	public class CmpPage<T> : TinyCmp where T : CmpInventoryRow {

		public static GameObject prefab;
		public static string cmpName = "CmpPage";

		public static int frameWidth = 11;

		public UIGrid grid;
		public UISprite frame;
		public System.Collections.Generic.List<T> rows;
		public int index;

		public static CmpPage<T> Spawn(Transform parent) {
			var cmp = UIComponents.ObjFromPrefab<CmpPage<T>>(ref prefab, cmpName, parent) as CmpPage<T>;
			if (cmp.grid == null) {
				cmp.transform.name = cmpName;
				cmp.grid = cmp.transform.GetComponent<UIGrid>();
				cmp.frame = cmp.transform.GetComponent<UISprite>();
			}
			return cmp;
		}

		public void SetBackground(UISprite backgroundToCopy) {
			frame.atlas = backgroundToCopy.atlas;
			frame.spriteName = backgroundToCopy.spriteName;
			frame.SetDimensions(backgroundToCopy.width, backgroundToCopy.height);
			frame.depth = backgroundToCopy.depth;
			frame.type = backgroundToCopy.type;
		}

		private void SetRowsState(bool active) {
			for (int i = 0; i < rows.Count; ++i) {
				var cmp = rows[i];

				// Only rows whose state differs are touched.
				if (cmp.transform.gameObject.activeInHierarchy != active) {
					cmp.SetActive(active);
				}
			}
		}

		public void TickActiveState(UIPanel panel) {
			// The frame corners at indices 1 and 2 are nudged 0.1 inward along x, so a page that
			// only touches the panel edge does not count as visible; either point being visible
			// activates the rows.
			Vector2 tl = frame.worldCorners[1].ModX(0.1f);
			Vector2 br = frame.worldCorners[2].ModX(-0.1f);
			var activePage = panel.IsVisible(tl) || panel.IsVisible(br);
			SetRowsState(activePage);
		}

		public override void Destroy() {
			base.Destroy();
			// Rows are handed to cleanup before the page itself returns to the pool.
			UIComponents.CleanupTinyCmpList(rows);
			ObjectPooling.Despawn(this, cmpName);
		}
	}
}
