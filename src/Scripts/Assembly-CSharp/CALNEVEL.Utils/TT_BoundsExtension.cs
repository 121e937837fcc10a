using UnityEngine;

namespace CALNEVEL
{
	public static class TT_BoundsExtension
	{
		public static Vector3 RandomPointWithinBounds(this Bounds b)
		{
			return new Vector3(Random.Range(b.min.x, b.max.x), Random.Range(b.min.y, b.max.y), b.center.z);
		}

		public static Vector3 ClampedPositionInBounds(this Bounds b, Vector3 position)
		{
			return new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), position.z);
		}

		public static Bounds SetCenter(this Bounds b, Vector3 center)
		{
			return new Bounds(center, b.size);
		}
	}
}
