using System.Collections.Generic;

namespace CALNEVEL
{
	public class SkillComparer : IEqualityComparer<Skill>
	{
		public bool Equals(Skill x, Skill y)
		{
			return x == y;
		}

		public int GetHashCode(Skill obj)
		{
			return (int)obj;
		}
	}
}
