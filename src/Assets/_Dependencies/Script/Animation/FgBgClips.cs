using System;

namespace PRIDALIN
{
	[Serializable]
	public class FgBgClips
	{
		public TinyAnimationClip bg;
		public TinyAnimationClip fg;
	}
}
