using UnityEngine;

namespace CALNEVEL
{
	public static class TT_GameObjectExtension
	{
		public static T GetOrAddComponent<T>(this GameObject go) where T : Component
		{
			T found = go.GetComponent<T>();
			return found != null ? found : go.AddComponent<T>();
		}

		public static GameObject GetFirstChild(this GameObject go)
		{
			return go.transform.childCount > 0 ? go.transform.GetChild(0).gameObject : null;
		}

		public static void SetActiveIfNot(this GameObject go, bool active)
		{
			if (go.activeSelf != active)
			{
				go.SetActive(active);
			}
		}
	}
}
