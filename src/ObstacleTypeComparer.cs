using System.Collections.Generic;

namespace CALNEVEL
{
	public class ObstacleTypeComparer : IEqualityComparer<ObstacleType>
	{
		public bool Equals(ObstacleType x, ObstacleType y)
		{
			return x == y;
		}

		public int GetHashCode(ObstacleType obj)
		{
			return (int)obj;
		}
	}
}
