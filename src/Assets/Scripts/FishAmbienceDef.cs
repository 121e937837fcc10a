using System;

namespace CALNEVEL
{
	// An effect a fishing nook's water gives off now and then (ripples, leaves, bubbles).
	[Serializable]
	public class FishAmbienceDef
	{
		public GenEffectType effectType;
		public float minInterval = 1f;
		public float maxInterval = 3f;
		public bool driftWithCurrent = true;
	}
}
