using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class GearPerkTimers
	{
		public float azureCooldown;
		public float brillianceMantleCooldown;
		public float endlessStrikesCooldown;
		public float lastBreathCooldown;
		public float lastDitchCooldown;
		public float nightmaresEmbraceTimer;
		public float nobleCrownCooldown;
		public float quakeOnAttackCooldown;
		public float safetyMeasuresCooldown;
		public float sovereignMailCooldown;
		public float spectralRaimentCooldown;
		public float terrorVeilCooldown;
		public float theEndCooldown;

		public Vector2 nobleBulwarkCollisionOffset;
		public float nobleBulwardCollisionRadius;
		public Vector2 nobleBulwarkKnockback;
		public float nobleBulwarkEffectCooldown;

		public Vector2 solarFlareCollisionOffset;
		public float solarFlareCollisionRadius;
		public float solarFlareCooldown;

		public int staticShockAttackCounter;
		public float staticShockAttackCooldown;
		public int omniHelmHitCounter;
		public int thunderPlateHitCounter;

		public float theAbsolultedEffectCooldown;
		public int theAbsoluteEffectNumRandomEnemies;
	}
}
