using UnityEngine;

namespace CALNEVEL
{
	public static class TT_Vector3Extension
	{
		public static Vector2 Vec2(this Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static Vector2 Pos2(this Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static Vector3 SetX(this Vector3 v, float x)
		{
			return new Vector3(x, v.y, v.z);
		}

		public static Vector3 SetY(this Vector3 v, float y)
		{
			return new Vector3(v.x, y, v.z);
		}

		public static Vector3 SetXY(this Vector3 v, float x, float y)
		{
			return new Vector3(x, y, v.z);
		}

		public static Vector3 SetZ(this Vector3 v, float z)
		{
			return new Vector3(v.x, v.y, z);
		}

		public static Vector3 ModX(this Vector3 v, float x)
		{
			return new Vector3(v.x + x, v.y, v.z);
		}

		public static Vector3 ModY(this Vector3 v, float y)
		{
			return new Vector3(v.x, v.y + y, v.z);
		}

		public static Vector3 ModXY(this Vector3 v, float x, float y)
		{
			return new Vector3(v.x + x, v.y + y, v.z);
		}

		public static Vector3 AddOffset(this Vector3 v, Vector2 offset)
		{
			return new Vector3(v.x + offset.x, v.y + offset.y, v.z);
		}

		public static Vector3 MidPoint(this Vector3 a, Vector3 b)
		{
			return (a + b) * 0.5f;
		}

		// x moved by a random amount within +-range
		public static Vector3 RandX(this Vector3 v, float range)
		{
			return v.RandX(range, range);
		}

		// x moved by a random amount between -left and +right
		public static Vector3 RandX(this Vector3 v, float left, float right)
		{
			return new Vector3(v.x + Random.Range(-left, right), v.y, v.z);
		}

		public static Vector3 RandomXYOffset(this Vector3 v, Vector2 range)
		{
			return v.RandomXYOffset(range.x, range.y);
		}

		public static Vector3 RandomXYOffset(this Vector3 v, float rangeX, float rangeY)
		{
			return new Vector3(v.x + Random.Range(-rangeX, rangeX), v.y + Random.Range(-rangeY, rangeY), v.z);
		}

		public static float SqrDistanceToV3(this Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude;
		}

		// the angle in degrees of the direction from one point to another
		public static float DegreesToVec3(Vector3 from, Vector3 to)
		{
			return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
		}
	}
}
