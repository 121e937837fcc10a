using System;

namespace CALNEVEL
{
	// An attribute a status effect grants: baseValue at level 1, plus growthValue for every level above.
	[Serializable]
	public class StatusEffectAttribute
	{
		public Attrib attribute;
		public float baseValue;
		public float growthValue;
	}
}
