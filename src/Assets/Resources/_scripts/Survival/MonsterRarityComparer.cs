using System.Collections.Generic;

namespace CALNEVEL
{
	public class MonsterRarityComparer : IEqualityComparer<MonsterRarity>
	{
		public bool Equals(MonsterRarity x, MonsterRarity y)
		{
			return x == y;
		}

		public int GetHashCode(MonsterRarity obj)
		{
			return (int)obj;
		}
	}
}
