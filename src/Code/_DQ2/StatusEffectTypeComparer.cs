using System.Collections.Generic;

namespace CALNEVEL
{
	public class StatusEffectTypeComparer : IEqualityComparer<StatusEffectType>
	{
		public bool Equals(StatusEffectType x, StatusEffectType y)
		{
			return x == y;
		}

		public int GetHashCode(StatusEffectType obj)
		{
			return (int)obj;
		}
	}
}
