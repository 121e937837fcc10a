using System.Collections.Generic;

namespace CALNEVEL
{
	public class GearSubtypeComparer : IEqualityComparer<GearSubtype>
	{
		public bool Equals(GearSubtype x, GearSubtype y)
		{
			return x == y;
		}

		public int GetHashCode(GearSubtype obj)
		{
			return (int)obj;
		}
	}
}
