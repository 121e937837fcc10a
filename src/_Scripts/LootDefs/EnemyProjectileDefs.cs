/*
 * Defines enemy projectile and parasite settings, a runtime parasite that clings to a target, and
 * a static registry that drives live projectiles. EnemyProjectileDefs, a Unity asset, indexes its
 * EnemyProjectileDef array by projectile type in OnEnable so that GetDef can find a def. Spawned
 * projectiles join EnemyProjectileManager.currentProjectiles through RegisterProjectile. The
 * manager's Tick advances each projectile and retires those that are dead or off camera, while
 * ClearProjectiles ends them all at once. A Parasite copies its ParasiteData timers when built; on
 * each Tick it follows the transform it is stuck to, deals periodic damage through a callback, and
 * removes itself from the player's parasite list when its time runs out.
 */
namespace CALNEVEL {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using PRIDALIN;

	[Serializable]
	public class EnemyProjectileDef
	{
		public EnemyProjectileType type;
		public ProjectileAI aiType;
		public Vector2 spawnPos;
		public float speed = 5.0f;
		public float colliderRadius;
		public Vector2 colliderOffset;
		public bool pierceAll = false;

		public TinyAnimationClip flyingClip;
		public bool randomXFlip = false;

		public TinyAnimationClip destroyClip;
		public GenEffectType hitEffect;

		public Sprite palletSprite;

		public Sprite shadowSprite;
		public Vector2 shadowOffset;
		public float shadowRotation;
		public bool shadowRotatesWith;

		public bool useSourcePalletVariation = false;
		public int palletVariation;
		public float sortOrderOffset;

		public StatusEffectType statusEffectType = StatusEffectType.None;

		public SoundFXType hitSound;

		public ProjectileBoomerangPath boomerangData;

		[Header("PARASITE")]
		public bool isParasite = false;
		public ParasiteData parasiteData;

		[Header("Death")]
		public bool dropletDeath = false;
		public BouncyThingData bouncyData;
		public bool flickerDeath = false;
		public List<SpawnableObstacle> onDeathObstaclesSpawn;

		[Header("SinWaveData")]
		public ProjectileSinWavePath sinWavePath;

		public ObstacleEmitter obstacleEmitter = new ObstacleEmitter ();
	}

	[Serializable]
	public class ParasiteData
	{
		public TinyAnimationClip clip;

		public float deathTime;

		public DamageType damageType;

		/// <summary>
		/// The Inspector keeps this between 0.1 and 6. Parasite.Tick reloads this value after each
		/// hit, so a value of zero would make it fire on every tick.
		/// </summary>
		[Range( 0.1f, 6f )]
		public float damageTickTime = 1f;

		public float damageAmount;

		public TinySprite.HighlightArgs onDamageHighlight;

		public SpawnableStatusEffect statusEffect;

		public int totalStackCount = 5;
	}

	public class Parasite {
		public ParasiteData data;

		public Action onDeath;
		public Action onDealDamage;

		public Transform transform;
		public Transform stuckTransform;

		public Vector2 localPosToStick;

		public TinySprite tinySprite;

		public float curDamageTime;
		public float curDeathTime;

		public bool dead = false;

		public Parasite( ParasiteData data, TinySprite tinySprite, Action onDeath, Action onDealDamage, Transform transform, Transform stuckTransform, Vector2 localPosToStick ) {
			this.data = data;
			this.onDeath = onDeath;
			this.onDealDamage = onDealDamage;
			this.transform = transform;
			this.tinySprite = tinySprite;
			this.stuckTransform = stuckTransform;
			this.localPosToStick = localPosToStick;

			// Both countdowns start full, so the first damage lands one damageTickTime after
			// creation rather than at once.
			curDeathTime = data.deathTime;
			curDamageTime = data.damageTickTime; 
		}

		public void Tick( float dt ) {
			if( !dead ) {
				curDeathTime -= dt;
				curDamageTime -= dt;

				// Recomputed every tick so the parasite follows stuckTransform as it moves,
				// rotates or scales. localPosToStick is given in that transform's local space.
				Vector2 worldPos = stuckTransform.TransformPoint( localPosToStick );
			
				transform.position = worldPos;
			
				// The timer is reset rather than reduced, so any overshoot is dropped. With
				// damageTickTime 1 and dt 0.4 the timer goes 0.6, 0.2, -0.2, fires on the third
				// tick and restarts at 1. Damage is checked before death, so a final hit can land
				// on the same tick the parasite dies.
				if( curDamageTime <= 0 ) {
					onDealDamage?.Invoke();
				
					if( tinySprite != null ) {
						tinySprite.Highlight( data.onDamageHighlight, null, 0 );
					}
				
					curDamageTime = data.damageTickTime;
				}
			
				// After dead is set, later Ticks do nothing, and the parasite is taken out of
				// Game.player.parasites.
				if( curDeathTime <= 0 ) {
					dead = true;
				
					Game.player.parasites.Remove( this );
				}
			}
		}
	}

