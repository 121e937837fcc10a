/*
 * Holds the tunable values ZaruBoss reads from its boss definition, editable as an asset through
 * the create menu. It covers spawn and damage offsets and radii for each attack, the condemn
 * waits, bone tunnel motion, heart movement and health, and dark inferno timing.
 */
using UnityEngine;

namespace CALNEVEL
{
	[CreateAssetMenu(fileName = "ZaruData", menuName = "DQ2/Boss/ZaruData")]
	public class ZaruData : TinyData
	{
		[Header("Fireball (Yellow)")]
		public Vector2 fireballSpawnOffsetC;
		public Vector2 fireballSpawnOffsetR;
		public DamageData fireballDamageData;

		[Header("Crush (Red)")]
		public Vector2 crushDamageOffset;
		public float crushDamageRadius;

		[Header("Bite (Red)")]
		public Vector2 biteDamageOffset;
		public float biteDamageRadius;

		[Header("FlameWave (Red)")]
		public Vector2 flameWaveFxOffset;

		[Header("Condemn")]
		public float condemnShootWait;
		public float condemnEndWait;

		[Header("BonePillar")]
		public float bonePillarSpawnYOffset;

		public Vector2 boneTunnelStartPos;
		public float boneTunnelSpawnSpeed;
		public float boneTunnelSpawnDist;
		public Vector2 boneTunnelSpacing;
		
		public TinySprite.HighlightArgs heartDamageHighlight;

		public Vector2 heartHitOffset;
		public Vector2 heartSpawnOffset;
		public Vector2 heartMovePosRight;		

		[Header("BonePillar (Blue)")]
		public float boneTunnelTurnDist = 1;
		public float boneTunnelFinishedCastWait = 2;

		[Header("Heart (Magenta)")]
		public float heartHealth = 50f;
		public float heartShowingTime = 6f;
		public float heartHitRadius = 1;
		public float heartMoveSpeed = 1f;		
		public float heartMoveToLeftRightTime = .3f;
		public float heartYOffset = .8f;

		[Header("Inferno")]
		public float infernoShootTime = 3;
		/// <summary>
		/// A percentage of the player's max HP, spread over infernoShootTime in ticks of
		/// infernoDmgTickTime.
		/// </summary>
		public float infernoPercentHPDmg = 10f;
		public float infernoDmgTickTime = .3f;		
	}
}
