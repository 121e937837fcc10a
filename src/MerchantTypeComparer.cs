using System.Collections.Generic;

namespace CALNEVEL
{
	public class MerchantTypeComparer : IEqualityComparer<MerchantType>
	{
		public bool Equals(MerchantType x, MerchantType y)
		{
			return x == y;
		}

		public int GetHashCode(MerchantType obj)
		{
			return (int)obj;
		}
	}
}
