using System;

namespace CALNEVEL
{
	[Serializable]
	public class DelayedSoundFX
	{
		public SoundFXType sound;
		public float delay;
	}
}
