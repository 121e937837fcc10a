/*
 * Names the screen transition patterns, numbered 0 through 5 in order.
 */
using UnityEngine;

namespace CALNEVEL {
		public enum UITransType {
			CenterBlock,
			TopDown,
			CenterDiamond,
			TopLeft,
			LeftBlock,
			CustomDiamond
		}

} // end namespace
