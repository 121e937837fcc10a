using UnityEngine;

namespace CALNEVEL {
	#region Enums Consts Statics Delegates
		// Enumeration of animation types that determines how the animations themselves are created and played
		public enum UIAnimator {
			Clip,  // Uses the newer Mechanim Animator component.
			Legacy, // Uses the older Legacy Animation component. This is if you need repeat animations in Unity.
			/// <summary>
			/// TINY shares Clip's value, so the two compare equal and ToString may return either
			/// name.
			/// </summary>
			TINY = Clip
		}
	#endregion

} // end namespace
