using System.Collections;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public static class TT_TransformExtension
	{
		// back to the parent's origin, unrotated and unscaled
		public static void Reset(this Transform t)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}

		public static void Hide(this Transform t)
		{
			t.gameObject.SetActive(false);
		}

		public static void SetParentAndReset(this Transform t, Transform parent)
		{
			t.SetParent(parent, false);
			t.Reset();
		}

		public static void SetLocalY(this Transform t, float y)
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x, y, p.z);
		}

		public static void SetLocalXY(this Transform t, float x, float y)
		{
			t.localPosition = new Vector3(x, y, t.localPosition.z);
		}

		public static void SetX(this Transform t, float x)
		{
			Vector3 p = t.position;
			t.position = new Vector3(x, p.y, p.z);
		}

		public static void SetY(this Transform t, float y)
		{
			Vector3 p = t.position;
			t.position = new Vector3(p.x, y, p.z);
		}

		public static void AddY(this Transform t, float y)
		{
			Vector3 p = t.position;
			t.position = new Vector3(p.x, p.y + y, p.z);
		}

		public static Vector2 Pos2(this Transform t)
		{
			Vector3 p = t.position;
			return new Vector2(p.x, p.y);
		}

		// scales the object up and back down
		public static void Pop(this Transform t, float upTime, float downTime)
		{
			Coroutines.Pop(t, upTime, downTime);
		}

		// moves the object's world position from one point to another
		public static IEnumerator Move(this Transform t, Vector3 from, Vector3 to, float time, AnimationCurve curve = null)
		{
			return Coroutines.Move(t, from, to, time, curve);
		}

		public static void DestroyAllChildren(this Transform t)
		{
			for (int i = t.childCount - 1; i >= 0; i--)
			{
				Transform child = t.GetChild(i);
				child.SetParent(null);
				Object.Destroy(child.gameObject);
			}
		}
	}
}
