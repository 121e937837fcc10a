using UnityEngine;

namespace CALNEVEL {
	#region Enums Consts Statics Delegates
		// Enumeration of possible warp portal appearance types.
		public enum WarpPortalType {
			/// <summary>
			/// As the only member, it is also the default value 0.
			/// </summary>
			BasicPortal
		}
	#endregion

} // end namespace
