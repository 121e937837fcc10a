using System.Collections.Generic;

namespace CALNEVEL
{
	public class GameModeChoiceSignTypeComparer : IEqualityComparer<GameModeChoiceSignType>
	{
		public bool Equals(GameModeChoiceSignType x, GameModeChoiceSignType y)
		{
			return x == y;
		}

		public int GetHashCode(GameModeChoiceSignType obj)
		{
			return (int)obj;
		}
	}
}
