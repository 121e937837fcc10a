using System;
using PRIDALIN;

namespace CALNEVEL
{
	// the dust under the player's feet, standing and running
	[Serializable]
	public class FootstepEffect
	{
		public TinyAnimationClip idle;
		public TinyAnimationClip running;
	}
}
