using System.Collections.Generic;

namespace CALNEVEL
{
	public class AreaSignTypeComparer : IEqualityComparer<AreaSignType>
	{
		public bool Equals(AreaSignType x, AreaSignType y)
		{
			return x == y;
		}

		public int GetHashCode(AreaSignType obj)
		{
			return (int)obj;
		}
	}
}
