using System.Collections.Generic;

namespace CALNEVEL
{
	public class CharacterClassComparer : IEqualityComparer<CharacterClass>
	{
		public bool Equals(CharacterClass x, CharacterClass y)
		{
			return x == y;
		}

		public int GetHashCode(CharacterClass obj)
		{
			return (int)obj;
		}
	}
}