	[CreateAssetMenu(fileName = "EnemyProjectileDefs", menuName = "DQ2/Defs/EnemyProjectileDefs")]
	public class EnemyProjectileDefs : TinyData
	{
		public EnemyProjectile projectilePrefab;
		public EnemyProjectileDef[] data;

		public Dictionary<EnemyProjectileType, EnemyProjectileDef> enemyProjectileData;

		public EnemyProjectileDef GetDef( EnemyProjectileType type ) {
			EnemyProjectileDef def = null;

			// A type with no entry returns null.
			if (!enemyProjectileData.TryGetValue (type, out def)) {
			}

			return def;
		}

		void OnEnable()
		{
			enemyProjectileData = new Dictionary<EnemyProjectileType, EnemyProjectileDef>(new EnemyProjectileTypeComparer());

			for(int i = 0; i < data.Length; i++)
			{
				EnemyProjectileDef def = data[i];
				EnemyProjectileDef check = null;
				// Only the first def listed for each type is kept; later duplicates are ignored.
				if( !enemyProjectileData.TryGetValue( def.type, out check ) )
				{
					enemyProjectileData.Add( def.type, def );
				}
			}
		}
	}

	public static class EnemyProjectileManager
	{
		/// <summary>
		/// A shared static list. Entries stay in it until Tick retires them or ClearProjectiles
		/// empties it.
		/// </summary>
		public static List<EnemyProjectile> currentProjectiles = new List<EnemyProjectile>();

		public static void ClearProjectiles()
		{
			// Every listed projectile gets OnDeath before the list is emptied, whatever its dead
			// flag says.
			for( int i = 0; i < currentProjectiles.Count; i++ )
			{
				currentProjectiles[i].OnDeath();
			}

			currentProjectiles.Clear();
		}

		public static void RegisterProjectile( EnemyProjectile projectile )
		{
			currentProjectiles.Add( projectile );
		}

		public static void Tick( float deltaTime )
		{
			for( int i = 0; i < currentProjectiles.Count; i++ )
			{
				EnemyProjectile projectile = currentProjectiles[i];

				// A projectile is retired when it is already flagged dead or when its collider's
				// bounds leave CameraController.worldBounds. The dead flag is then set, so a
				// projectile that leaves the camera stays dead.
				if( projectile.dead || !projectile.ProjSprite_CircleCollider2D.bounds.Intersects( CameraController.worldBounds ) )
				{
					projectile.dead = true;

					// Without a custom death the projectile is finished and removed. Decrementing
					// i stops the loop from skipping the element that shifts down into slot i.
					if( !projectile.inCustomDeath )
					{
						projectile.OnDeath();
						currentProjectiles.RemoveAt( i );
						i--;
					}
					else
					{
						// During a custom death the projectile keeps ticking while dead and stays
						// in the list. Once inCustomDeath clears, a later Tick takes the removal
						// branch.
						projectile.Tick( deltaTime );
					}
				}
				else
				{
					projectile.Tick( deltaTime );
				}
			}
		}

		/// <summary>
		/// Returns true for the first projectile whose collider circle, shifted by its def's
		/// colliderOffset, overlaps the circle of the given radius at pos. thingHit receives that
		/// projectile's transform position without the offset, and stays (0,0) when nothing is
		/// found.
		/// </summary>
		public static bool ProjectileWithinRadius( float radius, Vector2 pos, out Vector2 thingHit )
		{
			thingHit = new Vector2();
			bool found = false;

			for( int i = 0; i < currentProjectiles.Count; i++ )
			{
				EnemyProjectile projectile = currentProjectiles[i];

				if( Game.CircleWithinCircle( pos, projectile.transform.position.AddOffset( projectile.currentDef.colliderOffset ), radius, projectile.currentDef.colliderRadius ) )
				{
					found = true;
					thingHit = projectile.transform.position;
					break;
				}
			}

			return found;
		}
	}
}
