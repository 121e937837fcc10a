using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Spawning and cleanup of the UI's components (Cmp*), whose prefabs are loaded once from Resources/UI/Components.
	/// </summary>
	public static class UIComponents
	{
		public const string componentsPath = UI.prefabsPath + "Components/";

		public static GameObject GetPrefabOfName(string name)
		{
			return Game.LoadRes<GameObject>(componentsPath + name);
		}

		// spawns (or takes from the pool) a TinyCmp made from the named prefab, parented to parent
		public static T ObjFromPrefab<T>(ref GameObject prefab, string name, Transform parent) where T : TinyCmp, new()
		{
			if (prefab == null)
			{
				prefab = GetPrefabOfName(name);
			}
			T cmp = (T)ObjectPooling.Spawn<T>(name, prefab);
			Place(cmp.transform, name, parent);
			return cmp;
		}

		// spawns (or takes from the pool) an instance of the named prefab, parented to parent
		public static GameObject ObjFromPrefab(ref GameObject prefab, string name, Transform parent)
		{
			if (prefab == null)
			{
				prefab = GetPrefabOfName(name);
			}
			GameObject obj = ObjectPooling.Spawn(prefab, name, Vector3.zero, Quaternion.identity, parent);
			Place(obj.transform, name, parent);
			return obj;
		}

		static void Place(Transform t, string name, Transform parent)
		{
			t.name = name;
			t.SetParent(parent, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}

		public static void CleanupTinyCmpList<T>(List<T> list) where T : TinyCmp
		{
			if (list == null)
			{
				return;
			}
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null)
				{
					list[i].Destroy();
				}
			}
			list.Clear();
		}

		public static void ShowSpinner(TinyUIAnim spinner)
		{
			spinner.gameObject.SetActive(true);
			spinner.PlayAnimation(UIAnimationType.Spinner);
		}

		public static void HideSpinner(TinyUIAnim spinner)
		{
			spinner.onAnimationFinished = null;
			spinner.gameObject.SetActive(false);
		}
	}
}
