using System;

namespace CALNEVEL
{
	// One charge level of a weapon special: how long it takes to charge, and what is released at that level.
	[Serializable]
	public class SpecialAttackPhase
	{
		public float phaseTime = 1f;
		public SpecialAttackAnim animationLvl;
		public AnimPaletteType paletteType;
		public bool playWeaponSpecialAnimation = true;

		public ProjectileType projectile = ProjectileType.None;
		public int projectileCount = 1;
		public StatusEffectType statusEffect = StatusEffectType.None;
		public BattleEffectType battleEffect = BattleEffectType.None;
		public GenEffectType genEffect = GenEffectType.None;
	}
}
