using System;

namespace CALNEVEL
{
	// A battle effect a projectile sets off where it hits a monster.
	[Serializable]
	public class ProjectileCollisionBattleEffect
	{
		public BattleEffectType type = BattleEffectType.None;
	}
}
