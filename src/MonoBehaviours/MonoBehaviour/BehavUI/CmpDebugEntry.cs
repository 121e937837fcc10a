/*
 * Builds a debug row that holds a single text label. Entries come from the shared prefab and are
 * despawned under the same static name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpDebugEntry
	{
		public static GameObject prefab;
		public GameObject obj;
		public Transform transform;
		public UILabel label;
		public static string name = "CmpDebugEntry";

		public CmpDebugEntry(Transform parent, string content)
		{
			this.obj = UIComponents.ObjFromPrefab(ref CmpDebugEntry.prefab, name, parent);
			this.transform = this.obj.transform;
			this.transform.name = name;
			this.label = this.transform.Find("label").GetComponent<UILabel>();
			this.SetContent(content);
		}

		/// <summary>
		/// Populate appends count blank entries to list in order, and each one takes sibling index
		/// i so its order matches the list. A count of zero or less adds nothing.
		/// </summary>
		public static void Populate(List<CmpDebugEntry> list, Transform parent, int count)
		{
			for (int i = 0; i < count; i++)
			{
				CmpDebugEntry cmpDebugEntry = new CmpDebugEntry(parent, string.Empty);
				cmpDebugEntry.transform.SetSiblingIndex(i);
				list.Add(cmpDebugEntry);
			}
		}

		public void SetContent(string content)
		{
			this.label.text = content;
		}

		public void Destroy()
		{
			ObjectPooling.Despawn(this.obj, CmpDebugEntry.name);
		}
	}
}
