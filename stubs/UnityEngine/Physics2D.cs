// Part of the stand-in for the Unity engine: Physics2D queries over the live 2D colliders, and RaycastHit2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal Collider2D m_Collider;
		internal Vector2 m_Point;
		internal Vector2 m_Normal;
		internal float m_Distance;

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } }
		public Vector2 normal { get { return m_Normal; } }	}

	public class Physics2D
	{
		private const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;

		internal static readonly List<Collider2D> colliders = new List<Collider2D>();

		private static IEnumerable<Collider2D> Live(int layerMask)
		{
			colliders.RemoveAll(c => c._destroyed);
			foreach (Collider2D c in colliders.ToArray())
			{
				if (c.isLive && (layerMask & (1 << c.gameObject.layer)) != 0)
				{
					yield return c;
				}
			}
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = RayHits(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RayHits(origin, direction, distance, layerMask).ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider2D c in Live(layerMask))
			{
				bool inside;
				c.ClosestPoint(point, out inside);
				if (inside)
				{
					return c;
				}
			}
			return null;
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int count = 0;
			foreach (Collider2D c in Live(layerMask))
			{
				if (count >= results.Length)
				{
					break;
				}
				bool inside;
				Vector2 nearest = c.ClosestPoint(point, out inside);
				if (inside || (nearest - point).sqrMagnitude <= radius * radius)
				{
					results[count++] = c;
				}
			}
			return count;
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return ShapeCast(origin, direction, distance, layerMask, radius, Vector2.zero, 0f).ToArray();
		}

		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Copy(ShapeCast(origin, direction, distance, layerMask, radius, Vector2.zero, 0f), results);
		}

		public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Copy(ShapeCast(origin, direction, distance, layerMask, 0f, size, angle), results);
		}

		private static int Copy(List<RaycastHit2D> hits, RaycastHit2D[] results)
		{
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
			{
				results[i] = hits[i];
			}
			return count;
		}

		private static List<RaycastHit2D> RayHits(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			bool isPoint = direction.sqrMagnitude < 1E-12f;
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in Live(layerMask))
			{
				if (isPoint)
				{
					bool inside;
					c.ClosestPoint(origin, out inside);
					if (inside)
					{
						hits.Add(new RaycastHit2D { m_Collider = c, m_Point = origin });
					}
					continue;
				}
				float d;
				Vector2 n;
				if (c.Raycast(origin, dir, distance, out d, out n))
				{
					hits.Add(new RaycastHit2D { m_Collider = c, m_Point = origin + dir * d, m_Normal = n, m_Distance = d });
				}
			}
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits;
		}

		// Moves a circle (radius > 0) or a box (size, angle in degrees) from origin along direction and
		// reports each collider it touches, in the order they are reached; no direction = where it stands.
		private static List<RaycastHit2D> ShapeCast(Vector2 origin, Vector2 direction, float distance, int layerMask, float radius, Vector2 size, float angle)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			bool moves = dir.sqrMagnitude > 0f && distance > 0f;
			float step = Math.Max(0.01f, radius > 0f ? radius : Math.Min(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f);
			int steps = moves ? (int)Math.Min(Math.Ceiling(distance / step), 4096) : 0;
			Quaternion rotation = Quaternion.Euler(0f, 0f, angle);
			Vector2 axisX = rotation * Vector3.right;
			Vector2 axisY = rotation * Vector3.up;
			Vector2 half = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f;
			foreach (Collider2D c in Live(layerMask))
			{
				for (int i = 0; i <= steps; i++)
				{
					float travelled = moves ? Math.Min(i * step, distance) : 0f;
					Vector2 center = origin + dir * travelled;
					bool inside;
					Vector2 nearest = c.ClosestPoint(center, out inside);
					bool touches = radius > 0f ? inside || (nearest - center).sqrMagnitude <= radius * radius : c.OverlapsBox(center, half, axisX, axisY);
					if (touches)
					{
						Vector2 normal = (center - nearest).normalized;
						if (normal == Vector2.zero)
						{
							normal = inside ? (center - c.worldCenter).normalized : -dir;
						}
						hits.Add(new RaycastHit2D { m_Collider = c, m_Point = nearest, m_Normal = normal, m_Distance = travelled });
						break;
					}
				}
			}
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits;
		}
	}
}
