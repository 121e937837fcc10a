using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Finds the components of a prefab instance by name: every object under the root is listed as
	/// "ObjectName_T" (its Transform) and "ObjectName_ComponentType" for each of its other components; an instance's
	/// root goes by its prefab's name, without "(Clone)".
	/// </summary>
	public static class InstaFinderUtils
	{
		public static void DicAll(GameObject root, out Dictionary<string, Component> dic)
		{
			dic = new Dictionary<string, Component>();
			Transform[] all = root.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < all.Length; i++)
			{
				Transform t = all[i];
				string objName = t.name.Replace("(Clone)", string.Empty);
				AddOnce(dic, objName + "_T", t);
				Component[] components = t.GetComponents<Component>();
				for (int c = 0; c < components.Length; c++)
				{
					Component component = components[c];
					if (component != null && !(component is Transform))
					{
						AddOnce(dic, objName + "_" + component.GetType().Name, component);
					}
				}
			}
		}

		static void AddOnce(Dictionary<string, Component> dic, string key, Component component)
		{
			if (!dic.ContainsKey(key))
			{
				dic.Add(key, component);
			}
		}

		public static T SetField<T>(string owner, string key, Dictionary<string, Component> dic) where T : Component
		{
			Component found;
			if (dic.TryGetValue(key, out found))
			{
				T result = found as T;
				if (result != null)
				{
					return result;
				}
			}
			Debug.LogWarning(owner + ": no " + typeof(T).Name + " found for " + key);
			return null;
		}
	}
}
