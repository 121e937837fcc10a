using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The UI's settings asset (GameDef.uiSettings): the virtual resolution the UI root scales to, input thresholds,
	/// the sorting orders of screens, sub screens and popups, and the screen transitions.
	/// </summary>
	[CreateAssetMenu(fileName = "UISettings", menuName = "DQ2/UI Settings")]
	public class UISettings : ScriptableObject
	{
		public int Width = 320;
		public int Height = 568;
		public bool FitWidth = true;
		public bool FitHeight = true;
		public Vector3 defaultPos;

		public float mouseClickThreshold = 10f;
		public float mouseDragThreshold = 4f;
		public float touchClickThreshold = 40f;
		public float touchDragThreshold = 40f;
		public float doubleClickTime = 0.3f;

		public int screenSortOrder;
		public int subScreenSortOrder = 10;
		public int popupSortOrder = 20;

		public float innerScreenPadding;
		public float nextPageThreshold = 10f;

		public bool UseGameGridSnapping;
		public Color GameGridColor = Color.white;

		public List<TransitionDef> Transitions = new List<TransitionDef>();
		public RenderTexture screenshotTexture;
	}
}
