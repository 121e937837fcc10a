/*
 * Runs one obstacle: Init loads the definition for a type and resets per-spawn state, clips,
 * palette and, if set, blocked pathfinding nodes, and Tick must then run each frame. Tick counts
 * down attacks, takes hits from clicks, weapon slashes and player projectiles, trips the grounded
 * player into holes or collisions, and calls Die once health reaches zero. An attack cycle goes
 * StartAttack, then a hold window in which EnableAttack lands its hit once, then FinishedAttack,
 * which returns to idle or hides until ReAppear moves the obstacle to a random spot. Animator
 * callbacks drive the appear, damage and death stages. This class sets dead but does not read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using CALNEVEL.Utils;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
	public class Obstacle : MonoBehaviour
	{
		/// <summary>
		/// Shared by all obstacles and keyed by type: for oddFlipOnX definitions it holds the flip
		/// the next obstacle of that type gets, so successive instances alternate.
		/// </summary>
		public static Dictionary<ObstacleType, bool> flipDic = new Dictionary<ObstacleType, bool>();

		[NonSerialized]
		public Obstacle Obstacle_Obstacle;

		[NonSerialized]
		public PaletteRenderer Renderer_PaletteRenderer;

		[NonSerialized]
		public SpriteRenderer Renderer_SpriteRenderer;

		[NonSerialized]
		public TinyAnimator Renderer_TinyAnimator;

		[NonSerialized]
		public Transform Obstacle_T;

		[NonSerialized]
		public Transform Renderer_T;

		public ObstacleType curType;

		[NonSerialized]
		public float curHeath;

		[NonSerialized]
		public ObstacleDef curDef;

		[NonSerialized]
		public bool dead;

		/// <summary>
		/// Passed to Game.HitWithPlayerWeapon each Tick and overwritten by its out value.
		/// </summary>
		public int lastSlashId;

		/// <summary>
		/// Counts down to the next attack: it starts at attackDelay, and StartAttack resets it to
		/// attackRate.
		/// </summary>
		private float _curAttackTime;

		/// <summary>
		/// Remaining length of the active attack window; while it is positive, the attack timer is
		/// paused.
		/// </summary>
		private float _curAttackHoldTime;

		private float _curHideTime;

		/// <summary>
		/// Attacks finished since the last appearance, compared with hideAfterAttackCount.
		/// </summary>
		private int _curAttackCount;

		/// <summary>
		/// Keeps the hit in an attack window to one, because EnableAttack is retried every tick of
		/// the window until it lands.
		/// </summary>
		private bool _dealtDamage;

		/// <summary>
		/// One-shot guards reset by Init, so FallInHole and HitObstacle each fire once per spawn.
		/// </summary>
		private bool _notifiedPlayerOfHole;

		private bool _notifiedPlayerOfCollision;

		/// <summary>
		/// Lifetime countdown, used only when the definition sets useDeathTime.
		/// </summary>
		private float _curDeathTime;

		private bool _flippedOnX;

		/// <summary>
		/// True while the appear clip plays; Tick skips all combat until FinishedAppear clears it.
		/// </summary>
		private bool _appearing;

		/// <summary>
		/// The order must match the clip order that Init passes to AddClipsIfNotNull.
		/// </summary>
		[NonSerialized]
		public readonly string[] animationKeys = new string[6]
		{
			"appear",
			"disapear",
			"idle",
			"attack",
			"death",
			"take_damage"
		};

		[NonSerialized]
		public bool hiding;

		[NonSerialized]
		public List<Node> unwalkableNodes;

		[NonSerialized]
		public Bounds unwalkableBounds;

		[NonSerialized]
		public Bounds attackBounds;

		/// <summary>
		/// Candidate spots for ReAppear, stored without positionOffset because ReAppear adds it.
		/// </summary>
		[NonSerialized]
		public List<Vector2> randomPositions;

		public const string ANIM_APPEAR = "appear";

		public const string ANIM_DISAPEAR = "disapear";

		public const string ANIM_IDLE = "idle";

		public const string ANIM_ATTACK = "attack";

		public const string ANIM_DEATH = "death";

		public const string ANIM_TAKE_DAMAGE = "take_damage";

		private TinySprite _tinySprite;

		/// <summary>
		/// When set, EnableAttack hands this to the player in place of the DamageData it would
		/// build; Init clears it.
		/// </summary>
		[NonSerialized]
		public DamageData alternateDamageData;

		public Action onTakeDamage;

		/// <summary>
		/// Indexes the component dictionary from InstaFinderUtils.DicAll directly, so a missing key
		/// throws KeyNotFoundException; it also hooks frame events for OnAnimationEnterFrame.
		/// </summary>
		private void Awake()
		{
			Dictionary<string, Component> item = null;
			InstaFinderUtils.DicAll(base.gameObject, out item);
			this.Obstacle_Obstacle = (item["Obstacle_Obstacle"] as Obstacle);
			this.Renderer_PaletteRenderer = (item["Renderer_PaletteRenderer"] as PaletteRenderer);
			this.Renderer_SpriteRenderer = (item["Renderer_SpriteRenderer"] as SpriteRenderer);
			this.Renderer_TinyAnimator = (item["Renderer_TinyAnimator"] as TinyAnimator);
			this.Obstacle_T = (item["Obstacle_T"] as Transform);
			this.Renderer_T = (item["Renderer_T"] as Transform);
			this.Renderer_SpriteRenderer.sprite = null;
			this.Renderer_PaletteRenderer.paletteSprite = null;
			this.Renderer_TinyAnimator.onEnterFrame = OnAnimationEnterFrame;
		}

		public void Init(ObstacleType type)
		{
			this.dead = false;
			this.curDef = ObstacleDefs.GetDef(type);
			this.alternateDamageData = null;
			this._tinySprite = new TinySprite();
			this._tinySprite.Init(this.Renderer_SpriteRenderer);
			// An unknown type marks the obstacle dead at once and leaves all other state as it
			// was.
			if (this.curDef == null)
			{
				this.dead = true;
			}
			else
			{
				this._notifiedPlayerOfHole = false;
				this._notifiedPlayerOfCollision = false;
				this._curAttackTime = this.curDef.attackDelay;
				this.curHeath = this.curDef.health;
				this._curAttackHoldTime = 0f;
				this._curAttackCount = 0;
				this._curDeathTime = this.curDef.deathTime;
				// With oddFlipOnX, TryGetValue's out overwrites the random flip (false when the
				// key is missing), then the opposite is stored: the first instance of a type gets
				// false and stores true, and the second gets true and stores false.
				this._flippedOnX = ((!this.curDef.randFlipOnX) ? false : Utils.Random.Bool());
				if (this.curDef.oddFlipOnX)
				{
					if (!Obstacle.flipDic.TryGetValue(this.curDef.type, out this._flippedOnX))
					{
						Obstacle.flipDic.Add(this.curDef.type, this._flippedOnX);
					}
					Obstacle.flipDic[this.curDef.type] = !this._flippedOnX;
				}
				this._appearing = false;
				this.onTakeDamage = null;
				this._curHideTime = 0f;
				// Covers an Init that arrives before Awake has filled the references.
				if (this.Obstacle_T == null)
				{
					Awake();
				}
				// Seeds the spot list with the spawn point before the offset is applied, so a
				// ReAppear there lands where Init placed it.
				this.randomPositions = new List<Vector2>
				{
					this.Obstacle_T.position
				};
				this.Obstacle_T.position = new Vector3(this.Obstacle_T.position.x + this.curDef.positionOffset.x, this.Obstacle_T.position.y + this.curDef.positionOffset.y, 0f);
				this.Renderer_SpriteRenderer.sprite = null;
				this.Renderer_SpriteRenderer.color = Color.white;
				this.Renderer_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(this.curDef.sortingLayer);
				this.Renderer_PaletteRenderer.paletteSprite = null;
				this.Renderer_TinyAnimator.ClearClips();
				this.Renderer_TinyAnimator.AddClipsIfNotNull(this.animationKeys, this.curDef.appearClip, this.curDef.disapearClip, this.curDef.idleClip, this.curDef.attackClip, this.curDef.deathClip, this.curDef.damageClip);
				this.Renderer_PaletteRenderer.SetPalette(this.curDef.normalPalette, this.curDef.palleteVariation);
				TinyAnimationClip outClip = null;
				// With an appear clip, combat waits for FinishedAppear; without one, idle plays
				// and Tick can attack at once.
				if ((UnityEngine.Object)this.curDef.appearClip != (UnityEngine.Object)null)
				{
					this._appearing = true;
					if (this.curDef.onAppear != null && (UnityEngine.Object)Game.player != (UnityEngine.Object)null && (UnityEngine.Object)Game.player.currentArea != (UnityEngine.Object)null)
					{
						this.curDef.onAppear.Spawn(this.Obstacle_T.position, Game.player.currentArea.id);
					}
					this.Renderer_TinyAnimator.onFinished = FinishedAppear;
					this.Renderer_TinyAnimator.PlayAnimationName("appear", out outClip, false, 1f, this._flippedOnX);
				}
				else if ((UnityEngine.Object)this.curDef.idleClip != (UnityEngine.Object)null)
				{
					this.Renderer_TinyAnimator.PlayAnimationName("idle", out outClip, false, 1f, this._flippedOnX);
				}
				// Nodes inside unWalkableSize around the position are blocked here and set
				// walkable again by DeathCleanup.
				if (this.curDef.makeAstarUnwalkable)
				{
					if (this.unwalkableNodes == null)
					{
						this.unwalkableNodes = new List<Node>();
					}
					else
					{
						this.unwalkableNodes.Clear();
					}
					MasterGrid.NodesFromWorldPoint(base.transform.position, this.curDef.unWalkableSize, this.unwalkableNodes);
					for (int i = 0; i < this.unwalkableNodes.Count; i++)
					{
						this.unwalkableNodes[i].walkable = false;
					}
				}
				// Both boxes are fixed at the Init position; ReAppear does not recompute them.
				this.unwalkableBounds = new Bounds(base.transform.position.AddOffset(this.curDef.unWalkableOffset), this.curDef.unWalkableSize);
				this.attackBounds = new Bounds(base.transform.position.AddOffset(this.curDef.attackBoxPos), this.curDef.attackBoxSize);
			}
		}

		public void Tick(float dt)
		{
			this._tinySprite.Apply();
			// Falling more than 5 units below the camera's world bottom marks the obstacle dead.
			if (this.Obstacle_T.position.y < CameraController.worldBounds.min.y - 5f)
			{
				this.dead = true;
			}
			Game.SetSortOrderDepending(this.Renderer_SpriteRenderer, this.Obstacle_T, this.curDef.sortingOrderOffset);
			// While health is at or below zero, or the obstacle is appearing or hiding, only the
			// hide timer runs.
			if (this.curHeath <= 0f || this._appearing || this.hiding)
			{
				if (this.hiding)
				{
					this._curHideTime -= dt;
					if (this._curHideTime <= 0f)
					{
						ReAppear();
					}
				}
			}
			else
			{
				TickAttack(dt);
				// Each hit source calls TakeDamage separately, so one frame can cost more than one
				// health.
				if (this.curDef.clickable && ClickedInObstacle())
				{
					TakeDamage();
				}
				if (this.curDef.slashable && Game.HitWithPlayerWeapon(this.Obstacle_T.position, this.curDef.clickRadius, this.lastSlashId, out this.lastSlashId))
				{
					TakeDamage();
				}
				if (this.curDef.projectilesCanHit)
				{
					Vector3 position = this.Obstacle_T.position;
					List<Projectile> list = Game.ActivePlayerProjectilesHit(position, this.curDef.clickRadius);
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].ObjectCollisionCheck(this, position))
						{
							TakeDamage();
						}
					}
				}
				// A hole triggers only while the grounded player's position is inside
				// attackBounds; other obstacles test the player's circle collider bounds against
				// the box.
				if (this.curDef.hole && !this._notifiedPlayerOfHole && this.attackBounds.Contains(Game.player.transform.position) && Game.player.OnGround)
				{
					this._notifiedPlayerOfHole = true;
					Game.player.FallInHole(this.attackBounds);
				}
				if (!this.curDef.hole && !this._notifiedPlayerOfCollision && this.attackBounds.Intersects(Game.player.Player_CircleCollider2D.bounds) && Game.player.OnGround)
				{
					this._notifiedPlayerOfCollision = true;
					Game.player.HitObstacle(this);
				}
				// When Game.DecrementTimer returns true, health is zeroed so Die runs in this same
				// frame.
				if (this.curDef.useDeathTime && Game.DecrementTimer(ref this._curDeathTime, dt))
				{
					this.curHeath = 0f;
				}
				// Die runs once: from the next tick on, the guard above skips this branch.
				if (this.curHeath <= 0f)
				{
					Die();
				}
			}
		}

		/// <summary>
		/// Frees blocked nodes and plays the death sound. dead is set when the fade ends or, with
		/// destroyOnDeath, when the death clip ends; if neither applies, this method leaves dead
		/// false.
		/// </summary>
		public void Die()
		{
			DeathCleanup();
			Audio.PlaySound(this.curDef.onDeathSFX, 0f, 0f, 0f, null, null, null, null);
			if (this.curDef.fadeOutDeathTime > 0f)
			{
				base.StartCoroutine(Coroutines.Fade(this.Renderer_SpriteRenderer, 1f, 0f, this.curDef.fadeOutDeathTime, null, 0f, delegate
				{
					this.dead = true;
				}));
			}
			if ((UnityEngine.Object)this.curDef.deathClip != (UnityEngine.Object)null)
			{
				if (this.curDef.destroyOnDeath)
				{
					this.Renderer_TinyAnimator.onFinished = delegate
					{
						this.dead = true;
						this.Renderer_TinyAnimator.onFinished = null;
					};
				}
				TinyAnimationClip outClip;
				this.Renderer_TinyAnimator.PlayAnimationName("death", out outClip, false, 1f, this._flippedOnX);
			}
		}

		/// <summary>
		/// Each call removes exactly 1 health, whatever the source. The damage clip plays only if
		/// the obstacle survives, and PlayIdleAnim then returns it to idle.
		/// </summary>
		public void TakeDamage()
		{
			this.curHeath -= 1f;
			if ((UnityEngine.Object)this.curDef.damageClip != (UnityEngine.Object)null && this.curHeath > 0f)
			{
				this.Renderer_TinyAnimator.onFinished = PlayIdleAnim;
				TinyAnimationClip outClip;
				this.Renderer_TinyAnimator.PlayAnimationName("take_damage", out outClip, true, 1f, this._flippedOnX);
			}
			Audio.PlaySound(this.curDef.onTakeDamageSFX, 0f, 0f, 0f, null, null, null, null);
			// The highlight is skipped when its time is zero or less.
			if (this.curDef.onDamageHighlight.time > 0f)
			{
				this._tinySprite.Highlight(this.curDef.onDamageHighlight, null, 0f);
			}
			if (this.onTakeDamage != null)
			{
				this.onTakeDamage();
			}
		}

		/// <summary>
		/// ReAppear shuffles this same list instance.
		/// </summary>
		public void SetRandomAppearSpots(List<Vector2> randomPositions)
		{
			this.randomPositions = randomPositions;
		}

		/// <summary>
		/// Resets the attack count and hold window, moves to a shuffled spot plus positionOffset,
		/// and replays the appear clip if there is one. _curAttackTime stays as it was, because
		/// Tick does not run TickAttack while hiding.
		/// </summary>
		public void ReAppear()
		{
			this.hiding = false;
			this._curAttackCount = 0;
			this._curAttackHoldTime = 0f;
			if (this.randomPositions != null && this.randomPositions.Count > 0)
			{
				this.randomPositions.Shuffle();
				Vector2 vector = this.randomPositions[0];
				this.Obstacle_T.position = new Vector3(vector.x + this.curDef.positionOffset.x, vector.y + this.curDef.positionOffset.y, 0f);
			}
			TinyAnimationClip outClip = null;
			if ((UnityEngine.Object)this.curDef.appearClip != (UnityEngine.Object)null)
			{
				this._appearing = true;
				if (this.curDef.onAppear != null && (UnityEngine.Object)Game.player != (UnityEngine.Object)null && (UnityEngine.Object)Game.player.currentArea != (UnityEngine.Object)null)
				{
					this.curDef.onAppear.Spawn(this.Obstacle_T.position, Game.player.currentArea.id);
				}
				this.Renderer_TinyAnimator.onFinished = FinishedAppear;
				this.Renderer_TinyAnimator.PlayAnimationName("appear", out outClip, false, 1f, this._flippedOnX);
			}
		}

		/// <summary>
		/// destroyAfterAppear ends the obstacle here. Otherwise afterAppear spawns and combat
		/// resumes with idle.
		/// </summary>
		private void FinishedAppear()
		{
			if (this.curDef.destroyAfterAppear)
			{
				this.dead = true;
			}
			else
			{
				if (this.curDef.afterAppear != null && (UnityEngine.Object)Game.player != (UnityEngine.Object)null && (UnityEngine.Object)Game.player.currentArea != (UnityEngine.Object)null)
				{
					this.curDef.afterAppear.Spawn(this.Obstacle_T.position, Game.player.currentArea.id);
				}
				this._appearing = false;
				PlayIdleAnim();
			}
		}

		/// <summary>
		/// Clearing onFinished stops the appear or damage callback from firing again when idle
		/// ends.
		/// </summary>
		private void PlayIdleAnim()
		{
			this.Renderer_TinyAnimator.onFinished = null;
			TinyAnimationClip outClip;
			this.Renderer_TinyAnimator.PlayAnimationName("idle", out outClip, false, 1f, this._flippedOnX);
		}

		public void DeathCleanup()
		{
			if (this.curDef.makeAstarUnwalkable && this.unwalkableNodes != null)
			{
				for (int i = 0; i < this.unwalkableNodes.Count; i++)
				{
					this.unwalkableNodes[i].walkable = true;
				}
			}
		}

		private bool ClickedInObstacle()
		{
			return Game.ClickingWithinRadius(this.Obstacle_T.position.AddOffset(this.curDef.clickOffset), this.curDef.clickRadius);
		}

		/// <summary>
		/// Example with attackRate 2 and attackHoldTime 0.5: the timer counts down 2 seconds, then
		/// StartAttack opens a 0.5-second window, and the timer is frozen until FinishedAttack. The
		/// hold is decremented in the same frame it is set, so the hit can land on the frame the
		/// attack starts.
		/// </summary>
		public void TickAttack(float dt)
		{
			if (this._curAttackHoldTime <= 0f)
			{
				this._curAttackTime -= dt;
			}
			if (this._curAttackTime <= 0f)
			{
				// With attackOnTouch, the timer stays at or below zero until the player's collider
				// circle is within reach, then the attack fires at once.
				if (this.curDef.attackOnTouch)
				{
					if (Game.CircleWithinCircle(this.Obstacle_T.position.AddOffset(this.curDef.clickOffset), Game.player.CenterPos, this.curDef.clickRadius, Game.player.Player_CircleCollider2D.radius))
					{
						StartAttack();
					}
				}
				else
				{
					StartAttack();
				}
			}
			if (this._curAttackHoldTime > 0f)
			{
				this._curAttackHoldTime -= dt;
				if (this._curAttackHoldTime <= 0f)
				{
					FinishedAttack();
				}
				else if (!this._dealtDamage && !this.curDef.useAttackAnimClip)
				{
					EnableAttack();
				}
			}
		}

		/// <summary>
		/// onlyAttackMonsters hits monsters at the box center and ignores the player. Otherwise the
		/// hit lands only while the player's center is inside the box; if it misses, _dealtDamage
		/// stays false and the next tick retries.
		/// </summary>
		public void EnableAttack()
		{
			Player player = Game.player;
			Vector2 vector = this.Obstacle_T.position.AddOffset(this.curDef.attackBoxPos);
			Bounds bounds = new Bounds(vector, this.curDef.attackBoxSize);
			if (this.curDef.onlyAttackMonsters)
			{
				Game.DamageMonstersInRadius(vector, this.curDef.damageData);
				this._dealtDamage = true;
			}
			else if (bounds.Contains(player.CenterPos))
			{
				bool flag = player.IsAlive();
				float num = this.curDef.damageAmount;
				if (this.curDef.type == ObstacleType.ThickSoledSpike)
				{
					// Example: damageAmount 10 with a reduction attribute of 25 gives 10 × 0.75 =
					// 7.5. At 100 the amount is 0, no damage is sent, and status effects still
					// apply.
					num *= 1f - player.GetAttributeValue(Attrib.PPThickSoledSpikeDMGReduction) / 100f;
				}
				if (num > 0f)
				{
					// This replaces the computed amount, including the spike reduction.
					if (this.alternateDamageData != null)
					{
						player.TakeDamage(this.alternateDamageData);
					}
					else
					{
						player.TakeDamage(new DamageData
						{
							amount = num,
							knockBack = false,
							canBeBlocked = this.curDef.canBeBlocked
						});
					}
				}
				// The flag was read before the hit, so only the hit that knocks the player out is
				// counted.
				if (this.curDef.type == ObstacleType.ThickSoledSpike && flag && !player.IsAlive())
				{
					PlayerStatManager.IncrementStat(PlayerStat.SpikeKOs, 1L);
				}
				// The status effect and the lane push apply only if the player survived the hit.
				if (player.IsAlive())
				{
					if (this.curDef.statusEffectOnAttack != null && this.curDef.statusEffectOnAttack.type != StatusEffectType.None)
					{
						this.curDef.statusEffectOnAttack.ApplyToPlayer(player, this);
					}
					if (this.curDef.forcesPlayerToOtherLane)
					{
						player.ForcePlayerOutOfCurrentLane();
					}
				}
				this._dealtDamage = true;
			}
		}

		/// <summary>
		/// Hides only when the count equals hideAfterAttackCount exactly and a disapear clip
		/// exists. A value of 3 hides after the third attack, and a value of 0 or less never
		/// matches because the count is at least 1.
		/// </summary>
		public void FinishedAttack()
		{
			this._curAttackCount++;
			if (this.curDef.hideAfterAttackCount == this._curAttackCount && this.Renderer_TinyAnimator.HasClip("disapear"))
			{
				this.hiding = true;
				this._curHideTime = UnityEngine.Random.Range(this.curDef.hideTimeMin, this.curDef.hideTimeMax);
				TinyAnimationClip outClip;
				this.Renderer_TinyAnimator.PlayAnimationName("disapear", out outClip, false, 1f, this._flippedOnX);
			}
			else
			{
				TinyAnimationClip outClip2;
				this.Renderer_TinyAnimator.PlayAnimationName("idle", out outClip2, false, 1f, this._flippedOnX);
			}
		}

		public void StartAttack()
		{
			if (this.Renderer_TinyAnimator.HasClip("attack"))
			{
				TinyAnimationClip outClip;
				this.Renderer_TinyAnimator.PlayAnimationName("attack", out outClip, false, 1f, this._flippedOnX);
			}
			this._dealtDamage = false;
			this._curAttackTime = this.curDef.attackRate;
			this._curAttackHoldTime = this.curDef.attackHoldTime;
			// Spawns a projectile for any non-zero type. The definition's direction replaces the
			// projectile's own direction only when that direction is not zero.
			if (this.curDef.projectileType != 0)
			{
				Vector2 position = this.Obstacle_T.position.AddOffset(this.curDef.projectileSpawnOffset);
				EnemyProjectile enemyProjectile = Game.CreateEnemyProjectile(position, this.curDef.projectileType, null, this.curDef.projectileDamage);
				if (enemyProjectile.direction != Vector2.zero)
				{
					enemyProjectile.direction = this.curDef.projectileDirection;
				}
			}
		}

		/// <summary>
		/// While the game is Playing, a frame's string data is sent as a Unity message to this
		/// GameObject, and names with no receiver are ignored.
		/// </summary>
		private void OnAnimationEnterFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
		{
			if (Game.state == GameState.Playing)
			{
				string stringValue = frame.enterData.stringValue;
				if (!string.IsNullOrEmpty(stringValue))
				{
					SendMessage(stringValue, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
