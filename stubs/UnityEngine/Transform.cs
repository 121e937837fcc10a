// Part of the stand-in for the Unity engine: Transform, the position/rotation/scale of a GameObject and its place in the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = FromToRotation(Vector3.up, value); }
		}

		private static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = from.normalized;
			to = to.normalized;
			float d = Vector3.Dot(from, to);
			if (d > 0.999999f || to == Vector3.zero)
			{
				return Quaternion.identity;
			}
			if (d < -0.999999f)
			{
				return Quaternion.AngleAxis(180f, Vector3.forward);
			}
			Vector3 axis = Vector3.Cross(from, to);
			Quaternion q = new Quaternion(axis.x, axis.y, axis.z, 1f + d);
			float n = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		// Whether this is parent or one of its children, theirs, and so on.
		public bool IsChildOf(Transform parent)
		{
			Transform t = this;
			while (t != null && t != parent)
			{
				t = t._parent;
			}
			return t != null;
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
			return DivideScale(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
		}

		private static Vector3 DivideScale(Vector3 v, Vector3 scale)
		{
			return new Vector3(scale.x == 0f ? 0f : v.x / scale.x, scale.y == 0f ? 0f : v.y / scale.y, scale.z == 0f ? 0f : v.z / scale.z);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			for (Transform t = parent; t != null; t = t._parent)
			{
				if (t == this)
				{
					Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
					return;
				}
			}
			if (parent == _parent)
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (_parent != null)
			{
				_parent._children.Remove(this);
			}
			_parent = parent;
			if (parent != null)
			{
				parent._children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				_localScale = parent == null ? worldScale : DivideScale(worldScale, parent.lossyScale);
			}
			if (parent != null && parent.gameObject._inScene && !gameObject._inScene)
			{
				EngineLoop.AddToScene(gameObject);
			}
			else
			{
				EngineLoop.RefreshActive(gameObject);
			}
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t._children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public int GetSiblingIndex()
		{
			return _parent == null ? EngineLoop.RootIndex(this) : _parent._children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (_parent == null)
			{
				return;
			}
			List<Transform> siblings = _parent._children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}
	}
}
