using System;

namespace CALNEVEL
{
	[Serializable]
	public class SkillInstAttribute
	{
		public RawAttributeBonus rawBonus;
	}
}
