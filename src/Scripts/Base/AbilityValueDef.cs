using System;

namespace CALNEVEL
{
	[Serializable]
	public class AbilityValueDef
	{
		public float baseValue;
		public float growthValue;
		public float attributeScale;
	}
}
