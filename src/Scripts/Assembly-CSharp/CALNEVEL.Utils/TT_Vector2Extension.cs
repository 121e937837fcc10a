using UnityEngine;

namespace CALNEVEL
{
	public static class TT_Vector2Extension
	{
		public static Vector2 SetX(this Vector2 v, float x)
		{
			return new Vector2(x, v.y);
		}

		public static Vector2 SetY(this Vector2 v, float y)
		{
			return new Vector2(v.x, y);
		}

		public static Vector2 AddX(this Vector2 v, float x)
		{
			return new Vector2(v.x + x, v.y);
		}

		public static Vector2 AddY(this Vector2 v, float y)
		{
			return new Vector2(v.x, v.y + y);
		}

		public static Vector2 AddXY(this Vector2 v, float x, float y)
		{
			return new Vector2(v.x + x, v.y + y);
		}

		public static Vector2 AddOffset(this Vector2 v, Vector2 offset)
		{
			return v + offset;
		}

		public static Vector2 FlipX(this Vector2 v)
		{
			return new Vector2(-v.x, v.y);
		}

		public static Vector2 MidPoint(this Vector2 a, Vector2 b)
		{
			return (a + b) * 0.5f;
		}

		// component-wise product
		public static Vector2 Mult(this Vector2 a, Vector2 b)
		{
			return new Vector2(a.x * b.x, a.y * b.y);
		}

		// a point at a random distance between minRadius and maxRadius around v
		public static Vector2 RandomCircleOffset(this Vector2 v, float minRadius, float maxRadius)
		{
			float angle = Random.Range(0f, Mathf.PI * 2f);
			float radius = Random.Range(minRadius, maxRadius);
			return v + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
		}

		public static Vector2 RandomXOffset(this Vector2 v, float range)
		{
			return new Vector2(v.x + Random.Range(-range, range), v.y);
		}

		// v moved by a random amount within +-range on each axis
		public static Vector2 RandomXYOffset(this Vector2 v, Vector2 range)
		{
			return new Vector2(v.x + Random.Range(-range.x, range.x), v.y + Random.Range(-range.y, range.y));
		}

		// each component taken at random between -component and +component
		public static Vector2 Randomize(this Vector2 v)
		{
			return new Vector2(Random.Range(-v.x, v.x), Random.Range(-v.y, v.y));
		}

		public static Vector2 RandomizeX(this Vector2 v)
		{
			return new Vector2(Random.Range(-v.x, v.x), v.y);
		}

		public static Vector2 RandomizeY(this Vector2 v)
		{
			return new Vector2(v.x, Random.Range(-v.y, v.y));
		}

		public static Vector2 RandomFlipX(this Vector2 v)
		{
			return Random.value < 0.5f ? new Vector2(-v.x, v.y) : v;
		}

		public static Vector2 RandomFlipY(this Vector2 v)
		{
			return Random.value < 0.5f ? new Vector2(v.x, -v.y) : v;
		}

		public static Vector2 RandomFlipXY(this Vector2 v)
		{
			return v.RandomFlipX().RandomFlipY();
		}
	}
}
