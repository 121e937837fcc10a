using System;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	[Serializable]
	public class ProjectileDef
	{
		public ProjectileType type;
		public ProjectileAI aiType;
		public float speed;

		[Header("Damage")]
		public DamageData damageData;
		public int pierceAmount;
		public bool useDirKnockback;
		public float dirKnockbackAmount;
		public GenEffectType hitEffect = GenEffectType.None;
		public ProjectileCollisionBattleEffect[] collisionBattleEffects = new ProjectileCollisionBattleEffect[0];
		public ProjectileCollisionStatusEffect[] collisionStatusEffects = new ProjectileCollisionStatusEffect[0];

		[Header("Collision")]
		public Vector2 collisionOffset;
		public float collisionRadius = 0.25f;
		public bool collidesWithWalls;
		public Vector2 wallCollisionOffset;
		public float wallCollisionRadius = 0.25f;

		[Header("Paths")]
		public ProjectileBoomerangPath boomerangPathData;
		public ProjectileSinWavePath sinWaveData;
		public ProjectileFlameWaveData flameWaveData;

		[Header("Visual")]
		public string[] clipAnimationKeys;
		public TinyAnimationClip[] clipAnimations;
		public TinyAnimationClip startClip;
		public Sprite palette;
		public int paletteVariation;
		public float sortOrderOffset;
		public bool rotateProjectileWithDirection;
		public Sprite shadowSprite;
		public Vector2 shadowOffset;
		public Vector2 shadowScale = Vector2.one;
		public float shadowAngle;
		public ParticleTrail trailData;
		public ObstacleEmitter obstacleEmitter;

		// the def's damage grown to the level, raised by specialDamageIncrease percent
		public DamageData GetDamageData(int level, int specialDamageIncrease = 0)
		{
			DamageData result = damageData.GetGrowthClone(level);
			result.amount *= 1f + specialDamageIncrease / 100f;
			return result;
		}
	}
}
