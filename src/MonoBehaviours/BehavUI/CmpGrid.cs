/*
 * Sets up a pooled NGUI grid container. Spawn gets an instance from ObjectPooling, names it and
 * parents it without keeping world position, then sizes its widget so that a single row or column
 * fits childCount cells. Destroy hands the instance back to the same pool key, and
 * AddBackgroundFrame adds a brown frame at most once.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class CmpGrid : TinyCmp
	{
		public UIWidget widget;
		public UIGrid grid;
		public UISprite frame;
		public static string cmpName = "CmpGrid";

		public static CmpGrid Spawn(Transform parent, string transformName, int childCount, int cellWidth = 32, int cellHeight = 32, UIWidget.Pivot pivot = UIWidget.Pivot.Center, 
			UIGrid.Arrangement arrangement = UIGrid.Arrangement.Horizontal)
		{
			CmpGrid cmpGrid = ObjectPooling.Spawn<CmpGrid>(CmpGrid.cmpName, null) as CmpGrid;
			if (cmpGrid != null)
			{
				cmpGrid.transform.name = transformName;
				cmpGrid.transform.SetParent(parent, false);
				// A null grid marks an instance that has never been set up, so a reused instance
				// keeps its components instead of gaining duplicates.
				if (cmpGrid.grid == null)
				{
					cmpGrid.grid = cmpGrid.transform.AddComponent<UIGrid>();
					cmpGrid.widget = cmpGrid.transform.AddComponent<UIWidget>();
				}
				cmpGrid.grid.cellHeight = cellHeight;
				cmpGrid.grid.cellWidth = cellWidth;
				cmpGrid.grid.pivot = pivot;
				cmpGrid.grid.hideInactive = true;
				cmpGrid.grid.arrangement = arrangement;
				// A vertical grid with 4 children and 32 by 32 cells gives a widget of 32 by 128,
				// and a horizontal one gives 128 by 32.
				if (arrangement == UIGrid.Arrangement.Vertical)
				{
					cmpGrid.widget.width = cellWidth;
					cmpGrid.widget.height = childCount * cellHeight;
				}
				else
				{
					cmpGrid.widget.width = childCount * cellWidth;
					cmpGrid.widget.height = cellHeight;
				}
			}
			return cmpGrid;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CmpGrid.cmpName);
		}

		public void AddBackgroundFrame(int depth = 0)
		{
			// The null check keeps repeated calls from stacking frames; the depth argument is used
			// only on the first call.
			if (this.frame == null)
			{
				this.frame = CmpFrame.AddFrameToTransform(Game.Def.uiAtlas, "panel_frame_brown", this.transform, Vector3.zero, depth, (int)CmpFrame.LayoutGroundStyle.Both);
			}
		}
	}
}
