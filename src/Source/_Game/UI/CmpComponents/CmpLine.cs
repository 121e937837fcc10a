/*
 * Draws a straight line between two local points by stretching and rotating a pooled sprite. Spawn
 * caches the sprite on first use, then places it with SetPositionAndAngle.
 */
using UnityEngine;

namespace CALNEVEL {
	public class CmpLine : TinyCmp {

		public static GameObject prefab;
		public const string cmpName = "CmpLine";
		public UISprite sprite;

		public static CmpLine Spawn(Transform parent, Vector2 from, Vector2 to) {
			var cmp = UIComponents.ObjFromPrefab<CmpLine>(ref prefab, cmpName, parent) as CmpLine;
			// A null sprite marks an object that has not been set up yet, so the reset and lookup
			// run once per pooled object.
			if (cmp.sprite == null) {
				cmp.transform.localScale = Vector3.one;
				cmp.transform.localPosition = Vector3.zero;
				cmp.transform.name = cmpName;
				cmp.sprite = cmp.transform.GetComponent<UISprite>();
			}
			cmp.SetPositionAndAngle(from, to);
			return cmp;
		}

		public void SetPositionAndAngle(Vector2 from, Vector2 to) {
			var distance = Vector2.Distance(from, to);
			var mid = from.MidPoint(to);
			var worldDirection = (to - from).normalized;
			Vector2 baseDirection = new Vector2(1f, 0f);
			var angle = Vector2.Angle(baseDirection, worldDirection);
			// Vector2.Angle only returns 0 to 180, so a negative cross product (clockwise turn) is
			// mapped to 360 minus it: direction (0,-1) gives 90, then 270.
			angle = Vector3.Cross(baseDirection, worldDirection).z < 0f ? 360f - angle : angle;
			// The sprite width becomes the distance and its height is kept, then it is centered on
			// the midpoint and rotated.
			sprite.SetRect(0f, 0f, distance, sprite.localSize.y);
			transform.localPosition = mid;
			transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}

		public override void Destroy() {
			base.Destroy();
			ObjectPooling.Despawn(this, cmpName);
		}
	}
}
