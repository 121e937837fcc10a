using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class AudioData
	{
		public float soundVolume = 1f;
		public float musicVolume = 1f;
		public float defaultCrossFadeDuration = 1f;
		public float hearingDistance = 20f;
		public float levelUpgradePitchMod;
		public float potentialReviveCrossFadeDuration;
		public List<SoundSequence> soundSequences = new List<SoundSequence>();
	}
}
