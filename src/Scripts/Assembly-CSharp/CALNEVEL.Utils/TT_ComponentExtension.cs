using UnityEngine;

namespace CALNEVEL
{
	public static class TT_ComponentExtension
	{
		public static void SetActive(this Component c, bool active)
		{
			c.gameObject.SetActive(active);
		}

		public static bool IsActive(this Component c)
		{
			return c.gameObject.activeSelf;
		}

		public static T AddComponent<T>(this Component c) where T : Component
		{
			return c.gameObject.AddComponent<T>();
		}

		public static T GetOrAddComponent<T>(this Component c) where T : Component
		{
			return c.gameObject.GetOrAddComponent<T>();
		}
	}
}
