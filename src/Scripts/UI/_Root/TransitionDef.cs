using System;
using UnityEngine;

namespace CALNEVEL
{
	// how a CmpTransition covers the screen before a screen change and uncovers it after
	[Serializable]
	public class TransitionDef
	{
		public UITransType type;
		public Color color = Color.black;
		public float coverTime = 0.3f;
		public float uncoverTime = 0.3f;
		public AnimationCurve curve;

		public static TransitionDef Default = new TransitionDef();
	}
}
