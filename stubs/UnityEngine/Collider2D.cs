// Part of the stand-in for the Unity engine: the 2D colliders, shapes in world space that Physics2D queries test.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField]
		internal Vector2 m_Offset;

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; }
		}

		public Bounds bounds
		{
			get
			{
				Vector2 min;
				Vector2 max;
				WorldBox(out min, out max);
				Bounds b = new Bounds();
				b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
				return b;
			}
		}

		internal bool isLive
		{
			get { return !_destroyed && m_Enabled && _gameObject._activeCached; }
		}

		internal Vector2 worldCenter
		{
			get { return transform.TransformPoint(m_Offset); }
		}

		internal virtual void WorldBox(out Vector2 min, out Vector2 max)
		{
			min = max = worldCenter;
		}

		// The point of the shape nearest to p (p itself when p is inside).
		internal virtual Vector2 ClosestPoint(Vector2 p, out bool inside)
		{
			inside = false;
			return worldCenter;
		}

		// Whether the shape overlaps the box of that center, half sizes and axes.
		internal virtual bool OverlapsBox(Vector2 center, Vector2 half, Vector2 axisX, Vector2 axisY)
		{
			return false;
		}

		// First entry of the ray into the shape within maxDistance.
		internal virtual bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = 0f;
			normal = Vector2.zero;
			return false;
		}

		internal static Vector2 Perpendicular(Vector2 v)
		{
			return new Vector2(-v.y, v.x);
		}

		// Separating-axis test of a convex polygon's corners against the box; the polygon's own axes are given.
		internal static bool Separated(Vector2[] corners, Vector2 center, Vector2 half, Vector2 axisX, Vector2 axisY, Vector2[] moreAxes)
		{
			foreach (Vector2 axis in new Vector2[] { axisX, axisY })
			{
				if (SeparatedOn(axis, corners, center, half, axisX, axisY))
				{
					return true;
				}
			}
			foreach (Vector2 axis in moreAxes)
			{
				if (axis.sqrMagnitude > 0f && SeparatedOn(axis.normalized, corners, center, half, axisX, axisY))
				{
					return true;
				}
			}
			return false;
		}

		private static bool SeparatedOn(Vector2 axis, Vector2[] corners, Vector2 center, Vector2 half, Vector2 axisX, Vector2 axisY)
		{
			float c = Vector2.Dot(center, axis);
			float r = Math.Abs(Vector2.Dot(axisX, axis)) * half.x + Math.Abs(Vector2.Dot(axisY, axis)) * half.y;
			float min = float.MaxValue;
			float max = float.MinValue;
			foreach (Vector2 p in corners)
			{
				float d = Vector2.Dot(p, axis);
				min = Math.Min(min, d);
				max = Math.Max(max, d);
			}
			return max < c - r || min > c + r;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField]
		internal Vector2 m_Size = Vector2.one;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		private void Frame(out Vector2 center, out Vector2 half, out Vector2 axisX, out Vector2 axisY)
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Quaternion rotation = t.rotation;
			center = worldCenter;
			half = new Vector2(Math.Abs(m_Size.x * scale.x), Math.Abs(m_Size.y * scale.y)) * 0.5f;
			axisX = ((Vector2)(rotation * Vector3.right)).normalized;
			axisY = ((Vector2)(rotation * Vector3.up)).normalized;
		}

		internal Vector2[] Corners()
		{
			Vector2 c, h, ax, ay;
			Frame(out c, out h, out ax, out ay);
			return new Vector2[] { c - ax * h.x - ay * h.y, c + ax * h.x - ay * h.y, c + ax * h.x + ay * h.y, c - ax * h.x + ay * h.y };
		}

		internal override void WorldBox(out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector2 p in Corners())
			{
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
		}

		internal override Vector2 ClosestPoint(Vector2 p, out bool inside)
		{
			Vector2 c, h, ax, ay;
			Frame(out c, out h, out ax, out ay);
			Vector2 d = p - c;
			float x = Vector2.Dot(d, ax);
			float y = Vector2.Dot(d, ay);
			inside = Math.Abs(x) <= h.x && Math.Abs(y) <= h.y;
			return c + ax * Mathf.Clamp(x, -h.x, h.x) + ay * Mathf.Clamp(y, -h.y, h.y);
		}

		internal override bool OverlapsBox(Vector2 center, Vector2 half, Vector2 axisX, Vector2 axisY)
		{
			Vector2 c, h, ax, ay;
			Frame(out c, out h, out ax, out ay);
			return !Separated(Corners(), center, half, axisX, axisY, new Vector2[] { ax, ay });
		}

		internal override bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			Vector2 c, h, ax, ay;
			Frame(out c, out h, out ax, out ay);
			Vector2 o = new Vector2(Vector2.Dot(origin - c, ax), Vector2.Dot(origin - c, ay));
			Vector2 d = new Vector2(Vector2.Dot(direction, ax), Vector2.Dot(direction, ay));
			float tMin = 0f;
			float tMax = maxDistance;
			normal = Vector2.zero;
			for (int i = 0; i < 2; i++)
			{
				float oi = i == 0 ? o.x : o.y;
				float di = i == 0 ? d.x : d.y;
				float hi = i == 0 ? h.x : h.y;
				if (Math.Abs(di) < 1E-08f)
				{
					if (Math.Abs(oi) > hi)
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (-hi - oi) / di;
				float t2 = (hi - oi) / di;
				float sign = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					normal = (i == 0 ? ax : ay) * sign;
				}
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
				{
					distance = 0f;
					return false;
				}
			}
			distance = tMin;
			if (normal == Vector2.zero)
			{
				normal = -direction;
			}
			return true;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField]
		internal float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}

		internal override void WorldBox(out Vector2 min, out Vector2 max)
		{
			float r = worldRadius;
			min = worldCenter - new Vector2(r, r);
			max = worldCenter + new Vector2(r, r);
		}

		internal override Vector2 ClosestPoint(Vector2 p, out bool inside)
		{
			Vector2 c = worldCenter;
			float r = worldRadius;
			Vector2 d = p - c;
			inside = d.sqrMagnitude <= r * r;
			return inside ? p : c + d.normalized * r;
		}

		internal override bool OverlapsBox(Vector2 center, Vector2 half, Vector2 axisX, Vector2 axisY)
		{
			Vector2 c = worldCenter;
			Vector2 d = c - center;
			Vector2 nearest = center + axisX * Mathf.Clamp(Vector2.Dot(d, axisX), -half.x, half.x) + axisY * Mathf.Clamp(Vector2.Dot(d, axisY), -half.y, half.y);
			float r = worldRadius;
			return (nearest - c).sqrMagnitude <= r * r;
		}

		internal override bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			Vector2 c = worldCenter;
			float r = worldRadius;
			Vector2 m = origin - c;
			float b = Vector2.Dot(m, direction);
			float cc = m.sqrMagnitude - r * r;
			distance = 0f;
			normal = Vector2.zero;
			if (cc <= 0f)
			{
				normal = -direction;
				return true;
			}
			float disc = b * b - cc;
			if (b > 0f || disc < 0f)
			{
				return false;
			}
			distance = -b - (float)Math.Sqrt(disc);
			if (distance > maxDistance)
			{
				return false;
			}
			normal = (origin + direction * distance - c).normalized;
			return true;
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		[SerializeField]
		internal Vector2[] m_Points = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public Vector2[] points
		{
			get { return (Vector2[])m_Points.Clone(); }
			set { m_Points = (Vector2[])value.Clone(); }
		}

		internal Vector2[] WorldPoints()
		{
			Transform t = transform;
			Vector2[] world = new Vector2[m_Points.Length];
			for (int i = 0; i < world.Length; i++)
			{
				world[i] = t.TransformPoint(m_Points[i] + m_Offset);
			}
			return world;
		}

		internal override void WorldBox(out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector2 p in WorldPoints())
			{
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
		}

		internal override Vector2 ClosestPoint(Vector2 p, out bool inside)
		{
			inside = false;
			Vector2[] w = WorldPoints();
			Vector2 best = w.Length > 0 ? w[0] : worldCenter;
			for (int i = 0; i + 1 < w.Length; i++)
			{
				Vector2 ab = w[i + 1] - w[i];
				float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - w[i], ab) / ab.sqrMagnitude) : 0f;
				Vector2 q = w[i] + ab * t;
				if ((q - p).sqrMagnitude < (best - p).sqrMagnitude)
				{
					best = q;
				}
			}
			return best;
		}

		internal override bool OverlapsBox(Vector2 center, Vector2 half, Vector2 axisX, Vector2 axisY)
		{
			Vector2[] w = WorldPoints();
			for (int i = 0; i + 1 < w.Length; i++)
			{
				if (!Separated(new Vector2[] { w[i], w[i + 1] }, center, half, axisX, axisY, new Vector2[] { Perpendicular(w[i + 1] - w[i]) }))
				{
					return true;
				}
			}
			return false;
		}

		internal override bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			Vector2[] w = WorldPoints();
			distance = float.MaxValue;
			normal = Vector2.zero;
			for (int i = 0; i + 1 < w.Length; i++)
			{
				Vector2 e = w[i + 1] - w[i];
				float denom = direction.x * e.y - direction.y * e.x;
				if (Math.Abs(denom) < 1E-08f)
				{
					continue;
				}
				Vector2 f = w[i] - origin;
				float t = (f.x * e.y - f.y * e.x) / denom;
				float s = (f.x * direction.y - f.y * direction.x) / denom;
				if (t >= 0f && t <= maxDistance && s >= 0f && s <= 1f && t < distance)
				{
					distance = t;
					Vector2 n = Perpendicular(e).normalized;
					normal = Vector2.Dot(n, direction) > 0f ? -n : n;
				}
			}
			return distance != float.MaxValue;
		}
	}
}
