using System.Collections.Generic;

namespace CALNEVEL
{
	public class LootItemTypesComparer : IEqualityComparer<LootItemTypes>
	{
		public bool Equals(LootItemTypes x, LootItemTypes y)
		{
			return x == y;
		}

		public int GetHashCode(LootItemTypes obj)
		{
			return (int)obj;
		}
	}
}
