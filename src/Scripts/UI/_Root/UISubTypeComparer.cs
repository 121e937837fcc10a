using System.Collections.Generic;

namespace CALNEVEL
{
	// compares the enum without boxing, for the UI caches keyed by UISubType
	public class UISubTypeComparer : IEqualityComparer<UISubType>
	{
		public bool Equals(UISubType x, UISubType y)
		{
			return x == y;
		}

		public int GetHashCode(UISubType obj)
		{
			return (int)obj;
		}
	}
}
