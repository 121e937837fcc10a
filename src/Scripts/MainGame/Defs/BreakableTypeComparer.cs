using System.Collections.Generic;

namespace CALNEVEL
{
	public class BreakableTypeComparer : IEqualityComparer<BreakableType>
	{
		public bool Equals(BreakableType x, BreakableType y)
		{
			return x == y;
		}

		public int GetHashCode(BreakableType obj)
		{
			return (int)obj;
		}
	}
}
