/*
 * Runs a dragon boss fight. On each state entry EnteredState clears leftover effects and hit
 * circles, then starts that state's clip or coroutine. Public attack methods such as Fireball,
 * DoCrushDamage, BoneTunnel and ShowHeart spawn projectiles, obstacles, damage and effects at
 * offsets read from a ZaruData asset. OnInit has to run first, because it loads that asset and
 * builds the three hit circles the melee attacks use. The longer attacks are coroutines that move
 * the state on by themselves: CondemnCR plays shots toward two shuffled lanes, BoneTunnelCR lays
 * obstacles down the screen, and ShowHeartCR moves a hittable heart that Tick damages and that
 * leads into DarkInfernoCR if it survives. Death turns off state changes and runs a fade-out
 * sequence before handing off to the base OnDeath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class ZaruBoss : BossHandler 
	{
		// State IDs
		private const int IDLE_ID = 0;
		private const int DEATH_ID = 99;
		private const int CONDEMN_ID = 5; // CONdemnning you...called in fireball animation as key. This overrides fireball shoot.

		// Heart IDs
		private const int HEART_APPEAR = 0;
		private const int HEART_LOOP = 1;
		private const int HEART_ACTIVATE = 2;
		private const int HEART_CANCEL = 3;

		// inferno IDs
		private const int INFERNO_FX_CHARGE = 0;
		private const int INFERNO_FX_START = 1;
		private const int INFERNO_FX_LOOP = 2;
		private const int INFERNO_FX_END = 3;

		private const int INFERNO_MIDDLE_START = 0;
		private const int INFERNO_MIDDLE_LOOP = 1;
		private const int INFERNO_MIDDLE_END = 2;

		#region ANIMS
		private const string IDLE = "zaru_dragon_idle";
		private const string FORWARD_TO_BACK = "zaru_dragon_forward_to_back";
		private const string BACK_TO_FORWARD = "zaru_dragon_back_to_forward";
		private const string BONE_PILLAR = "zaru_dragon_bone_pillar";
		private const string BONE_TUNNEL = "zaru_dragon_bone_tunnel";
		private const string CHARGE_FLAME_WAVE = "zaru_dragon_charge_flame_wave";
		private const string CHARGE_FLAME_WAVE_RIGHT = "zaru_dragon_charge_flame_wave_right";
		private const string CRUSH = "zaru_dragon_crush";
		private const string INFERNO_CHARGE = "zaru_dragon_dark_inferno_charge";
		private const string INFERNO_START = "zaru_dragon_dark_inferno_start";
		private const string INFERNO_LOOP = "zaru_dragon_dark_inferno_loop";
		private const string INFERNO_END = "zaru_dragon_dark_inferno_end";
		private const string FIREBALL = "zaru_dragon_fire_ball";
		private const string FIREBALL_RIGHT = "zaru_dragon_fire_ball_right";
		private const string BITE = "zaru_dragon_bite";
		private const string DEATH = "zaru_dragon_death";
		private const string CHARGE_CONDEMN = "zaru_dragon_charge_condemn";
		private const string CHARGE_CONDEMN_RIGHT = "zaru_dragon_charge_condemn_right";
		private const string SHOW_HEART = "zaru_dragon_show_heart";	
		#endregion

		public ZaruData data;

		public CircleCollisionObj leftArmCollider;
		public CircleCollisionObj rightArmCollider;
		public CircleCollisionObj faceCollider;

		public GenEffect chargeEffect;
		public GenEffect heartEffect;
		public GenEffect chargeInfernoFX;
		public GenEffect middleInferno1;
		public GenEffect middleInferno2;

		/// <summary>
		/// Every clip name the boss uses; LoadInTinyAnimatorClips passes them with the boss
		/// definition's clip holder to AddClipsIfNotNull.
		/// </summary>
		private readonly string[] CLIP_NAMES =
		{
			"zaru_dragon_idle",
			"zaru_dragon_forward_to_back",
			"zaru_dragon_back_to_forward", 
			"zaru_dragon_bone_pillar",
			"zaru_dragon_bone_tunnel",
			"zaru_dragon_charge_flame_wave",
			"zaru_dragon_charge_flame_wave_right",
			"zaru_dragon_crush",
			"zaru_dragon_dark_inferno_charge",
			"zaru_dragon_dark_inferno_start",
			"zaru_dragon_dark_inferno_loop",
			"zaru_dragon_dark_inferno_end",
			"zaru_dragon_fire_ball",
			"zaru_dragon_fire_ball_right",
			"zaru_dragon_bite",
			"zaru_dragon_death",
			"zaru_dragon_charge_condemn",
			"zaru_dragon_charge_condemn_right",
			"zaru_dragon_show_heart",			
		};

		/// <summary>
		/// Looped by PlayLoopingPreviewSequence, with the idle clip between moves.
		/// </summary>
		private readonly string[] PREVIEW_SEQUENCE =
		{
			"zaru_dragon_idle",
			"zaru_dragon_forward_to_back",
			"zaru_dragon_back_to_forward",
			"zaru_dragon_idle",
			"zaru_dragon_bone_pillar",
			"zaru_dragon_idle",
			"zaru_dragon_crush",
		};
		
		/// <summary>
		/// Ticked every frame in Tick, cleared in OnInit and killed at the start of
		/// DeathSequenceCR; nothing in this class adds to it.
		/// </summary>
		public List<MovingHazard> movingHazards = new List<MovingHazard>();

		/// <summary>
		/// Passed to HitWithPlayerWeapon each frame and overwritten with the id that call returns.
		/// </summary>
		public int lastHeartHitId;
		/// <summary>
		/// Reset to data.heartHealth each time a heart is shown. Each registered weapon hit removes
		/// 1, and reaching 0 cancels the heart so no inferno follows.
		/// </summary>
		public float curHeartHealth;

		/// <summary>
		/// True once the monster's HP ratio is at or below ONE_THIRDS_HP_RATIO. For example, 30 of
		/// 100 HP qualifies if that ratio is one third. False while no monster is set.
		/// </summary>
		private bool IsMad
		{
			get
			{
				return monster != default && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;
			}
		}
		
		/// <summary>
		/// Always IDLE; the idle state and PlayIdleAnim both read it here.
		/// </summary>
		private string IdleAnim
		{
			get
			{
				return IDLE;
			}
		}

		public override void Awake()
		{
			base.Awake();
		}

		public override void OnInit()
		{
			base.OnInit();
			movingHazards.Clear();	
			// The as cast gives null when the boss definition holds another data type, and the
			// collider setup below then throws.
			data = bossDef.additionalBossData as ZaruData;

			// The left arm uses the mirrored crush offset, which matches the offset DoCrushDamage
			// hits with when the animator is flipped.
			leftArmCollider = new CircleCollisionObj(data.crushDamageRadius, Vector2.zero, null, monster.transform, data.crushDamageOffset.FlipX());
			rightArmCollider = new CircleCollisionObj(data.crushDamageRadius, Vector2.zero, null, monster.transform, data.crushDamageOffset);
			faceCollider = new CircleCollisionObj(data.biteDamageRadius, Vector2.zero, null, monster.transform, data.biteDamageOffset);
			// These three circles replace the monster's hit circles and start disabled.
			// DoChompDamage and DoCrushDamage switch one on, and every EnteredState switches them
			// all off again.
			monster.hitCircles.circleColliders = new List<CircleCollisionObj> { leftArmCollider, rightArmCollider, faceCollider };
			monster.hitCircles.SetCircleStatus(false);
			
			PlayAnim(IDLE, null, false);
		}

		public override void OnTakeDamage(DamageData damageData)
		{
			base.OnTakeDamage(damageData);
		}

		public override void OnBlockedPlayerAttack()
		{
			base.OnBlockedPlayerAttack();
		}

		public override void OnPlayerRevive()
		{
		}
		
		public override void OnPlayerDeath()
		{
            // Ending the state and stopping coroutines halts any condemn, tunnel, heart or inferno
            // sequence still running against the dead player.
            EndCurrentState();
			StopCoroutines();
		}
		
		public override void OnHitInvincible()
		{
			base.OnHitInvincible();
		}

		public override void OnDeath(Monster monster)
		{
			// Sends death into the DEATH state. base.OnDeath runs only at the end of
			// DeathSequenceCR, after the fade-out.
			SetStateToSpecific(DEATH_ID);
		}

		public override void OnPathStarted()
		{
			if (died)
			{
				return;
			}
		}

		public override void LoadInTinyAnimatorClips()
		{
			base.LoadInTinyAnimatorClips();
			
			monster.tinyAnimator.AddClipsIfNotNull(CLIP_NAMES,
                bossDef.tinyAnimationClipHolder.clips);
		}

        public override void PlayLoopingPreviewSequence()
        {
            PlayLoopingSequence(PREVIEW_SEQUENCE);
        }

		public override IEnumerator IntroCR()
		{
			string[] introClips = new string[]
            {
                FORWARD_TO_BACK,
                BACK_TO_FORWARD,
                IDLE
            };
            // Player input is enabled only after all three intro clips have played.
            yield return PlaySequence(introClips);
            Game.playerCanUseInput = true;
		}

		public override void EnteredState(BossState state)
		{
			base.EnteredState(state);
            // Every effect field is killed and every hit circle disabled on each state entry, so
            // nothing from an interrupted attack carries into the next state.
            GenEffect.IfNotNullKill(ref chargeEffect);
            GenEffect.IfNotNullKill(ref heartEffect);
            GenEffect.IfNotNullKill(ref chargeInfernoFX);
            GenEffect.IfNotNullKill(ref middleInferno1);
            GenEffect.IfNotNullKill(ref middleInferno2);
			DisableColliders();

			switch (state.name)
			{
				case "IDLE":
					PlayAnim(IdleAnim, null, false);
					break;
				case "CRUSH":
					// Mirrored at random, which also decides which arm DoCrushDamage uses. No end
					// callback is passed here.
					PlayAnim(CRUSH, null, Utils.Random.Bool());
					break;
				case "CHOMP":
					// Bite ends the state when its clip finishes, while the fireball and lane
					// burner clips go straight to the idle state.
					PlayAnim(BITE, EndCurrentState, false);
					break;
				case "FIREBALL":
					PlayRandomFlipAnim(FIREBALL, FIREBALL_RIGHT, GoToIdleState);
					break;											
				case "LANE_BURNER":
					PlayRandomFlipAnim(CHARGE_FLAME_WAVE, CHARGE_FLAME_WAVE_RIGHT, GoToIdleState);
					break;																			
				case "CONDEMN":
					// CondemnCR returns to idle by itself after both shots.
					StartCoroutine(CondemnCR());
					break;
				case "BONE_PILLAR":
					// Returns to the idle clip without leaving the BONE_PILLAR state.
					PlayAnim(BONE_PILLAR, PlayIdleAnim, false);
					break;
				case "BONE_TUNNEL":
					// BoneTunnelCR, started through BoneTunnel, ends this state once the tunnel
					// passes the bottom of the screen.
					PlayAnim(BONE_TUNNEL, null, false);
					break;
				case "DARK_INFERNO":
					// Only the heart clip plays here. ShowHeart starts ShowHeartCR, which ends the
					// state.
					PlayAnim(SHOW_HEART, null, false);
					break;	
				case "DEATH":
					DeathSequence();
					break;					
			}
		}

		public override void EndedState(BossState state)
		{
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			MovingHazard.TickList(movingHazards, dt, monster);

			// Heart hits are checked only while a heart effect exists. The test circle sits
			// heartHitOffset from the heart sprite, with radius heartHitRadius.
			if (heartEffect != default)
			{
				if(Game.HitWithPlayerWeapon(heartEffect.Sprite_T.position.AddOffset(data.heartHitOffset), data.heartHitRadius, lastHeartHitId, out lastHeartHitId))
				{
					// With the default heartHealth of 50, it takes 50 registered hits to break the
					// heart.
					curHeartHealth--;
					heartEffect.tinySpriteMain.Highlight(data.heartDamageHighlight);
					monster.tinySprite.Highlight(data.heartDamageHighlight);	
                }
			}
		}

		private void GoToIdleState()
		{
			SetStateToSpecific(IDLE_ID);
		}

		private void PlayIdleAnim()
		{
			PlayAnim(IdleAnim, null, false);
        }

		private void DeathSequence()
		{
			stateChangingActive = false;
			PlayAnim(IDLE, null, false);
			StartCoroutine(DeathSequenceCR());
		}

		private void OnPlayerBlocked()
		{
			// Skips the shake when the current state is marked unblockable. With no current state,
			// the shake still happens.
			if (currentState != null && currentState.canBeBlocked == false)
				return;

			CameraController.TinyScreenShake();
		}

		private IEnumerator CondemnCR()
		{
			// After the shuffle, the first lane only picks the charge clip's direction, and the
			// shots go to the other two lanes. For example, the order Left, Center, Right plays
			// the right-side charge mirrored, then a centre shot, then a right shot.
			List<LanePosition> choices = new List<LanePosition> {LanePosition.CenterLane, LanePosition.RightLane, LanePosition.LeftLane};
			choices.Shuffle();
			
			LanePosition firstChoice = choices[0];
			if (firstChoice == LanePosition.RightLane || firstChoice == LanePosition.LeftLane)	
			{
                // The left lane reuses the right-side clip, mirrored.
                yield return PlayAnim(CHARGE_CONDEMN_RIGHT, null, firstChoice == LanePosition.LeftLane);
			}
			else
			{
				yield return PlayAnim(CHARGE_CONDEMN, null, false);
			}
			
			yield return new WaitUntil(data.condemnShootWait, Game.NotPaused);
			yield return CondemnShotCR(choices[1]);
			yield return new WaitUntil(data.condemnShootWait, Game.NotPaused);
			yield return CondemnShotCR(choices[2]);
			yield return new WaitUntil(data.condemnEndWait, Game.NotPaused);
			GoToIdleState();
		}
		
		private IEnumerator CondemnShotCR(LanePosition lane)
		{
			// Right plays FIREBALL_RIGHT, left plays it mirrored, and centre plays FIREBALL.
			// During CONDEMN those clips reach Fireball or FireballRight, which turn them into
			// condemn shots.
			if (lane == LanePosition.RightLane || lane == LanePosition.LeftLane)	
			{
				yield return PlayAnim(FIREBALL_RIGHT, null, lane == LanePosition.LeftLane);
			}
			else
			{
				yield return PlayAnim(FIREBALL, null, false);
			}
		}

		private IEnumerator DeathSequenceCR()
		{
			// Hazards, input, other live monsters and the player's super ability are all cleared
			// before the death effects start.
			MovingHazard.KillList(movingHazards);
			Game.playerCanUseInput = false;
			ActorFactory.KillAllActiveMonsters(
				(otherMonster) => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);
			Game.player.CleanupSuperAbility();
			monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim);
			yield return new WaitUntil(0.2f, Game.NotPaused);
			
			Game.StartCR(Game.SpawnGeneffectsInRadiusCR(GenEffectType.PerkExplosion, monster.BodyPos, 3.2f, 4f, 0.2f, 0.2f, MediumScreenShake));
			yield return new WaitUntil(0.4f, Game.NotPaused);

			// Fades the sprite renderer from 1 to 0 over 4 seconds; after that the animator stops
			// and the sprite is cleared.
			yield return Utils.Coroutines.Fade(monster.spriteRenderer, 1f, 0f, 4f);
			monster.tinyAnimator.Stop();
			monster.spriteRenderer.sprite = null;
			Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");
			Game.playerCanUseInput = true;

			// One frame passes after input comes back before base.OnDeath runs.
			yield return null;
			base.OnDeath(monster);
		}

		private IEnumerator BoneTunnelCR()
		{
			// The tunnel head starts at boneTunnelStartPos from the boss and heads straight down
			// until totalDistance passes boneTunnelTurnDist.
			Vector2 curPos = monster.transform.position.AddOffset(data.boneTunnelStartPos);
			Vector2 lastPos = curPos;
			Vector2 curDir = Vector2.down;
			// One lane is picked per tunnel and kept for the whole cast.
			Vector2 randGoToLane = Game.player.RandomPlayerLanePos();
            float totalDistance = 0;

            // The tunnel ends when its head drops below the camera's lower world bound.
            while (curPos.y > CameraController.worldBounds.min.y)
            {							
                if (Game.NotPaused())
                {
                    // Movement and spawning advance only while unpaused, but the loop still yields
                    // every frame.
                    float dis = Game.dt * data.boneTunnelSpawnSpeed;
                    curPos += curDir * dis;

                    float diff = Vector2.Distance(curPos, lastPos);
                    // diff is the distance from the last spawn point, not this frame's step, so
                    // totalDistance grows faster than the path length between spawns.
                    totalDistance += diff;

                    if (totalDistance > data.boneTunnelTurnDist)
                    {
                        Vector2 goDir = randGoToLane - curPos;
                        // Steers toward the chosen lane with Y forced to -1, so the tunnel keeps
                        // descending. For example, a target 3 left and 4 below normalizes to
                        // (-0.6,-0.8), which becomes (-0.6,-1).
                        curDir = goDir.normalized.SetY(-1);
                    }

                    // Once the head is more than boneTunnelSpawnDist from the last spawn, an
                    // obstacle is placed with a RandomXYOffset of boneTunnelSpacing, and that spot
                    // becomes the new reference.
                    if (diff > data.boneTunnelSpawnDist)
                    {
                        Game.CreateObstacle(curPos.RandomXYOffset(data.boneTunnelSpacing),
                            ObstacleType.ZaruBoneTunnel);
                        lastPos = curPos;
                    }
                }
								
				yield return null;
			}

			yield return new WaitUntil(data.boneTunnelFinishedCastWait, Game.NotPaused);			
			EndCurrentState();
		}
		
		private IEnumerator ShowHeartCR()
		{
			// A heart left over from an earlier cast is killed before the field is replaced.
			if(heartEffect != default)
            {
                GenEffect.IfNotNullKill(ref heartEffect);
            }

			heartEffect = Game.CreateGenEffect(transform.position.AddOffset(data.heartSpawnOffset), GenEffectType.ZaruHeart);
			heartEffect.AddRandomClips();

			bool heartAppeared = false;
			heartEffect.PlayClipIndex(HEART_APPEAR, -1, () =>
			{
				heartEffect.PlayClipIndex(HEART_LOOP);
				heartAppeared = true;
			});

			// Health is set before the first yield, so Tick never sees the new heart with stale
			// health.
			curHeartHealth = data.heartHealth;
	
			// Waits for the appear clip's callback, which also switches the heart to its loop
			// clip.
			while (heartAppeared == false)
			{
				yield return null;
			}

			Game.player.GetPlayerLanePositions(out Vector3 leftWorldPos, out Vector3 centerWorldPos, out Vector3 rightWorldPos);
			// The heart's stops sit on the player's centre lane, moved with ModY by heartYOffset,
			// at heartMovePosRight.x to either side. For example, centre x 0 and an offset of 2
			// give stops at -2 and 2.
			Vector2 center = centerWorldPos.ModY(data.heartYOffset);
			Vector2 rightHeartPos = center.AddX(data.heartMovePosRight.x);
			Vector2 leftHeartPos = center.AddX(-data.heartMovePosRight.x);

			// A coin flip picks which side the heart visits first.
			bool rightFirst = Utils.Random.Bool();
			Vector2 startPos = rightFirst ? rightHeartPos : leftHeartPos;
			Vector2 endPos = rightFirst ? leftHeartPos : rightHeartPos;

			yield return Utils.Coroutines.Move(heartEffect.GenEffect_T, heartEffect.GenEffect_T.position, startPos, data.heartMoveToLeftRightTime);
			
			// SetupMover
			heartEffect.SetTweenPosition(true, heartEffect.GenEffect_T.InverseTransformPoint(startPos), heartEffect.GenEffect_T.InverseTransformPoint(endPos), data.heartMoveSpeed);

			// The heart tweens between the two stops in local space until it loses all its health
			// or heartShowingTime of unpaused time runs out.
			float timeLeft = data.heartShowingTime;

			while (curHeartHealth > 0 && timeLeft > 0)
			{
				if (Game.NotPaused())
				{
					timeLeft -= Game.dt;
				}

				yield return null;
			}

			// Tweening is turned off before the heart is moved back to its spawn offset from the
			// boss.
			heartEffect.SetTweenPosition(false, default, default, 1f);
			yield return Utils.Coroutines.Move(heartEffect.GenEffect_T, heartEffect.GenEffect_T.position, transform.position.AddOffset(data.heartSpawnOffset), data.heartMoveToLeftRightTime);

			bool finishedHeartAnim = false;
			// A broken heart plays its cancel clip and the state ends with no inferno. The effect
			// is left alive here for the next EnteredState to kill.
			if(curHeartHealth <= 0)
			{
				heartEffect.PlayClipIndex(HEART_CANCEL, -1, () =>
				{
					finishedHeartAnim = true;
				});

				while (finishedHeartAnim == false)
				{
					yield return null;
				}
			}else
			{
				// A surviving heart activates and is removed, then the inferno runs before the
				// state ends.
				heartEffect.PlayClipIndex(HEART_ACTIVATE, -1, () =>
				{
					finishedHeartAnim = true;
				});

				while (finishedHeartAnim == false)
				{
					yield return null;
				}

				GenEffect.IfNotNullKill(ref heartEffect);				
				yield return DarkInfernoCR();
			}
		
			EndCurrentState();
		}

		private IEnumerator DarkInfernoCR()
		{		
			// This charge effect lives through every phase and moves to the next clip index as
			// each boss clip finishes.
			chargeInfernoFX = Game.CreateGenEffect(transform.position, GenEffectType.ZaruInfernoCharge);
			chargeInfernoFX.AddRandomClips();
            chargeInfernoFX.PlayClipIndex(INFERNO_FX_CHARGE);

			yield return PlayAnim(INFERNO_CHARGE);

			chargeInfernoFX.PlayClipIndex(INFERNO_FX_START);

			middleInferno1 = Game.CreateGenEffect(transform.position, GenEffectType.ZaruInfernoMiddle);
			middleInferno2 = Game.CreateGenEffect(transform.position, GenEffectType.ZaruInfernoMiddle);
			middleInferno1.AddRandomClips();
            middleInferno2.AddRandomClips();
            // Two middle segments are stacked under the boss, each shifted down by whole sprite
            // heights minus pixelShift, so the second sits exactly one sprite height below the
            // first.
            float spriteHeight = middleInferno1.Sprite_SpriteRenderer.bounds.size.y;
			float pixelShift = 13.5f / 16f; // I CAN'T TELL YOU WHY BUT THIS IS CORRECT.
			middleInferno1.transform.AddY(-(spriteHeight - pixelShift));
			middleInferno2.transform.AddY(-(spriteHeight * 2 - pixelShift));

			middleInferno1.PlayClipIndex(INFERNO_MIDDLE_START);
			middleInferno2.PlayClipIndex(INFERNO_MIDDLE_START);

			MediumScreenShake();

			yield return PlayAnim(INFERNO_START);

			chargeInfernoFX.PlayClipIndex(INFERNO_FX_LOOP);
			middleInferno1.PlayClipIndex(INFERNO_MIDDLE_LOOP);
			middleInferno2.PlayClipIndex(INFERNO_MIDDLE_LOOP);

			yield return PlayAnim(INFERNO_LOOP);

			float infernoTimeLeft = data.infernoShootTime;
			// Spreads infernoPercentHPDmg percent of the player's max HP over the cast. With the
			// defaults of 3 s, 10% and 0.3 s and 100 max HP, that is a total of 10 dealt over 10
			// ticks of 1 each.
			float totalHPLoss = data.infernoPercentHPDmg / 100 * Game.player.GetMaxHP ();
			float damageTicks = infernoTimeLeft / data.infernoDmgTickTime;
			float tickDamageAmount = totalHPLoss / damageTicks;
			// Starting at 0 makes the first tick land on the first unpaused frame.
			float curDamageTick = 0;

			// Stops early if the player dies. The screen shakes every frame, paused or not.
			while (infernoTimeLeft > 0 && Game.player.IsAlive())
			{
				MediumScreenShake();

				if (Game.NotPaused())
				{
					infernoTimeLeft -= Game.dt;
					curDamageTick -= Game.dt;
					if (curDamageTick <= 0)
					{
                        DamageData damageData = new DamageData();
                        damageData.damageType = DamageType.Dark;
                        damageData.amount = tickDamageAmount;
                        // Every tick breaks through blocking.
                        damageData.willBreakBlock = true;
                        
                        Game.player.TakeDamage(damageData, null);
                        curDamageTick = data.infernoDmgTickTime;
					}
				}

				yield return null;
			}

			chargeInfernoFX.PlayClipIndex(INFERNO_FX_END);
			middleInferno1.PlayClipIndex(INFERNO_MIDDLE_END);
			middleInferno2.PlayClipIndex(INFERNO_MIDDLE_END);
			yield return PlayAnim(INFERNO_END);

            GenEffect.IfNotNullKill(ref middleInferno1);
            GenEffect.IfNotNullKill(ref middleInferno2);
        }

		public void Fireball()
		{
			// The fireball clips played by CondemnShotCR land here, and this check turns them into
			// condemn shots.
			if (currentState.stateId == CONDEMN_ID)
			{
				Condemn();
				return;
			}

			Vector2 spawnOffset = data.fireballSpawnOffsetC;
            EnemyProjectile projectile = Game.CreateEnemyProjectile(monster.transform.position.AddOffset(spawnOffset), EnemyProjectileType.ZaruFireball, monster, data.fireballDamageData, useTargetOffset: true);
            projectile.SetDirection(Vector2.down);
		}

		public void FireballRight()
		{
			if (currentState.stateId == CONDEMN_ID)
			{
				CondemnRight();
				return;
			}

			// A mirrored animator mirrors the spawn offset, so left-lane shots come from the left
			// side.
			Vector2 spawnOffset = monster.tinyAnimator.flipX ? data.fireballSpawnOffsetR.FlipX() : data.fireballSpawnOffsetR;
			EnemyProjectile projectile = Game.CreateEnemyProjectile(
				monster.transform.position.AddOffset(spawnOffset),
				EnemyProjectileType.ZaruFireball, monster, data.fireballDamageData, useTargetOffset: true);
			projectile.SetDirection(Vector2.down);
		}

        public void ChargeEffect()
        {
			// Variant 1 of the vortex is used while condemning, and variant 0 for all other
			// charges.
			int genEffectId = currentState.stateId == CONDEMN_ID ? 1 : 0;
            chargeEffect = Game.CreateGenEffect(monster.transform.position.AddOffset(data.flameWaveFxOffset), GenEffectType.ZaruChargeUpVortex, genEffectId);
        }

		/// <summary>
		/// Uses the same spawn offset and damage data as Fireball but spawns a flame wave
		/// projectile, and it has no condemn branch.
		/// </summary>
		public void FlameWave()
		{
			Vector2 spawnOffset = data.fireballSpawnOffsetC;
            EnemyProjectile projectile = Game.CreateEnemyProjectile(monster.transform.position.AddOffset(spawnOffset), EnemyProjectileType.ZaruFlameWave, monster, data.fireballDamageData, useTargetOffset: true);
			projectile.SetDirection(Vector2.down);
		}

		public void FlameWaveRight()
		{
			Vector2 spawnOffset = monster.tinyAnimator.flipX ? data.fireballSpawnOffsetR.FlipX() : data.fireballSpawnOffsetR;
			EnemyProjectile projectile = Game.CreateEnemyProjectile(
				monster.transform.position.AddOffset(spawnOffset),
				EnemyProjectileType.ZaruFlameWave, monster, data.fireballDamageData, useTargetOffset: true);
			projectile.SetDirection(Vector2.down);
		}
		
        public void Condemn()
        {
            Vector2 spawnOffset = data.fireballSpawnOffsetC;
			EnemyProjectile projectile =  Game.CreateEnemyProjectile(monster.transform.position.AddOffset(spawnOffset), EnemyProjectileType.ZaruCondemn, monster, data.fireballDamageData, useTargetOffset: true);
			// The death distance is the vertical gap between the shot and the player, so the shot
			// dies at the player's row.
			float distance = Mathf.Abs(projectile.ProjSprite_T.position.y - Game.player.transform.position.y);

			projectile.SetDeathDistance(distance);
			projectile.SetDirection(Vector2.down);
        }

        public void CondemnRight()
        {
            Vector2 spawnOffset = monster.tinyAnimator.flipX ? data.fireballSpawnOffsetR.FlipX() : data.fireballSpawnOffsetR;
            			EnemyProjectile projectile = Game.CreateEnemyProjectile(
				monster.transform.position.AddOffset(spawnOffset),
				EnemyProjectileType.ZaruCondemn, monster, data.fireballDamageData, useTargetOffset: true);
			float distance = Mathf.Abs(projectile.ProjSprite_T.position.y - Game.player.transform.position.y);

			projectile.SetDeathDistance(distance);
			projectile.SetDirection(Vector2.down);
        }

		public void BoneTunnel()
		{
			StartCoroutine(BoneTunnelCR());
		}

		public void BonePillar()
        {
            MediumScreenShake();
            // Spawns one spike at a random player lane, placed with ModY using
            // bonePillarSpawnYOffset.
            Vector3 playerPos = Game.player.RandomPlayerLanePos();
            Obstacle obstacle = Game.CreateObstacle(playerPos.ModY(data.bonePillarSpawnYOffset), ObstacleType.ZaruSpike);
            
        }

		public void DoChompDamage()
		{
			// The bite damages a circle at the same offset and radius the face circle was built
			// with.
			faceCollider.enabled = true;
			Game.DamagePlayersInRadius(monster.transform.position.AddOffset(data.biteDamageOffset), data.biteDamageRadius, monster, GetDamageData());
		}

		public void DoCrushDamage()
		{
			// A flipped animation uses the left arm and its mirrored offset, and an unflipped one
			// uses the right, matching the circles built in OnInit.
			leftArmCollider.enabled = monster.tinyAnimator.flipX;
			rightArmCollider.enabled = !monster.tinyAnimator.flipX;

			Vector2 offset = monster.tinyAnimator.flipX ? data.crushDamageOffset.FlipX() : data.crushDamageOffset;
			Game.DamagePlayersInRadius(monster.transform.position.AddOffset(offset), data.crushDamageRadius, monster, GetDamageData());
		}

		public void DisableColliders()
		{
			monster.hitCircles.SetCircleStatus(false);
		}

		public void DoDamage()
		{
			// A generic hit that takes its point and radius from the monster definition instead of
			// ZaruData.
			Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData());
		}		

		public void ShowHeart()
		{
			// ShowHeartCR handles the rest of the dark inferno state, including ending it.
			StartCoroutine(ShowHeartCR());
		}
	}
}
