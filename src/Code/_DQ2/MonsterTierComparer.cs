using System.Collections.Generic;

namespace CALNEVEL
{
	public class MonsterTierComparer : IEqualityComparer<MonsterTier>
	{
		public bool Equals(MonsterTier x, MonsterTier y)
		{
			return x == y;
		}

		public int GetHashCode(MonsterTier obj)
		{
			return (int)obj;
		}
	}
}
