/*
 * Stores per-type obstacle tuning in a ScriptableObject asset, covering health, attack timing,
 * lane and pathfinding effects, visuals, projectiles and sounds. On load, OnEnable turns the array
 * into a static dictionary keyed by ObstacleType. GetDef reads that dictionary, first rebuilding
 * it from Game.Def.obstacleDefs when it is null or empty. The dictionary is static, so every
 * ObstacleDefs instance shares it, and the last one enabled with data replaces it.
 */
using PRIDALIN;
namespace CALNEVEL
{
	[System.Serializable]
	public class ObstacleDef
	{
		public ObstacleType type;
		public ObstacleSize size;
		public float clickRadius = 0.5f;
		public UnityEngine.Vector2 clickOffset;
		public float health = 1;
		public bool slashable = true;
		public float deathTime;
		public bool useDeathTime;
		public float fadeOutDeathTime;
		public float speedModifier = 1.0f;
		[UnityEngine.TooltipAttribute("If this is set to 4 , this means one attack every 4 seconds")]
		public float attackRate = 4;
		public float attackHoldTime = 2.0f;
		public float damageAmount = 5;
		public bool destroyOnDeath;
		public bool destroyAfterAppear;
		public bool clickable;
		public bool stopsPlayer;
		public bool forcesPlayerToOtherLane;
		public bool blocksLaneSwap;
		public bool hole;
		public bool makeAstarUnwalkable;
		public bool projectilesCanHit;
		public SpawnableStatusEffect statusEffectOnAttack;
		[UnityEngine.RangeAttribute(0,1)] public float slowDownAmount;
		[UnityEngine.TooltipAttribute("When the Obstacle spawns in, its position will be offset by this value")] 
			public UnityEngine.Vector2 positionOffset;
		public UnityEngine.Vector2 unWalkableSize;
		public UnityEngine.Vector2 unWalkableOffset;
		public UnityEngine.Vector2 attackBoxSize;
		public UnityEngine.Vector2 attackBoxPos;
		public float attackDelay;
		[UnityEngine.TooltipAttribute("If this is toggled on then the obstacle will only attack when the player touches it")] 
		public bool attackOnTouch;
		public bool useAttackAnimClip;
		public bool canBeBlocked;
		public int hideAfterAttackCount;
		public float hideTimeMin;
		public float hideTimeMax;
		public bool onlyAttackMonsters;
		public DamageData damageData;

		[UnityEngine.HeaderAttribute("Visual")]
 		public float sortingOrderOffset;
		public DQ2SortingLayers sortingLayer;
 		public UnityEngine.Sprite normalPalette;
 		public int palleteVariation;
 		public bool randFlipOnX;
 		public bool oddFlipOnX;
 		public TinyAnimationClip appearClip;
 		public Spawnables onAppear;
 		public Spawnables afterAppear;
 		public TinyAnimationClip idleClip;
 		public TinyAnimationClip attackClip;
 		public TinyAnimationClip damageClip;
 		public TinyAnimationClip deathClip;
 		public TinyAnimationClip disapearClip;
 		public TinySprite.HighlightArgs onDamageHighlight;

		[UnityEngine.HeaderAttribute("Projectile Shooting")]
		public EnemyProjectileType projectileType;
		public DamageData projectileDamage;
		public UnityEngine.Vector2 projectileSpawnOffset;
		public UnityEngine.Vector2 projectileDirection;

		[UnityEngine.HeaderAttribute("SoundFX")]
		public SoundFXType onTakeDamageSFX;
		public SoundFXType onDeathSFX;
	}

	[UnityEngine.CreateAssetMenuAttribute(fileName="ObstacleDefs", menuName="DQ2/Defs/ObstacleDefs")]
	public class ObstacleDefs : UnityEngine.ScriptableObject 
	{
		public Obstacle obstaclePrefab;

		public ObstacleDef[] data;

		public static System.Collections.Generic.Dictionary<ObstacleType,ObstacleDef> obstacleDefs;

		public static ObstacleDef GetDef(ObstacleType type)
		{
			// Rebuilds when the dictionary is null or empty, such as before any OnEnable has
			// filled it.
			if(obstacleDefs.IsNullOrEmpty())
			{
				Game.Def.obstacleDefs.OnEnable();
			}
			ObstacleDef def = null;
			// Types with no entry return null.
			obstacleDefs.TryGetValue(type,out def);

			return def;
		}

		private void OnEnable()
		{
			if(data != null && data.Length > 0)
			{
				// Building into a new dictionary discards the entries from a previous load. A null
				// or empty data array leaves the old dictionary in place.
				obstacleDefs = new System.Collections.Generic.Dictionary<ObstacleType, ObstacleDef>(new ObstacleTypeComparer());
				for(int i = 0; i < data.Length; i++)
				{
					ObstacleDef def = data[i];
					ObstacleDef oldDef;
					// When data lists a type twice, the first entry wins, so two entries with the
					// same type keep the one at the lower index.
					if(!obstacleDefs.TryGetValue(def.type,out oldDef))
					{
						obstacleDefs.Add(def.type,def);

					}
				}
			}
		}
	}
}
