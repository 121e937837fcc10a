/*
 * Shows page-indicator dots. Populate spawns count pooled dots into a grid, numbering and ordering
 * them, and SetSelected switches a dot between highlight and plain.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL {
	public class CmpMiniSelection : TinyCmp {

		public static GameObject prefab;
		public static string cmpName = "CmpMiniSelection";
		public UISprite bg;
		public int index;

		public static CmpMiniSelection Spawn(Transform parent) {

			CmpMiniSelection cmp = UIComponents.ObjFromPrefab<CmpMiniSelection>(ref prefab, cmpName, parent) as CmpMiniSelection;
			if (cmp.bg == null) {
				cmp.transform.name = cmpName;
				cmp.bg = cmp.transform.GetComponent<UISprite>();
			}
			// Re-anchors on every spawn, since a pooled dot may land under a different parent.
			cmp.bg.ParentHasChanged();
			return cmp;
		}

		public static void Populate(System.Collections.Generic.List<CmpMiniSelection> list, UIGrid grid, int count) {
			for (int i = 0; i < count; ++i) {
				var selector = Spawn(grid.transform);
				selector.index = i;
				selector.transform.SetSiblingIndex(i);
				list.Add(selector);
			}
			// Repositioned once after all dots are added rather than per dot.
			grid.Reposition();
		}

		public void SetSelected(bool select) {
			bg.spriteName = select ? "page_highlight" : "page_dot";
			// Selected dots are 6x6, others 4x4.
			bg.SetDimensions(select ? 6 : 4, select ? 6 : 4);
		}

		public override void Destroy() {
			base.Destroy();
			ObjectPooling.Despawn(this, cmpName);
		}
	}
}
