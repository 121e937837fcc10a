using System;

namespace PRIDALIN
{
	// what a TinyAnimationFrame sends when it is entered or exited: the name of a method to call on the animated object
	[Serializable]
	public struct TinyAnimationFrameData
	{
		public string stringValue;
	}
}
