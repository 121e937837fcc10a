using UnityEngine;

namespace CALNEVEL.Utils
{
	public static class GameObjects
	{
		public static Transform Create(string name, Transform parent = null, bool useParentLayer = false)
		{
			Transform created = new GameObject(name).transform;
			if (parent != null)
			{
				created.SetParent(parent, false);
				created.localPosition = Vector3.zero;
				created.localRotation = Quaternion.identity;
				created.localScale = Vector3.one;
				if (useParentLayer)
				{
					created.gameObject.layer = parent.gameObject.layer;
				}
			}
			return created;
		}
	}
}
