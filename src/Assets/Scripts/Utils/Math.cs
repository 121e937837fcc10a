using UnityEngine;

namespace CALNEVEL.Utils
{
	public static class Math
	{
		const int LENGTH_SEGMENTS = 20;

		public static Vector3 QuardBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
		{
			float u = 1f - t;
			return u * u * p0 + 2f * u * t * p1 + t * t * p2;
		}

		// length of the quadratic curve in the XY plane, summed over short chords
		public static float Bezier2DLength(Vector3 p0, Vector3 p1, Vector3 p2)
		{
			float length = 0f;
			Vector2 previous = p0;
			for (int i = 1; i <= LENGTH_SEGMENTS; i++)
			{
				Vector2 point = QuardBezierPoint((float)i / LENGTH_SEGMENTS, p0, p1, p2);
				length += Vector2.Distance(previous, point);
				previous = point;
			}
			return length;
		}
	}
}
