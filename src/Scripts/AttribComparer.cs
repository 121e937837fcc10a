using System.Collections.Generic;

namespace CALNEVEL
{
	public class AttribComparer : IEqualityComparer<Attrib>
	{
		public bool Equals(Attrib x, Attrib y)
		{
			return x == y;
		}

		public int GetHashCode(Attrib obj)
		{
			return (int)obj;
		}
	}
}
