using System.Collections.Generic;

namespace CALNEVEL
{
	public class TriggerStyleComparer : IEqualityComparer<TriggerStyle>
	{
		public bool Equals(TriggerStyle x, TriggerStyle y)
		{
			return x == y;
		}

		public int GetHashCode(TriggerStyle obj)
		{
			return (int)obj;
		}
	}
}
