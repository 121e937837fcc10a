using System.Collections.Generic;

namespace CALNEVEL
{
	public class TrunkTypeComparer : IEqualityComparer<TrunkType>
	{
		public bool Equals(TrunkType x, TrunkType y)
		{
			return x == y;
		}

		public int GetHashCode(TrunkType obj)
		{
			return (int)obj;
		}
	}
}
