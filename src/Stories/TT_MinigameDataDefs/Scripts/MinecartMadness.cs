/*
 * Runs a three-lane minecart minigame. Init hooks the player's collision and pickup events, builds
 * the nested Minecart from a prop placed in the section, and sets the cart rolling. After ShowUI
 * sets info.initialized, Tick drives the cart each frame, and the outer handlers turn hits and
 * pickups into speed loss, damage, score and combo changes. All state is static, so the nested
 * Minecart reads curPlayer, info and the defs directly. Cleanup must run before Init runs again,
 * because Init subscribes the handlers each time and the Dead state ends the game with the current
 * score.
 */
using CALNEVEL;
using CALNEVEL.Utils;
using UnityEngine;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
	public class MinecartMadness : IMiniGame
	{
		/// <summary>
		/// Restart is the only place that sets this, to true, and this class never clears it.
		/// </summary>
		public static bool playerWantedRestartDontShowPlayGamePrompt;
		/// <summary>
		/// These statics are shared with the nested Minecart, whose methods read them without a
		/// reference, so only one cart can be active at a time.
		/// </summary>
		public static Player curPlayer;
		public static MinigameDef miniGameDef;
		public static MapSection currentSection;
		/// <summary>
		/// Restart and FullRestart warp the player back to this node.
		/// </summary>
		public static MapNodeDef entranceNode;
		/// <summary>
		/// A lap is counted each time the cart enters a section whose current node has this node's
		/// id.
		/// </summary>
		public static MapNodeDef trackStartingNode;
		public static MapNodeDef currentNode;
		/// <summary>
		/// Lane swaps are allowed only while the player's y is above this value, which is the top
		/// of the entrance section's tilemap bounds.
		/// </summary>
		public static float laneSwapEnabledY;

		// Defs
		public static MinecartMadnessDefs defData;
		/// <summary>
		/// Chosen per minigame through the def's typeDefId. It supplies hearts, points, combo
		/// limits and the cart def.
		/// </summary>
		public static MinecartMadnessDef mmDef;
		public static MinecartDef mineCartDef;

		public static Minecart minecart;
		public static NPC ludwig;
		/// <summary>
		/// Replaced with a fresh instance on every Init, so a restart resets health, score and
		/// combo.
		/// </summary>
		public static Info info;

		public bool RequiresSceneCleanup() => true;

		/// <summary>
		/// Every static must be assigned before the Minecart constructor runs, because the
		/// constructor reads curPlayer, mineCartDef and currentSection. The coroutine finishes by
		/// switching the cart from Idle to Rolling. Tick still skips the cart until ShowUI sets
		/// info.initialized.
		/// </summary>
		public System.Collections.IEnumerator Init(MinigameDef def, MapSection minigameSection, Player player, bool instantStart)
		{
			miniGameDef = def;
			var miniGameInst = PlayerManager.minigameData.GetInst(miniGameDef.id);
			currentSection = minigameSection; //this is a world spawned section, needed to get current tile data for props
			entranceNode = minigameSection.currentNode;
			// GetNextNode follows the straight path, so the entrance must have exactly one
			// outgoing link for trackStartingNode to be the start of the track.
			DebugLogger.DebugAssert(entranceNode.nextLinks.Count == 1);

			trackStartingNode = Map.CurrentMap.GetNextNode(entranceNode, MapPathType.Straight, out var link);

			// Just grab the bounds of the entrance node, it's just a straightaway backdrop.
			laneSwapEnabledY = minigameSection.TilemapWorldBounds.max.y;

			curPlayer = player;

			info = new Info();

			defData = Game.def.minecartMadnessDefs;
			mmDef = MinecartMadnessDefs.GetDef(def.typeDefId);
			mineCartDef = mmDef.minecartDef;

			// Health is counted in quarter hearts. For example, 3 hearts gives 12 points of
			// health, and the cart starts full.
			info.currentCartMaxHealth = mmDef.maxHearts * 4;
			info.currentCartHealth = info.currentCartMaxHealth;

			// When there is no saved instance for this minigame, the best score shown is 0.
			info.bestScore = miniGameInst != null ? miniGameInst.highestScore : 0;

			CameraController.speedMod = 100;

			ludwig = new NPC(GenEffectType.NPC_Ludwig, Character.Ludvig);
			ludwig.PlayAnimation("Cheer", true);
			// Each subscription here is removed in Cleanup. Restart calls Cleanup before it
			// re-runs Init; without that, each hit would be handled twice.
			curPlayer.OnFallInHole += PlayerFellInHole;
			curPlayer.OnCollisionObstacle += HitObstacle;
			curPlayer.OnPickupCollected += CollectedPickup;
			curPlayer.OnCollisionBreakable += HitBreakable;
			GameInput.SetSwipeThresholds(true);

			minecart = new Minecart();

			Audio.PlaySound(SoundFXType.MinigameStart);

			// With instantStart, used by Restart, the player is placed in the cart at once.
			// Otherwise the hop coroutine is awaited.
			if (instantStart)
			{
				curPlayer.ShowShadow(false);
				curPlayer.transform.position = minecart.PlayerStandPos;
				CameraController.SnapToPlayer();
			}
			else
			{
				yield return minecart.HopPlayerIntoCart();
			}

			curPlayer.PlayAnimation("cheer");
			yield return new WaitUntil(1f, Game.NotPaused);
			CameraController.CameraShake(0.03f, 0.07f);

			
			// Tick returns early while the cart is Idle, so this transition is what starts the
			// movement.
			minecart.SetState(Minecart.CartState.Rolling);

			yield return null;
		}

		/// <summary>
		/// The 1f factor forces float division. For example, 9 of 12 quarters gives 0.75, where
		/// integer division would give 0.
		/// </summary>
		private void UpdateHealthRatio() => info.currentHealthRatio = info.currentCartHealth * 1f / info.currentCartMaxHealth;


		/// <summary>
		/// Setting initialized is what lets Tick run. Restart passes this method as the completion
		/// step of the Init coroutine.
		/// </summary>
		public void ShowUI()
		{
			ScreenHUD.instance.ShowMinecartMadnessUI(mmDef.maxHearts);
			ludwig.PlayAnimation("Whistle", true);
			info.initialized = true;
		}

		public void Tick(float dt)
		{
			// Tick does nothing until Init has created info and ShowUI has run.
			if (info != null && info.initialized)
			{
				info.canSwapLane = curPlayer.transform.position.y > laneSwapEnabledY;

				minecart.Tick(dt);

				UpdateHealthRatio();

				ScreenHUD.instance.UpdateMinecartMadness(MinecartMadness.info);
			}
		}

		/// <summary>
		/// Unlike Restart, this does not run Init again. It clears the current minigame and returns
		/// the player to the entrance with input disabled.
		/// </summary>
		[Show]
		public void FullRestart()
		{
			Cleanup();
			curPlayer.Reset();
			Game.currentMinigame = null;
			Game.WarpToNode(MinecartMadness.entranceNode, true, true, false);
			Game.playerCanUseInput = false;
		}

		/// <summary>
		/// This tears the game down, warps back to the entrance, respawns the section's objects and
		/// re-runs Init with instantStart set, so the hop is skipped, and then calls ShowUI.
		/// </summary>
		[Show]
		public void Restart()
		{
			playerWantedRestartDontShowPlayGamePrompt = true;
			Cleanup();
			curPlayer.Reset();

			Game.WarpToNode(MinecartMadness.entranceNode, true, true, true);
			curPlayer.state = PlayerState.RidingMinecart;
			curPlayer.onSection.SpawnAll();

			Game.playerCanUseInput = false;
			curPlayer.StopWalking();

			Game.StartCR(Init(miniGameDef, curPlayer.onSection, curPlayer, true), ShowUI);
		}


		/// <summary>
		/// This mirrors the subscriptions made in Init. Minecart.Cleanup also removes the lane
		/// hooks and kills the cart visuals.
		/// </summary>
		public void Cleanup()
		{
			minecart.Cleanup();
			curPlayer.OnFallInHole -= PlayerFellInHole;
			curPlayer.OnCollisionObstacle -= HitObstacle;
			curPlayer.OnPickupCollected -= CollectedPickup;
			curPlayer.OnCollisionBreakable -= HitBreakable;
		}

		/// <summary>
		/// SetState ignores this when the cart is already Dying or Dead.
		/// </summary>
		public void PlayerFellInHole(Bounds holeBounds)
		{
			minecart.SetState(Minecart.CartState.Falling);
		}

		/// <summary>
		/// The speed loss is computed from the current speed and then subtracted. For example, with
		/// speed 10, slowDownAmount 0.5 and a small reduction of 0.2, the loss is 5 - 1 = 4, so the
		/// cart drops to 6. A larger reduction factor therefore means a smaller loss. Small, medium
		/// and large obstacles deal a quarter heart, half a heart and one heart.
		/// </summary>
		public void HitObstacle(Obstacle obstacle)
		{
			var curSpeed = minecart.curSpeed * obstacle.curDef.slowDownAmount;

			switch (obstacle.curDef.size)
			{
				case ObstacleSize.Small:
					curSpeed -= curSpeed * mineCartDef.smlObstacleSlowReduction;
					TakeSmallDamage();
					break;
				case ObstacleSize.Medium:
					curSpeed -= curSpeed * mineCartDef.medObstacleSlowReduction;

					TakeMedDamage();
					break;
				case ObstacleSize.Large:
					curSpeed -= curSpeed * mineCartDef.lrgObstacleSlowReduction;

					TakeLargeDamage();
					break;
			}

			// Speed is floored at 0, so a hit never makes the speed negative.
			minecart.curSpeed = Mathf.Max(minecart.curSpeed - curSpeed, 0);
			Game.CreateLargeDustParticles(3, obstacle.transform.position, obstacle.transform.position + Vector3.down, 1f, 30f, 0.8f, true);
			// Large obstacles keep their health, while smaller ones have their health set to 0.
			if (obstacle.curDef.size != ObstacleSize.Large)
			{
				obstacle.curHeath = 0;
			}
		}

		/// <summary>
		/// Every breakable the cart touches is destroyed at once, and only wood pillars scatter
		/// debris.
		/// </summary>
		public void HitBreakable(Breakable breakable)
		{
			if (breakable.curDef.type == BreakableType.WoodPillars)
			{
				Game.CreateDropletsVariantRange(breakable.transform.position + Vector3.up, LootItemTypes.mineCart_debris, -1, 4, 7, 0.5f);
			}
			breakable.InstaKill();
		}

		/// <summary>
		/// Coins add points every time they are collected. They advance the combo only when no
		/// level-up is pending and the cart is neither dying nor falling.
		/// </summary>
		public void CollectedPickup(Pickup pickup)
		{
			switch (pickup.curDef.type)
			{
				case PickupType.MinigameCoin:
					info.currentScore += mmDef.pointsPerEmerald;
					Game.CreateBuffLabel(curPlayer.HeadPos, "+" + mmDef.pointsPerEmerald.ToString(), UIInGameLabelType.Block);
					info.popCurrentScore = true;

					// Example: with comboMaxLevel 4, levels run from 0 to 3, and ticks are counted
					// only while the level is below 3.
					bool notAtMaxLevel = info.comboLevel < mmDef.comboMaxLevel - 1;
					if (!info.levelingUpBonus && (minecart.state != Minecart.CartState.Dying && minecart.state != Minecart.CartState.Falling))
					{
						if (notAtMaxLevel)
							info.comboTick++;

						// Reaching comboCoinsReq schedules the level-up 0.5 s later. Until then
						// levelingUpBonus holds, and new coins go to unAddedComboTick, which
						// becomes the next level's starting tick.
						if (info.comboTick == mmDef.comboCoinsReq && notAtMaxLevel)
						{
							Audio.PlaySound(SoundFXType.MinigameArcheryStreakBonus);

							info.levelingUpBonus = true;
							// This is the step into the top level. After it, comboTick is pinned
							// at comboCoinsReq and no longer counts.
							if (info.comboLevel == mmDef.comboMaxLevel - 2)
								info.maxComboLevel = true;
							else
								info.maxComboLevel = false;

							Game.DelayedFunction(() =>
							{
								info.comboLevel = Mathf.Min(mmDef.comboMaxLevel, info.comboLevel + 1);
								info.comboTick = info.maxComboLevel ? mmDef.comboCoinsReq : info.unAddedComboTick;
								info.levelingUpBonus = false;
								info.unAddedComboTick = 0;
							}, 0.5f);

							curPlayer.PlayCheerAnimation();
						}
					}
					else if (!info.maxComboLevel)
						info.unAddedComboTick++;

					Audio.PlaySound(SoundFXType.MinigameCartCoinCollect);
					break;
				case PickupType.MinigameHeart:
					// A heart collected at full health is converted into bonus points.
					if (info.currentCartHealth >= info.currentCartMaxHealth)
					{
						info.currentScore += mmDef.pointsPerHeartIfFullHP;
						Game.CreateBuffLabel(curPlayer.HeadPos, "+" + mmDef.pointsPerHeartIfFullHP.ToString(), UIInGameLabelType.Block);
						info.popCurrentScore = true;
					}

					if (UnityEngine.Random.value <= 0.1f)
						curPlayer.PlayCheerAnimation();

					// The repair is added in quarter hearts and clamped to the range 0 to max.
					info.currentCartHealth += mmDef.heartQuartersPerWrench;
					info.currentCartHealth = Mathf.Clamp(info.currentCartHealth, 0, info.currentCartMaxHealth); // Clamp it
					Audio.PlaySound(SoundFXType.MinigameCartRepairCollect);
					break;
			}
		}

		/// <summary>
		/// These are empty interface hooks: nothing happens when the curtains open, and the ceiling
		/// is never faded.
		/// </summary>
		public void CurtainsHaveOpened() { }

		public bool FadeCielingOut() => false;

		[Show]
		public void Fall() => minecart.SetState(Minecart.CartState.Falling);

		[Show]
		public void Die() => minecart.SetState(Minecart.CartState.Dying);

		[Show]
		public void PlayAnimIdle() => minecart.PlayAnimation(MinecartAnimType.idle);

		[Show]
		public void PlayAnimJump() => minecart.PlayAnimation(MinecartAnimType.jump);

		[Show]
		public void PlayAnimHitSmall() => minecart.PlayAnimation(MinecartAnimType.hit_small);

		[Show]
		public void PlayAnimHitMedium() => minecart.PlayAnimation(MinecartAnimType.hit_medium);

		[Show]
		public void PlayAnimStraight() => minecart.PlayAnimation(MinecartAnimType.ride_straight);

		[Show]
		public void PlayAnimLeft() => minecart.PlayAnimation(MinecartAnimType.ride_left);

		[Show]
		public void PlayAnimRight() => minecart.PlayAnimation(MinecartAnimType.ride_right);

		[Show]
		public void TakeSmallDamage() => minecart.TakeDamage(new Minecart.IncomingDamage { amount = Minecart.DamageAmount.QuarterHeart });

		[Show]
		public void TakeMedDamage() => minecart.TakeDamage(new Minecart.IncomingDamage { amount = Minecart.DamageAmount.HalfHeart });

		/// <summary>
		/// Besides one heart of damage, a large hit shoves the cart: from the center lane it moves
		/// to a random side, and from a side lane it moves inward. The shove goes through
		/// TryLaneSwap, so it can be refused. It is skipped when the damage has just started Dying.
		/// </summary>
		[Show]
		public void TakeLargeDamage()
		{
			minecart.TakeDamage(new Minecart.IncomingDamage { amount = Minecart.DamageAmount.OneHeart });
			if (minecart.state == Minecart.CartState.Rolling)
			{
				if (minecart.currentLane == LanePosition.CenterLane)
				{
					if (Utils.Random.Bool())
						minecart.LaneSwapLeft();
					else
						minecart.LaneSwapRight();
				}
				else if (minecart.currentLane == LanePosition.LeftLane)
					minecart.LaneSwapRight();
				else if (minecart.currentLane == LanePosition.RightLane)
					minecart.LaneSwapLeft();
			}
			else if (minecart.state == Minecart.CartState.SwitchingLanes)
				minecart.targetLane = minecart.currentLane;
		}

		/// <summary>
		/// Returns true only when the cart still had health, after zeroing it and starting the
		/// death sequence. When health is already 0, it returns false and changes nothing.
		/// </summary>
		public bool Quit()
		{
			bool force = false;
			if (info.currentCartHealth > 0)
			{
				info.currentCartHealth = 0; //quit immediately kills the minecart
				minecart.SetState(Minecart.CartState.Dying);
				force = true;
			}
			return force;
		}

		/// <summary>
		/// Shared game state. Tick hands it to the HUD each frame.
		/// </summary>
		public class Info
		{
			public bool initialized;

			public int currentCartHealth;
			public int currentCartMaxHealth;
			public float currentHealthRatio;

			public float distanceTraveled;
			public float currentScore;
			public bool popCurrentScore;
			public bool levelingUpBonus;
			public bool maxComboLevel;
			
			public float bestScore;
			public float jumpHoldPercent;
			public bool canSwapLane;
			public int comboTick;
			public int unAddedComboTick;
			public int comboLevel;
			/// <summary>
			/// The lap counter starts at -1. The first time the track start node is reached it
			/// becomes 0 and the HUD shows lap 1. GetMaxSpeed also uses this value, so before that
			/// point the speed cap is one increase below maxSpeed.
			/// </summary>
			public int totalTrackLoops = -1; // start at 0 and the +1 below is for UI
		}

		/// <summary>
		/// Owns the cart visuals and its state machine, and moves the cart and player along the
		/// track each frame.
		/// </summary>
		public class Minecart
		{
			public enum CartState
			{
				Idle,
				Rolling,
				SwitchingLanes,
				Airborne,
				Falling,
				TookDamage,
				Dying,
				Dead
			}

			public CartState state;
			public bool airborne;
			public LanePosition currentLane;
			public LanePosition targetLane;
			public float currentProgressOnSection;
			public float currentDistanceOnSection;
			public float currentLaneTransitionTime;
			public float laneTransitionProgress;
			public float currentJumpHoldTime;
			public float currentClickHoldTime;
			public float currentJumpAirTime;
			public float currentJumpAirTimeMax;
			public float currentJumpHeightMax;
			public float currentDeadLaunchAirTime;
			public float curDustSpawnTime;
			public float curSmokePuffDist;
			/// <summary>
			/// Intervals in seconds between dust bursts during the death slide.
			/// </summary>
			public const float DUST_SPAWN_TIME = .4f;
			public const float DUST_SPAWN_TIME_SMALL = .25f;
			public bool jumpWhenNotSwitchingLanes;
			public bool jumpLandingDust;
			public bool leftFoot;
			/// <summary>
			/// Set on every hit and counted down in Tick. A queued jump is dropped while it is
			/// above 0.
			/// </summary>
			public float curTookDamageCooldown;

			public GenEffect visualFG;
			public GenEffect visualBG;
			public GenEffect bonusTail;
			public Bounds colliderBounds;
			public Transform transform;

			public float curAccel;
			public float curDecel;
			public float curSpeed;

			public Vector2 clickDownPos;

			/// <summary>
			/// When no MinecartProp is present, nothing is built. Otherwise the first prop is
			/// replaced by foreground and background effects at its position. The background is
			/// parented to the foreground, so moving the foreground transform moves both.
			/// </summary>
			public Minecart()
			{
				var props = Game.GetCurrentPropsOfType(GenEffectType.MinecartProp);
				if (props.Count > 0)
				{
					GenEffect.IfNotNullKill(ref bonusTail);
					var dejaVu = props[0];
					var cartPos = (Vector2)dejaVu.GenEffect_T.position;
					dejaVu.Kill();

					visualBG = Game.CreateGenEffect(cartPos, GenEffectType.MinecartBG);
					visualFG = Game.CreateGenEffect(cartPos, GenEffectType.MinecartFG);
					transform = visualFG.GenEffect_T;
					visualBG.transform.SetParent(transform);

					mineCartDef.GetKeysAndClips(out var clipKeys, out var clips);
					TinyAnimator.AddBgFgClips(clipKeys, clips, visualBG.Sprite_TinyAnimator, visualFG.Sprite_TinyAnimator);

					SetState(CartState.Idle);

					curPlayer.state = PlayerState.RidingMinecart;
					Game.playerCanUseInput = false;

					curPlayer.CustomLaneSwapRight += LaneSwapRight;
					curPlayer.CustomLaneSwapLeft += LaneSwapLeft;
					curPlayer.CustomIsSwitchingLanes += IsSwitchingLanes;

					currentLane = LanePosition.CenterLane;
					targetLane = LanePosition.CenterLane;
					// The starting progress comes from the cart's world position. For example,
					// progress 0.25 on a section 40 long puts the player's distance at 10.
					currentSection.PosOnPathFromWorldPos(transform.position, currentLane, out currentProgressOnSection);
					curPlayer.distanceOnSection = curPlayer.onSection.totalDistance * currentProgressOnSection;
				}
			}

			/// <summary>
			/// The player stands at the cart position plus the def's offset.
			/// </summary>
			public Vector2 PlayerStandPos => transform.position.AddOffset(mineCartDef.playerPos.ToVector2());

			private bool IsSwitchingLanes()
			{
				var isSwitching = state == CartState.SwitchingLanes;
				return isSwitching;
			}

			/// <summary>
			/// Returns the 0.2 s move so Init can yield until the player is in the cart.
			/// </summary>
			public Coroutine HopPlayerIntoCart()
			{
				curPlayer.PlayAnimation("move_lanes");
				curPlayer.ShowShadow(false);
				return Game.StartCR(Utils.Coroutines.Move(curPlayer.transform, curPlayer.transform.position, PlayerStandPos, 0.2f));
			}

			/// <summary>
			/// Lanes are stepped by adding or subtracting one, with values ordered from left to
			/// right. This returns false when the cart is already in the edge lane or the swap is
			/// refused.
			/// </summary>
			public bool LaneSwapRight()
			{
				bool success = false;
				if (currentLane != LanePosition.RightLane)
				{
					var newLane = (LanePosition)currentLane + 1;
					success = TryLaneSwap(newLane);
				}
				return success;
			}

			public bool LaneSwapLeft()
			{
				bool success = false;
				if (currentLane != LanePosition.LeftLane)
				{
					var newLane = (LanePosition)currentLane - 1;
					success = TryLaneSwap(newLane);
				}
				return success;
			}

			public void RideStraight()
			{
				MinecartMadness.minecart.PlayAnimation(MinecartAnimType.ride_straight);
			}

			public void RollAfterTakingDamage()
			{
				if (state == CartState.TookDamage)
					SetState(CartState.Rolling);
			}

			/// <summary>
			/// A swap needs Rolling, a different lane and canSwapLane. The destination is found at
			/// full transition progress, which also overwrites currentProgressOnSection. The swap
			/// is refused if a large rock's attack bounds overlap the player's collider moved there
			/// and raised by the player's height.
			/// </summary>
			private bool TryLaneSwap(LanePosition newLane)
			{
				bool success = false;
				if (currentLane != newLane && state == CartState.Rolling && info.canSwapLane)
				{
					curPlayer.PlayerPositionOnPath(currentLane, newLane, out currentProgressOnSection, out var newWorldPos, 1f);
					var blockingRocks = Game.GetCurrentObjectsThatPass(obstacle =>
						obstacle.curDef.type == ObstacleType.RockLarge &&
						obstacle.attackBounds.Intersects(curPlayer.Player_CircleCollider2D.bounds.SetCenter(newWorldPos.ModY(curPlayer.Height)))
					);

					if (blockingRocks.Count == 0 && state != CartState.Dying && state != CartState.Dead)
					{
						targetLane = newLane;
						SetState(CartState.SwitchingLanes);
						Audio.PlaySound(SoundFXType.MinigameCartSwipe);
						success = true;
					}
				}
				return success;
			}

			/// <summary>
			/// Hold time sets the arc. For example, with jumpHoldTimeTotal 1 and 0.5 s held, the
			/// height and air time both land halfway between their min and max.
			/// </summary>
			public void InitJump()
			{
				airborne = true;
				jumpLandingDust = false;
				var jumpHoldPercent = Mathf.Clamp01(currentJumpHoldTime / defData.jumpHoldTimeTotal);
				currentJumpHeightMax = Mathf.Lerp(defData.jumpAirHeightMin, defData.jumpAirHeightMax, jumpHoldPercent);
				currentJumpAirTimeMax = Mathf.Lerp(defData.jumpAirTimeMin, defData.jumpAirTimeMax, jumpHoldPercent);
				currentJumpAirTime = 0f;
				currentJumpHoldTime = 0f;
				curPlayer.PlayAnimation("cheer");
				PlayAnimation(MinecartAnimType.jump);
				Audio.PlaySound(SoundFXType.MinigameCartJump);
			}

			/// <summary>
			/// Setting the same state again is ignored. Only the Rolling and Falling branches can
			/// refuse a change: Rolling cannot follow Falling, Dying or Dead, and Falling cannot
			/// follow Dying or Dead. Dying and Dead are always accepted, after their side effects
			/// run.
			/// </summary>
			public void SetState(CartState newState)
			{
				if (newState == state)
					return;

				bool canChangeState = true;
				switch (newState)
				{
					case CartState.Idle:
						PlayAnimation(MinecartAnimType.idle);
						break;
					case CartState.SwitchingLanes:
						// Lane order picks the direction. The ride animation plays at double speed
						// and calls RideStraight when it finishes.
						if (currentLane < targetLane)
						{
							curPlayer.PlayAnimation("move_lanes");
							PlayAnimation(MinecartAnimType.ride_right, RideStraight, speedMult: 2);
						}
						else
						{
							curPlayer.PlayAnimation("move_lanes_2");
							PlayAnimation(MinecartAnimType.ride_left, RideStraight, speedMult: 2);
						}
						break;
					case CartState.Rolling:
						canChangeState = state != CartState.Dying && state != CartState.Dead && state != CartState.Falling;
						if (canChangeState)
						{
							// The looping sound is given a predicate that is true only while the
							// cart is Rolling.
							Audio.PlaySound(SoundFXType.MinigameIdleCartMoving, 0f, 0f, 0f,
								runningTime => state == CartState.Rolling
							);
							PlayAnimation(MinecartAnimType.ride_straight);
						}
						break;
					case CartState.Falling:
						canChangeState = state != CartState.Dying && state != CartState.Dead;
						if (canChangeState)
						{
							curPlayer.PlayAnimation("deathLaunch");
							Audio.PlaySound(SoundFXType.MinigameCartFall);
							curPlayer.ShowShadow(false);
						}
						break;
					case CartState.Dying:
						Vector2 bombOff = PlayerStandPos + Vector2.up;
						Game.CreateGenEffect(bombOff, GenEffectType.LargeExplosion);
						Game.CreateDropletsAllVariants(PlayerStandPos + Vector2.up, LootItemTypes.mineCart_debris, -1, 0.5f, curPlayer.transform);
						curPlayer.ShowShadow(true);
						curPlayer.PlayAnimation("deathLaunch");
						visualBG.Kill();
						visualFG.Kill();
						break;
					case CartState.Dead:
						ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
						// The float score is truncated to an int when the minigame ends.
						Game.EndMinigame(miniGameDef.id, (int)info.currentScore);
						break;
				}

				if (canChangeState)
					state = newState;
			}

			/// <summary>
			/// Hits are ignored while the cart is in TookDamage, Dying or Dead. A hit lands an
			/// airborne cart and starts the jump cooldown. Damage is in quarters: 1, 2 or 4. For
			/// example, a large hit at 12 takes health to 8, and a half-heart hit at 1 floors at 0,
			/// starts Dying and skips the hop and hit effect.
			/// </summary>
			public void TakeDamage(Minecart.IncomingDamage inDamage)
			{
				if (state == CartState.TookDamage || state == CartState.Dying || state == CartState.Dead)
					return;

				if (airborne)
					SetPlayerToGround();

				float hopAmount = 0.1f;
				float hopTime = 0.2f;
				int damage = 0;
				curTookDamageCooldown = defData.tookDamageJumpCooldown;
				var minecartAnimType = MinecartAnimType.hit_small;
				GenEffectType hitEffect = GenEffectType.MinecartSmHit;

				switch (inDamage.amount)
				{
					case DamageAmount.OneHeart:
						minecartAnimType = MinecartAnimType.hit_medium;
						hitEffect = GenEffectType.MinecartLand;
						hopAmount = defData.damageData.hopAmountLrg;
						hopTime = defData.damageData.hopTimeLrg;
						damage = 4; // QuartersOfaHeart: 1  Whole Heart: 4 QuartersOfAHeart
						break;
					case DamageAmount.HalfHeart:
						minecartAnimType = MinecartAnimType.hit_medium;
						hitEffect = GenEffectType.MinecartLand;
						hopAmount = defData.damageData.hopAmountMed;
						hopTime = defData.damageData.hopTimeMed;
						damage = 2; // QuartersOfaHeart: 1  Whole Heart: 4 QuartersOfAHeart
						break;
					case DamageAmount.QuarterHeart:
						minecartAnimType = MinecartAnimType.hit_small;
						hopAmount = defData.damageData.hopAmountSml;
						hopTime = defData.damageData.hopTimeSml;
						damage = 1; // QuartersOfaHeart: 1  Whole Heart: 4 QuartersOfAHeart
						break;
				}

				info.currentCartHealth = Mathf.Max(info.currentCartHealth - damage, 0);

				Audio.PlaySound(SoundFXType.MinigameCartImpact);
				Audio.PlaySound(SoundFXType.BattlePlayerHitGrunt);
				curPlayer.FlashForTakingDamage();

				if (info.currentCartHealth <= 0)
					SetState(CartState.Dying);
				else
				{
					Game.CreateGenEffect(transform.position, hitEffect, -1, transform);
					curPlayer.Hop(hopAmount, hopTime);
					PlayAnimation(minecartAnimType);
				}
			}

			/// <summary>
			/// Example: with maxSpeed 8 and onLoopSpeedIncrease 1, the cap is 7 at -1 laps, 8 at 0
			/// and 9 at 1.
			/// </summary>
			private float GetMaxSpeed() => mineCartDef.maxSpeed + info.totalTrackLoops * mmDef.onLoopSpeedIncrease;

			/// <summary>
			/// Per-frame order: collider, combo tail, movement for the current state, section
			/// advance, input, jump arc, then animation speed. Collider bounds are refreshed even
			/// when the cart is Idle or Dead.
			/// </summary>
			public void Tick(float dt)
			{
				SetColliderBounds();

				if (state == CartState.Idle || state == CartState.Dead)
					return;

				var cartStandPos = PlayerStandPos;

				// Combo Tail (Synthesized so no prop needs to be placed)
				if (info.comboLevel > 0)
				{
					if (bonusTail == null)
					{
						bonusTail = Game.CreateGenEffect(visualFG.Sprite_T.position.AddOffset(defData.comboTailOffset), GenEffectType.MinecartComboTail);
					}

					if (bonusTail != null)
					{
						bonusTail.GenEffect_T.position = visualFG.Sprite_T.position.AddOffset(defData.comboTailOffset);
					}
				}
				else if (bonusTail != null)
				{
					GenEffect.IfNotNullKill(ref bonusTail);
				}

				curTookDamageCooldown -= dt;

				if (state != CartState.Dying && state != CartState.Falling)
				{
					var maxSpeed = GetMaxSpeed();
					// Normal speed up situation
					if (curSpeed < maxSpeed)
					{
						// Acceleration itself grows every frame, so speed ramps faster over time.
						// For example, with acceleration 2 and dt 0.5, speed gains 1 and then 2.
						// Reaching the cap resets it, so after a slowdown the ramp starts again
						// from zero.
						curAccel += mineCartDef.acceleration * dt;
						curSpeed = Mathf.Min(curSpeed + curAccel, maxSpeed);
					}
					else
					{
						curAccel = 0f;
					}

					MoveCart(dt);
					// Reset every frame, so outside a lane switch the path position is taken at
					// progress 0.
					laneTransitionProgress = 0f;
					if (state == CartState.SwitchingLanes && targetLane != currentLane)
					{
						currentLaneTransitionTime += dt * defData.laneTransitionSpeed;

						// A switch ends once the scaled time passes 0.15. At that point the
						// current lane takes the target, so the progress of 0 computed next still
						// places the cart in the new lane.
						if (currentLaneTransitionTime > 0.15f)
						{
							currentLaneTransitionTime = 0f;
							currentLane = targetLane;
							SetState(CartState.Rolling);
							if (!airborne)
								Game.CreateGenEffect(transform.position, GenEffectType.MinecartSmHit, -1, transform);
						}

						laneTransitionProgress = currentLaneTransitionTime / 0.15f;
					}

					curPlayer.PlayerPositionOnPath(currentLane, targetLane, out currentProgressOnSection, out var updatedCartPos, laneTransitionProgress);
					transform.position = updatedCartPos;
					curPlayer.transform.position = PlayerStandPos;
				}
				else if (state == CartState.Dying)
				{
					info.comboTick = 0;
					info.comboLevel = 0;
					GenEffect.IfNotNullKill(ref bonusTail);
					curDecel += defData.deathDeceleration * dt;
					curSpeed = Mathf.Max(curSpeed - curDecel, 0f);

					if (curSpeed <= 0f)
					{
						Audio.PlaySound(SoundFXType.MinigameWhistle);
						SetState(CartState.Dead);
					}

					MoveCart(dt);
					currentDeadLaunchAirTime += dt;
					var deadLaunchPercent = Mathf.Clamp01(currentDeadLaunchAirTime / defData.deadLaunchTime);
					var cartDeadLaunchHeightPercent01 = defData.deathLaunchPlayerCurve.Evaluate(deadLaunchPercent);
					var deadLaunchHeightWorld = cartDeadLaunchHeightPercent01 * defData.deadLaunchHeight;
					curPlayer.jumpHeight = deadLaunchHeightWorld;

					curPlayer.PlayerPositionOnPath(currentLane, targetLane, out currentProgressOnSection, out var updatedCartPos, laneTransitionProgress);
					curPlayer.transform.position = updatedCartPos.AddOffset(mineCartDef.playerPos.ToVector2());

					curDustSpawnTime -= dt;
					// Dust bursts appear only while the launched player is near the ground within
					// the launch time, at most once per DUST_SPAWN_TIME.
					if (currentDeadLaunchAirTime > DUST_SPAWN_TIME && deadLaunchHeightWorld <= 0.1f && currentDeadLaunchAirTime <= defData.deadLaunchTime && curDustSpawnTime <= 0f)
					{
						curDustSpawnTime = DUST_SPAWN_TIME;
						Game.CreateLargeDustParticles(3, curPlayer.transform.position, curPlayer.transform.position + Vector3.up, 0.3f, 30f, 0.8f, true);
						var gen2 = Game.CreateGenEffect(curPlayer.transform.position, GenEffectType.PlayerDeathDust, -1, curPlayer.transform);
						gen2.SetParentAndOffset(curPlayer.transform, curPlayer.transform.position.ModY(-0.5f));
					}

					// After the launch ends, run smoke keeps spawning while the cart is still
					// sliding.
					if (currentDeadLaunchAirTime > defData.deadLaunchTime && curSpeed > 0f && curDustSpawnTime < 0f)
					{
						curDustSpawnTime = DUST_SPAWN_TIME_SMALL;
						FXManager.SpawnFXRunSmoke(curPlayer.transform.position, Utils.Random.Bool());
					}
				}
				else if (state == CartState.Falling)
				{
					info.comboTick = 0;
					info.comboLevel = 0;
					GenEffect.IfNotNullKill(ref bonusTail);
					curDecel += defData.fallingDeceleration * dt;
					curSpeed = Mathf.Max(curSpeed - curDecel, 0f);
					currentDeadLaunchAirTime += dt;

					var curFallingLaunchDelta = Mathf.Clamp01(currentDeadLaunchAirTime / defData.fallLaunchTime);
					// Falling ends only when speed is 0 and the fall curve is complete. Then the
					// player and cart are hidden with alpha 0.
					if (curSpeed <= 0f && curFallingLaunchDelta >= 1f)
					{
						Audio.PlaySound(SoundFXType.MinigameWhistle);
						Game.CreateGenEffect(curPlayer.CenterPos.AddY(defData.fallTwinkleYOffset), GenEffectType.MinecartSparkle);
						SetState(CartState.Dead);
						curPlayer.SetAlpha(0f);
						visualBG.SetAlpha(0f);
						visualFG.SetAlpha(0f);
					}
					else
					{
						// The cart and player follow separate height and fade curves over the same
						// fall progress, both scaled by fallLaunchHeight.
						var curFallingLaunchHeightWorldHackTowardsBreakup = defData.fallingCartCurve.Evaluate(curFallingLaunchDelta);
						var curFallingLaunchHeightWorld = defData.fallingPlayerCurve.Evaluate(curFallingLaunchDelta);
						var curFallingLaunchHeightCartWorld = curFallingLaunchHeightWorldHackTowardsBreakup * defData.fallLaunchHeight;
						var curFallingLaunchHeightPlayerWorld = curFallingLaunchHeightWorld * defData.fallLaunchHeight;

						visualBG.Sprite_T.SetLocalY(curFallingLaunchHeightCartWorld);
						visualFG.Sprite_T.SetLocalY(curFallingLaunchHeightCartWorld);
						curPlayer.jumpHeight = curFallingLaunchHeightPlayerWorld;

						var fadeOutCartPercent = defData.fallingFadeOutCart.Evaluate(curFallingLaunchDelta);
						var fadeOutPlayerPercent = defData.fallingFadeOutPlayer.Evaluate(curFallingLaunchDelta);
						curPlayer.SetAlpha(fadeOutPlayerPercent);
						visualBG.SetAlpha(fadeOutCartPercent);
						visualFG.SetAlpha(fadeOutCartPercent);
					}
				}

				// Reaching the end of a section moves the player to the next one and resets the
				// distance. Entering the track start node counts a lap, and the HUD shows the
				// count plus one.
				if (currentProgressOnSection >= 1)
				{
					curPlayer.onSection = Map.nextSection;
					curPlayer.distanceOnSection = 0; //forces a refresh
					currentNode = curPlayer.onSection.currentNode;

					if (currentNode.id == trackStartingNode.id)
					{
						info.totalTrackLoops++;
						string lapText = LocalizationManager.GetText("ui_common_minigame_lap");
						ScreenHUD.instance.ShowMinigameRound(info.totalTrackLoops + 1, null, lapText);
					}
				}

				if (state == CartState.Rolling || state == CartState.SwitchingLanes)
				{
					// A switch whose lanes already match, such as one cancelled by a large hit,
					// returns to Rolling here.
					if (minecart.currentLane == minecart.targetLane && state == CartState.SwitchingLanes)
						SetState(CartState.Rolling);

					if (Input.GetMouseButtonDown(0) && !airborne && !jumpWhenNotSwitchingLanes)
					{
						clickDownPos = Game.WorldClickPos;
						currentClickHoldTime = 0f;
						currentJumpHoldTime = 0f;
						info.jumpHoldPercent = 0f;
					}

					if (Input.GetMouseButton(0) && !airborne && !jumpWhenNotSwitchingLanes)
					{
						currentClickHoldTime += dt;
						float xDistHeld = Mathf.Abs(Game.WorldClickPos.x - clickDownPos.x);

						// A horizontal drag longer than laneSwapXDist within clickDragHoldTime
						// counts as a swipe, so jump hold time is not accumulated.
						if (xDistHeld > defData.laneSwapXDist && currentClickHoldTime <= defData.clickDragHoldTime)
							currentJumpHoldTime = 0f;
						else
							currentJumpHoldTime += dt;

						// Example: with start 0.2, total 1.0 and 0.6 s held, the percent is 0.5.
						// It is not clamped and is negative before the start time.
						info.jumpHoldPercent = (currentJumpHoldTime - defData.jumpHoldTimeStart) / (defData.jumpHoldTimeTotal - defData.jumpHoldTimeStart);
					}

					if (Input.GetMouseButtonUp(0) && !jumpWhenNotSwitchingLanes)
					{
						float xDistHeld = Mathf.Abs(Game.WorldClickPos.x - clickDownPos.x);
						// A jump is armed only when the hold time exceeds jumpHoldTimeStart;
						// otherwise the hold is discarded.
						bool possibleToJump = currentJumpHoldTime > defData.jumpHoldTimeStart ||
											  (currentClickHoldTime <= defData.clickDragHoldTime && xDistHeld < defData.laneSwapXDist && currentJumpHoldTime > defData.jumpHoldTimeStart);
						if (possibleToJump)
						{
							jumpWhenNotSwitchingLanes = true;
						}
						else
						{
							currentJumpHoldTime = 0;
						}
						info.jumpHoldPercent = (currentJumpHoldTime - defData.jumpHoldTimeStart) / (defData.jumpHoldTimeTotal - defData.jumpHoldTimeStart);
					}

					// An armed jump waits until the cart is Rolling. It is dropped, not delayed,
					// while the damage cooldown is running.
					if (state == CartState.Rolling && jumpWhenNotSwitchingLanes)
					{
						jumpWhenNotSwitchingLanes = false;

						if (curTookDamageCooldown <= 0f)
							InitJump();

						info.jumpHoldPercent = 0f;
					}

					curPlayer.currentLane = currentLane;
				}
				else
				{
					info.jumpHoldPercent = 0f;
				}

				// The cart and player heights follow their own curves scaled by this jump's max
				// height. Landing effects fire once, after 0.3 s, when the cart is back within 0.1
				// of the ground.
				if (airborne)
				{
					currentJumpAirTime += dt;
					float curJumpPercent = Mathf.Clamp01(currentJumpAirTime / currentJumpAirTimeMax);
					float cartArcHeightPercent01 = defData.jumpingAnimationCurve.Evaluate(curJumpPercent);
					float playerArcHeightPercent01 = defData.jumpingAnimationCurvePlayer.Evaluate(curJumpPercent);
					var cartHeightWorld = cartArcHeightPercent01 * currentJumpHeightMax;
					var playerHeightWorld = playerArcHeightPercent01 * currentJumpHeightMax;

					visualBG.Sprite_T.SetLocalY(cartHeightWorld);
					visualFG.Sprite_T.SetLocalY(cartHeightWorld);
					curPlayer.jumpHeight = playerHeightWorld;
					if (currentJumpAirTime > 0.3f && cartHeightWorld <= 0.1f && !jumpLandingDust)
					{
						jumpLandingDust = true;
						CameraController.CameraShake(defData.deathCamShakeAmount, defData.deathCamShakeDuration);
						Game.CreateGenEffect(visualFG.GenEffect_T.position, GenEffectType.MinecartLand, -1, visualFG.GenEffect_T);
						Game.CreateLargeDustParticles(3, cartStandPos + Vector2.up, cartStandPos, 0.3f, 30f, 0.8f, true);
						Audio.PlaySound(SoundFXType.MinigameCartLand);
					}

					if (currentJumpAirTime >= currentJumpAirTimeMax)
					{
						PlayAnimation(MinecartAnimType.ride_straight);
						SetPlayerToGround();
					}

					if (Input.GetMouseButtonDown(0))
					{
						clickDownPos = Game.WorldClickPos;
						currentClickHoldTime = 0f;
						currentJumpHoldTime = 0f;
						info.jumpHoldPercent = 0f;
					}

					if (Input.GetMouseButton(0))
					{
						currentClickHoldTime += dt;
						// While airborne, hold time builds only after airbornePercentReJump of the
						// arc, so a press late in a jump can arm the next one after landing.
						if (curJumpPercent < defData.airbornePercentReJump)
							currentJumpHoldTime = 0f;
						else
						{
							float xDistHeld = Mathf.Abs(Game.WorldClickPos.x - clickDownPos.x);
							if (xDistHeld > defData.laneSwapXDist && currentClickHoldTime <= defData.clickDragHoldTime)
								currentJumpHoldTime = 0f;
							else
								currentJumpHoldTime += dt;
						}
						info.jumpHoldPercent = (currentJumpHoldTime - defData.jumpHoldTimeStart) / (defData.jumpHoldTimeTotal - defData.jumpHoldTimeStart);
					}
				}

				if (visualBG.Sprite_TinyAnimator.CurrentAnimationKey == "ride_straight")
				{
					// Animation speed follows the base maxSpeed, not the lap-boosted cap. For
					// example, speed 6 of 8 gives 0.75.
					float speedPercent = curSpeed / mineCartDef.maxSpeed;
					visualBG.Sprite_TinyAnimator.speed = speedPercent;
					visualFG.Sprite_TinyAnimator.speed = speedPercent;
				}

				// Keeps the player from dropping below the cart's stand height.
				if (curPlayer.transform.position.y < cartStandPos.y)
					curPlayer.transform.SetY(cartStandPos.y);
			}


			public void SetPlayerToGround()
			{
				airborne = false;
				curPlayer.jumpHeight = 0;
				visualBG.Sprite_T.SetLocalY(0);
				visualFG.Sprite_T.SetLocalY(0);
			}

			/// <summary>
			/// Each frame's distance feeds the player's section position, the distance total and
			/// the score. For example, 0.5 units at combo level 2 with multiplier 1 adds 1.5
			/// points. On the ground, a smoke puff alternates sides every dustEmitDist.
			/// </summary>
			private void MoveCart(float dt)
			{
				var curDistSpeed = curSpeed * dt;
				curPlayer.distanceOnSection += curDistSpeed;
				info.distanceTraveled += curDistSpeed; // for reporting
				info.currentScore += curDistSpeed * ((info.comboLevel + 1) * mmDef.comboMultiplier);

				if (curPlayer.OnGround)
				{
					curSmokePuffDist += curDistSpeed;
					if (curSmokePuffDist >= defData.dustEmitDist)
					{
						leftFoot = !leftFoot;
						FXManager.SpawnFXRunSmoke((transform.position.AddOffset(leftFoot ? defData.dustTrailOffset : defData.dustTrailOffset.FlipX())), leftFoot);
						curSmokePuffDist = 0;
					}
				}
			}

			public void SetColliderBounds()
			{
				// Rebuilt from the cart position on every Tick.
				colliderBounds = new Bounds(transform.position.AddOffset(mineCartDef.boxColliderPos.ToVector2()), mineCartDef.boxColliderSize.ToVector2());
			}

			/// <summary>
			/// Both layers get the same animation and callback. Passing no callback clears any
			/// earlier onFinished.
			/// </summary>
			public void PlayAnimation(MinecartAnimType animType, System.Action callback = null, float speedMult = 1)
			{
				string animName = animType.ToString();
				visualBG.Sprite_TinyAnimator.onFinished = callback;
				visualFG.Sprite_TinyAnimator.onFinished = callback;
				visualBG.Sprite_TinyAnimator.PlayAnimationName(animName, out _, false, speedMult);
				visualFG.Sprite_TinyAnimator.PlayAnimationName(animName, out _, false, speedMult);
			}

			/// <summary>
			/// Also undoes the swipe thresholds set in Init.
			/// </summary>
			public void Cleanup()
			{
				GenEffect.IfNotNullKill(visualFG);
				GenEffect.IfNotNullKill(visualBG);
				curPlayer.CustomLaneSwapRight -= LaneSwapRight;
				curPlayer.CustomLaneSwapLeft -= LaneSwapLeft;
				curPlayer.CustomIsSwitchingLanes -= IsSwitchingLanes;
				GameInput.SetSwipeThresholds(false);
			}

			public void ResetCombo()
			{
				info.comboTick = 0;
				info.comboLevel = 0;
			}

			/// <summary>
			/// TakeDamage maps these amounts to 1, 2 and 4 quarter hearts.
			/// </summary>
			public enum DamageAmount
			{
				QuarterHeart,
				HalfHeart,
				OneHeart
			}

			public struct IncomingDamage
			{
				public DamageAmount amount;
			}
		}

	}
}
