using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class SoundSequence
	{
		public SoundSequenceType type;
		public List<DelayedSoundFX> sounds = new List<DelayedSoundFX>();
	}
}
