/*
 * Builds sliced NGUI frame sprites sized to wrap the widgets under a transform, plus a padding
 * amount. Spawn takes a pooled CmpFrame, gives it a UISprite if it lacks one, and sizes it through
 * SetFrame before reparenting and positioning it. AddFrameToTransform instead adds a new sprite
 * straight onto an existing transform. Both routes measure through GetFrameDimensions, and Destroy
 * returns the instance to the pool under cmpName.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
	public class CmpFrame : TinyCmp
	{
		public static string cmpName = "CmpFrame";

		public enum LayoutGroundStyle
		{
			Both
		}

		public UISprite frameSprite;

		public static CmpFrame Spawn(UIAtlas atlas, string spriteName, Transform parent, Transform widgetsParent, Vector3 localPos, int depth, int size)
		{
			var cmp = ObjectPooling.Spawn<CmpFrame>(cmpName, null) as CmpFrame;
			
			if (cmp != null)
			{
				cmp.transform.name = cmpName;
				// A pooled instance keeps the sprite it was given on an earlier spawn, so the
				// sprite is only added once per object.
				if (cmp.frameSprite == null)
				{
					cmp.frameSprite = cmp.transform.AddComponent<UISprite>();
				}
				cmp.frameSprite.atlas = atlas;
				cmp.frameSprite.spriteName = spriteName;
				// Size is measured from widgetsParent, which can differ from the parent the frame
				// is attached to.
				SetFrame(cmp.frameSprite, widgetsParent, depth, size);
				
				cmp.transform.SetParent(parent, false);
				cmp.transform.localPosition = localPos;
				
				//We need to recalc anchors after being added to new parent
				cmp.frameSprite.ParentHasChanged();
			}
			return cmp;
		}

		public static UISprite AddFrameToTransform(UIAtlas atlas, string spriteName, Transform parent, Vector3 localPos, int depth, int size)
		{
			// Measured before the sprite is added, so the new sprite is not part of its own
			// bounds.
			var dimensions = GetFrameDimensions(parent, size);

			var frameSpriteComp = parent.AddComponent<UISprite>();
			frameSpriteComp.atlas = atlas;
			frameSpriteComp.spriteName = spriteName;
			frameSpriteComp.SetDimensions((int)dimensions.x, (int)dimensions.y);
			frameSpriteComp.depth = depth;
			frameSpriteComp.type = UIBasicSprite.Type.Sliced;

			return frameSpriteComp;
		}

		public static void SetFrame(UISprite sprite, Transform parent, int depth, int size)
		{
			//Must set the dimensions to 0 first so as to not mess up the 
			//relative size calculation
			sprite.SetDimensions(0, 0);
			
			var dimensions = GetFrameDimensions(parent, size);
			
			sprite.SetDimensions((int)dimensions.x, (int)dimensions.y);
			sprite.depth = depth;
			
			sprite.type = UIBasicSprite.Type.Sliced;
		}

		public static Vector2 GetFrameDimensions(Transform parent, int size)
		{
			var screenRect = NGUIMath.CalculateRelativeWidgetBounds(parent, parent, false, true);
			// The padding is added once per axis, not per side: widgets spanning 100x40 with size
			// 10 give a 110x50 frame.
			var width = screenRect.size.x + size;
			var height = screenRect.size.y + size;

			return new Vector2(width, height);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, cmpName);
		}
	}
}
