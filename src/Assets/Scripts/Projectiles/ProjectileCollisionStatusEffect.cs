using System;

namespace CALNEVEL
{
	// A status effect a projectile may put on the monster it hits: chanceBase percent at level 1, plus chanceGrowth per level.
	[Serializable]
	public class ProjectileCollisionStatusEffect
	{
		public StatusEffectType statusEffect = StatusEffectType.None;
		public float chanceBase;
		public float chanceGrowth;
	}
}
