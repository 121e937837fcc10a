using System;
using UnityEngine;

namespace CALNEVEL
{
	// how an event of the map darkens the screen with UI.blackOverlay: fade in, hold, fade out
	[Serializable]
	public class UIOverlayParams
	{
		public Color color = Color.black;
		public float maxAlpha = 1f;
		public float fadeInTime = 0.3f;
		public float holdTime = 1f;
		public float fadeOutTime = 0.3f;
	}
}
