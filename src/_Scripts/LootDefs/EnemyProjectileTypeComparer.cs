using System.Collections.Generic;

namespace CALNEVEL
{
	public class EnemyProjectileTypeComparer : IEqualityComparer<EnemyProjectileType>
	{
		public bool Equals(EnemyProjectileType x, EnemyProjectileType y)
		{
			return x == y;
		}

		public int GetHashCode(EnemyProjectileType obj)
		{
			return (int)obj;
		}
	}
}
