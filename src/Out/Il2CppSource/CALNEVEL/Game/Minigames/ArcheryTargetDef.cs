using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A target: its look and rarity, its speed, the size of its bullseye and rings, whether it explodes when hit,
	// the powerups it may drop, and the debris it breaks into.
	[Serializable]
	public class ArcheryTargetDef
	{
		public int targetId;
		public ArcheryTargetRarity targetRarity;
		public GenEffectType targetType;
		public bool hideFromRandomSpawning;
		public float baseSpeed = 1f;

		public Vector2 targetCenter;
		public float bullseyeRadius = 0.1f;
		public float outterTargetRadius = 0.2f;

		public bool explodes;
		public float explosionRadiusNormal;
		public float explosionRadiusBullseye;
		public GenEffectType explosionEffectNormal;
		public GenEffectType explosionEffectBullseye;

		public bool spawnsRandomPowerup;
		public List<ArcheryBonus> bonusWeights = new List<ArcheryBonus>();
		public int bonusArrowAmount = 3;
		public float bonusTimeAmount = 5f;

		public LootItemTypes debrisType;
		public TinySprite.HighlightArgs onShowHighlight = new TinySprite.HighlightArgs();
		public GeneffectEmitter genEffectEmitter = new GeneffectEmitter();
	}
}
