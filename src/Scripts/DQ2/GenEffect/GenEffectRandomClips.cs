using System;
using System.Collections.Generic;
using PRIDALIN;

namespace CALNEVEL
{
	// clips a GenEffect picks its idle animation from
	[Serializable]
	public class GenEffectRandomClips
	{
		public List<TinyAnimationClip> randomClips = new List<TinyAnimationClip>();
	}
}
