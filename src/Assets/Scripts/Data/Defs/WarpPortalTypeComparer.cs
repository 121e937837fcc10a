using System.Collections.Generic;

namespace CALNEVEL
{
	public class WarpPortalTypeComparer : IEqualityComparer<WarpPortalType>
	{
		public bool Equals(WarpPortalType x, WarpPortalType y)
		{
			return x == y;
		}

		public int GetHashCode(WarpPortalType obj)
		{
			return (int)obj;
		}
	}
}
