using UnityEngine;

namespace CALNEVEL
{
	// a page of the debug screen, shown when its tab is selected
	public class DebugTab : MonoBehaviour
	{
		public int selectionIndex;

		public void Select(bool selected)
		{
			gameObject.SetActive(selected);
		}
	}
}
