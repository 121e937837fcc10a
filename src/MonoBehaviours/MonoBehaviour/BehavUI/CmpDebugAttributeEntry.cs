/*
 * Builds one debug row with a label and a value. The constructor creates the object through
 * UIComponents.ObjFromPrefab, passing the static prefab field by reference, puts it at the given
 * sibling index, and finds the children named "label" and "value". Destroy despawns it under the
 * same name.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class CmpDebugAttributeEntry
	{
		public static GameObject prefab;
		public GameObject obj;
		public Transform transform;
		public UILabel label;
		public UILabel value;
		public static string name = "CmpDebugAttributeEntry";

		public CmpDebugAttributeEntry(Transform parent, string label, string value, int index)
		{
			this.obj = UIComponents.ObjFromPrefab(ref CmpDebugAttributeEntry.prefab, name, parent);
			this.transform = this.obj.transform;
			this.transform.name = name;
			this.transform.SetSiblingIndex(index);
			this.label = this.transform.Find("label").GetComponent<UILabel>();
			this.value = this.transform.Find("value").GetComponent<UILabel>();
			this.SetContent(label, value);
		}

		public void SetContent(string label, string value)
		{
			this.label.text = label;
			this.value.text = value;
		}

		public void Destroy()
		{
			ObjectPooling.Despawn(this.obj, CmpDebugAttributeEntry.name);
		}
	}
}
