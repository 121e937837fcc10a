using System.Collections.Generic;

namespace CALNEVEL
{
	public class EmberprintTypeComparer : IEqualityComparer<EmberprintType>
	{
		public bool Equals(EmberprintType x, EmberprintType y)
		{
			return x == y;
		}

		public int GetHashCode(EmberprintType obj)
		{
			return (int)obj;
		}
	}
}
