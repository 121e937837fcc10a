using System;

namespace CALNEVEL
{
	[Serializable]
	public class ProjectileChance
	{
		public ProjectileType type;
		public int weight;
	}
}
