using System;
using UnityEngine;

namespace CALNEVEL
{
	// A circle that collides with other circles: either fixed at worldPos or kept at offset from a parent transform.
	public class CircleCollisionObj
	{
		public bool enabled = true;
		public float radius;
		public Vector2 worldPos;
		public Vector2 offset;
		public Transform parent;
		public int lastHitId = -1;
		public Action<CircleCollisionObj> onCollision;

		public CircleCollisionObj(float radius, Vector2 worldPos, Action<CircleCollisionObj> onCollision = null, Transform parent = null, Vector2 offset = default(Vector2))
		{
			this.radius = radius;
			this.worldPos = worldPos;
			this.onCollision = onCollision;
			this.parent = parent;
			this.offset = offset;
			UpdateWorldPos();
		}

		public void UpdateWorldPos()
		{
			if (parent != null)
			{
				worldPos = parent.position.AddOffset(offset);
			}
		}

		public bool CheckCollision(Vector2 pos, float otherRadius)
		{
			if (!enabled)
			{
				return false;
			}

			UpdateWorldPos();
			bool hit = Game.CircleWithinCircle(worldPos, pos, radius, otherRadius);
			if (hit && onCollision != null)
			{
				onCollision(this);
			}
			return hit;
		}
	}
}
