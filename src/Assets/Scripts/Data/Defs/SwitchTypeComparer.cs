using System.Collections.Generic;

namespace CALNEVEL
{
	public class SwitchTypeComparer : IEqualityComparer<SwitchType>
	{
		public bool Equals(SwitchType x, SwitchType y)
		{
			return x == y;
		}

		public int GetHashCode(SwitchType obj)
		{
			return (int)obj;
		}
	}
}
