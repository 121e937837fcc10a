using System.Collections.Generic;

namespace CALNEVEL
{
	public class PickupTypeComparer : IEqualityComparer<PickupType>
	{
		public bool Equals(PickupType x, PickupType y)
		{
			return x == y;
		}

		public int GetHashCode(PickupType obj)
		{
			return (int)obj;
		}
	}
}
