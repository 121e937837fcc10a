using System;

namespace CALNEVEL
{
	[Serializable]
	public class ProjectileFlameWaveData
	{
		public float distanceBase;
		public float distanceGrowth;
	}
}
