using System.Collections.Generic;

namespace CALNEVEL
{
	public class EffectTypeComparer : IEqualityComparer<EffectType>
	{
		public bool Equals(EffectType x, EffectType y)
		{
			return x == y;
		}

		public int GetHashCode(EffectType obj)
		{
			return (int)obj;
		}
	}
}
