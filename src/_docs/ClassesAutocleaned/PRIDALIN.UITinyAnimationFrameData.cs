/*
 * Serializable struct with a single message string, used as a frame's enter and exit data.
 */
using System;

namespace PRIDALIN
{
	[Serializable]
	public struct UITinyAnimationFrameData
	{
		public string sendMsgString;
	}
}
