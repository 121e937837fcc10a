/*
 * Runs a two-form goblin queen boss on top of BossHandler. IntroCR resets the per-fight flags,
 * decides the form by comparing bossDef.name with two names, and holds player input while food
 * goblins arrive and the queen stands up. EnteredState first checks HP thresholds and may redirect
 * to a retreat, feast or rockfall state before normal state handling. EndedState then records that
 * event in lifeData so it is not triggered again. Helper goblins are kept in currentHelpers,
 * ticked each frame after the intro, and awaited by the coroutines that spawn them. Death routes
 * through a per-form coroutine that calls base.OnDeath only at its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;


namespace CALNEVEL {

	/// <summary>
	/// Attack damage is dealt from the public animation-event methods near the bottom, each of
	/// which hits a radius of 1 around the queen.
	/// </summary>
	public class GoblinQueenBoss : BossHandler {

		// Animation IDS
		private const int IDLE_CALM_ID = 0;
		/// <summary>
		/// State ids passed to SetStateToSpecific and compared with currentState.stateId;
		/// GoToIdleState uses the literals 0 and 1 for the two idle ids.
		/// </summary>
		private const int IDLE_MAD_ID = 1;
		private const int ROCKFALL_ID = 5;
		private const int FEAST_ID = 6;
		private const int DEATH_ID = 8;
		private const int STUNNED_ID = 9;
		private const int THRONERETREAT = 10;
		private const int RETALIATEBODYSLAM = 11;

		// Def Form
		private const string QUEENFORM1 = "GoblinQueenDef1";
		private const string QUEENFORM2 = "GoblinQueenDef2";
		/// <summary>
		/// Both flags are set in IntroCR; if bossDef.name matches neither name, no HP-threshold
		/// redirect fires and DeathSequenceCR goes straight to base.OnDeath.
		/// </summary>
		private bool IsQueenForm1;
		private bool IsQueenForm2;

		// Animation & Sprite Strings
		private const string IDLE_CALM = "goblin_queen_idle_calm";
		private const string IDLE_MAD = "goblin_queen_idle_mad";
		private const string WALK_CALM = "goblin_queen_walk";
		private const string WALK_MAD = "goblin_queen_walk_mad";
		private const string STUNNED = "goblin_queen_stunned";
		private const string BLOCK = "goblin_queen_block";
		private const string WHISTLE = "goblin_queen_whistle";
		private const string SURPRISE = "goblin_queen_surprise";
		private const string SEATED_TO_STANDING = "goblin_queen_seated_to_standing";
		private const string CHEW_SEATED = "goblin_queen_eat_seated";
		private const string BITE_SEATED = "goblin_queen_seated_bite";
		private const string RUNAWAY = "goblin_queen_run_away";
		private const string LAUGH1 = "goblin_queen_laugh_1";
		private const string LAUGH2 = "goblin_queen_laugh_2";
		private const string BACKHAND = "goblin_queen_backhand";
		private const string BODYSLAM = "goblin_queen_bodyslam";
		private const string BODYSLAM_QUICK = "goblin_queen_quick_bodyslam";
		private const string SLAP = "goblin_queen_slap";
		private const string ROCKFALL = "goblin_queen_rock_fall";
		private const string FEASTBITE = "goblin_queen_feast_bite";
		private const string FEASTCHEW = "goblin_queen_feast_chew";
		private const string GROUNDPOUNDUP = "goblin_queen_ground_pound_start";
		private const string FLYINGUP = "goblin_queen_jump_up";
		private const string FLYINGDOWN = "goblin_queen_jump_down";
		private const string GROUNDPOUNDDOWN = "goblin_queen_ground_pound_end";
		private const string DEATHSTART = "goblin_queen_death_start";
		private const string DEATHLOOP = "goblin_queen_death_loop";
		private const string DEATHEND = "goblin_queen_death_end";
		private const string STARTLED = "goblin_queen_startled";

		/// <summary>
		/// Handed to the animator in LoadInTinyAnimatorClips; it holds all 29 animation name
		/// constants declared above.
		/// </summary>
		private readonly string[] CLIP_NAMES = new string[] {
			IDLE_CALM,
			IDLE_MAD,
			WALK_CALM,
			WALK_MAD,
			BACKHAND,
			BODYSLAM,
			SLAP,
			ROCKFALL,
			FEASTBITE,
			FEASTCHEW,
			GROUNDPOUNDUP,
			FLYINGUP,
			FLYINGDOWN,
			GROUNDPOUNDDOWN,
			DEATHSTART,
			DEATHLOOP,
			DEATHEND,
			STUNNED,
			BLOCK,
			BODYSLAM_QUICK,
			WHISTLE,
			SURPRISE,
			SEATED_TO_STANDING,
			CHEW_SEATED,
			RUNAWAY,
			LAUGH1,
			LAUGH2,
			BITE_SEATED,
			STARTLED
		};
		/// <summary>
		/// EatFood uses the standing pair once the intro has played and the seated pair before
		/// that.
		/// </summary>
		private readonly string[] FEAST_SEQUENCE = new string[] { FEASTBITE, FEASTCHEW };
		private readonly string[] FEAST_SEQUENCE_SIT = new string[] { BITE_SEATED, CHEW_SEATED };
		private readonly string[] DEATH_SEQUENCE = new string[] { DEATHLOOP, DEATHEND };
		private readonly string[] GROUNDPOUND_UP_SEQUENCE = new string[] { GROUNDPOUNDUP, FLYINGUP };
		private readonly string[] GROUNDPOUND_DOWN_SEQUENCE = new string[] { FLYINGDOWN, GROUNDPOUNDDOWN };
		/// <summary>
		/// Looped by PlayLoopingPreviewSequence.
		/// </summary>
		private readonly string[] PREVIEW_SEQUENCE = new string[] { IDLE_CALM, SLAP, IDLE_MAD, WHISTLE, SURPRISE, WALK_MAD };

		// State system
		public bool runningAway;

		// Helpers
		public List<BossHelper> currentHelpers = new List<BossHelper>();
		/// <summary>
		/// Recreated in IntroCR. Because this is a struct field, the code writes its members in
		/// place, such as lifeData.feastCount++.
		/// </summary>
		public GoblinQueenSessionData lifeData;


		// Getters
		private bool IsMad {
			// Also false when monster is null, so the calm idle and walk clips are the fallback.
			get { return monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO; }
		}

		private string IdleAnim {
			// The enraged idle clip is used once HP is at or below one third.
			get { return IsMad ? IDLE_MAD : IDLE_CALM; }
		}

		private string WalkAnim {
			// Running away takes priority over mood, so the death escape uses RUNAWAY even while
			// mad.
			get { return runningAway ? RUNAWAY : IsMad ? WALK_MAD : WALK_CALM; }
		}


		public override void Awake() {
			base.Awake();
		}


		/// <summary>
		/// Starts the boss in its seated chewing pose before IntroCR runs.
		/// </summary>
		public override void OnInit() {
			base.OnInit();
			// Sit down
			PlayAnim(CHEW_SEATED);
		}


		public override void OnTakeDamage(DamageData damageData) {
			base.OnTakeDamage(damageData);
		}

		public override void OnBlockedPlayerAttack() {
			base.OnBlockedPlayerAttack();

			// RetaliateBodySlamCR polls this flag during its block window: a player hit landing on
			// the block ends the wait early and triggers the counter-slam.
			if (currentState != null && currentState.stateId == RETALIATEBODYSLAM) {
				lifeData.hitDuringRetaliate = true;
			}
		}

		public override void OnPlayerRevive() {
			// State changes are frozen until SURPRISE finishes. The callback then restores them
			// and clears the invincibility set in OnPlayerDeath.
			if (monster.IsAlive()) {
				stateChangingActive = false;
				PlayAnim(SURPRISE, () => {
					stateChangingActive = true;
					Invincible = false;
				});
			}
		}

		public override void OnPlayerDeath() {
			// Current state and coroutines are stopped first so no attack keeps running while she
			// laughs. She stays invincible until OnPlayerRevive's callback.
			EndCurrentState();
			StopCoroutines();
			PlayAnim(Utils.Random.Bool() ? LAUGH1 : LAUGH2);
			Invincible = true;
		}

		public override void OnHitInvincible() {
			base.OnHitInvincible();
		}

		public override void OnDeath(Monster monster) {
			// base.OnDeath is not called here; DeathSequenceCR calls it after the form's death
			// sequence.
			SetStateToSpecific(DEATH_ID);
		}

		public override void OnPathStarted() {
			// After death, only the run-away escape may replace the current clip with a walk clip.
			if (died && !runningAway)
				return;

			PlayAnimationFromStart(WalkAnim, false);
		}

		public override void LoadInTinyAnimatorClips() {
			base.LoadInTinyAnimatorClips();
			// Registers this boss's clips, taken from the def's clip holder, on top of what the
			// base class loads.
			monster.tinyAnimator.AddClipsIfNotNull(CLIP_NAMES, bossDef.tinyAnimationClipHolder.clips);
		}

		public override void PlayLoopingPreviewSequence() {
			PlayLoopingSequence(PREVIEW_SEQUENCE);
		}

		public override IEnumerator IntroCR() {
			// Init state information
			runningAway = false;
			// Form detection compares the def's asset name, so renaming a def changes which
			// threshold events and death sequence apply.
			IsQueenForm1 = bossDef.name == QUEENFORM1;
			IsQueenForm2 = bossDef.name == QUEENFORM2;
			lifeData = new GoblinQueenSessionData();

			// Prevent player from doing anything
			Game.playerCanUseInput = false;

			// Have Goblin sit down
			PlayAnim(CHEW_SEATED);

			// Spawn in Food Goblins
			for (int i = 0; i < 2; i++) {
				// Two food goblins are spawned, 1 second apart (paused time excluded). The loop
				// below then waits until UpdateAliveList reports none left.
				var helper = CreateRandomFoodGoblin();
				Game.StartCR(helper.SequenceCR());
				currentHelpers.Add(helper);
				// Delay between spawns
				yield return new WaitUntil(1f, Game.NotPaused);
			}

			// Wait for helpers to complete before beginning intro
			while (BossHelper.UpdateAliveList(currentHelpers))
				yield return null;
			
			// Goblin Surprise
			yield return PlayAnim(STARTLED);

			// start the first form's opening dialogue
			if (bossDef.introDialogue != null) 
				yield return DialogueTreeManager.BeginNewDialogueTreeCR(bossDef.introDialogue);

			// Stand up
			yield return PlayAnim(SEATED_TO_STANDING);
			// Input is returned only after the startle, the optional dialogue and the stand-up
			// have finished.
			Game.playerCanUseInput = true;
		}

		public override void EnteredState(BossState state) {
			// Use state override if needed to do things at certain boss hp thresholds
			bool alive = monster.IsAlive();

			// Threshold checks run before base.EnteredState and return early, so the requested
			// state is replaced. Form 1 retreats to summon goblins once, when HP first reaches two
			// thirds or less.
			if (alive && IsQueenForm1 && !lifeData.spawnedInGoblinsForm1 && monster.CurrentHPRatio <= TWO_THIRDS_HP_RATIO) {
				SetStateToSpecific(THRONERETREAT);
				return;
			}

			// Form 2 checks in order: first feast at three quarters, rockfall at half, second
			// feast at a quarter. Example: a hit dropping HP from 0.8 to 0.45 with feastCount 0
			// triggers the feast first. When it ends, feastCount becomes 1 and the next state
			// entry finds dropRocksIntro false, so rockfall follows.
			if (IsQueenForm2 && alive) {
				if (lifeData.feastCount == 0 && monster.CurrentHPRatio <= THREE_QUARTER_HP_RATIO) {
					SetStateToSpecific(FEAST_ID);
					return;
				}

				if (!lifeData.dropRocksIntro && monster.CurrentHPRatio <= 0.5f) {
					SetStateToSpecific(ROCKFALL_ID);
					return;
				}

				if (lifeData.feastCount == 1 && monster.CurrentHPRatio <= QUARTER_HP_RATIO) {
					SetStateToSpecific(FEAST_ID);
					return;
				}
			}

			base.EnteredState(state);

			// Dispatches on state.name strings, while the threshold checks and EndedState use
			// numeric stateId.
			switch (state.name) {
				case "IDLE_MAD":
				case "IDLE_CALM":
					// Idle randomly picks between a random home position and the main home
					// position before playing the mood-based idle clip.
					if (Utils.Random.Bool()) {
						GoToRandomHomePosition(() => PlayAnim(IdleAnim));
					} else {
						GoToHomePos(() => PlayAnim(IdleAnim)
						);
					}
					break;
				case "BACKHAND":
					// The three melee attacks walk to the player, play the clip and return to idle
					// when it completes. Damage comes from the matching animation-event method.
					GoToPlayer(() => {
						PlayAnim(BACKHAND, GoToIdleState);
					});
					break;
				case "BODYSLAM":
					GoToPlayer(() => {
						PlayAnim(BODYSLAM, GoToIdleState);
					});
					break;
				case "SLAP":
					GoToPlayer(() => {
						PlayAnim(SLAP, GoToIdleState);
					});
					break;
				case "ROCKFALL":
					// This case never ends the state itself; RockFallCR calls EndCurrentState
					// after its four waves.
					GoToRandomHomePosition(() => {
						PlaySequence(new string[] { ROCKFALL, IdleAnim });
					});
					break;
				case "GROUNDPOUND":
					FlyUpOffScreen();
					break;
				case "FEAST":
					Feast();
					break;
				case "BOMBTOSS":
					BombToss();
					break;
				case "STUNNED":
					StunBoss(STUNNED);
					break;
				case "RETALIATEBODYSLAM":
					RetaliateBodySlam();
					break;
				case "DEATH":
					DeathSequence();
					break;
				case "THRONERETREAT":
					// Return home, chew, then whistle in reinforcements. SpawnInGoblinsCR ends the
					// state, and EndedState then sets spawnedInGoblinsForm1.
					GoToHomePos(() => {
						PlayAnim(FEASTCHEW, SpawnInGoblins);
					});
					break;
			}
		}

		public override void EndedState(BossState state) {
			// Marks each threshold event done so EnteredState will not redirect to it again.
			// feastCount moving from 0 to 1 also arms the quarter-HP second feast.
			switch (state.stateId) {
				case THRONERETREAT:
					lifeData.spawnedInGoblinsForm1 = true;
					break;
				case FEAST_ID:
					lifeData.feastCount++;
					break;
				case ROCKFALL_ID:
					lifeData.dropRocksIntro = true;
					break;
			}
		}

		public override void Tick(float dt) {
			base.Tick(dt);
			// Helper ticking starts only once the intro has played.
			if (playedIntro)
				BossHelper.TickList(currentHelpers);
		}

		public void EatFood() {
			Audio.PlaySound(SoundFXType.BossGoblinQueenEat);
			// Healing applies only during the fight: 5% of max HP, so a 400 max-HP queen regains
			// 20. Before the intro she just plays the seated bite and chew.
			PlaySequence(playedIntro ? FEAST_SEQUENCE : FEAST_SEQUENCE_SIT, () => {
				// Only play these things if boss was fighting
				if (playedIntro) {
					float healedHp = monster.MaxHP * 0.05f;
					monster.HealHP(healedHp, true);
					PlayAnim(IdleAnim);
				}
			});
		}

		public void BumpBomb(GenEffect bomb) {
			// Plays a quick slam and knocks the bomb along a curve to a random player position
			// outside the lanes.
			PlaySequence(new string[] { BODYSLAM_QUICK, IdleAnim });

			Vector3 gotoPos = Game.player.RandomPlayerOutsideLanePos();
			Vector2 bombPos = bomb.transform.position;
			// The control point is the midpoint between the bomb and the raised target, shifted
			// randomly on x with RandX(1f), so arcs vary per bump. Both the control point and the
			// end point are raised by 0.5.
			Vector2 point = gotoPos.ModY(0.5f).MidPoint(bombPos).RandX(1f);
			bomb.bezierPathFollow.SetFollowBezier(new BezierPathData() { transform = bomb.transform, curve = null, startPosition = bombPos, controlPoint = point, endPosition = gotoPos.ModY(0.5f), speed = 8, apexSpeedMod = 1f });
			bomb.AddRandomClips();
			bomb.PlayClipIndex(0);
			// On arrival the bomb explodes and damages players within a radius of 1, then is
			// removed.
			bomb.bezierPathFollow.onBezierPathFinished = () => {
				EffectManager.PlayEffect(EffectType.BombExplosion, bomb.transform.position);
				Game.DamagePlayersInRadius(bomb.transform.position, 1f, monster, GetDamageData(true));
				bomb.Kill();
			};
		}

		#region States
		void GoToIdleState() {
			// 1 and 0 match IDLE_MAD_ID and IDLE_CALM_ID.
			SetStateToSpecific(IsMad ? 1 : 0);
		}

		void PlayIdleAnim() {
			PlayAnim(IdleAnim);
		}

		void RetaliateBodySlam() {
			StartCoroutine(RetaliateBodySlamCR());
		}

		void SpawnInGoblins() {
			StartCoroutine(SpawnInGoblinsCR());
		}

		void FlyUpOffScreen() {
			StartCoroutine(FlyOffScreenCR());
		}

		void BombToss() {
			StartCoroutine(BombTossCR());
		}

		void Feast() {
			StartCoroutine(FeastCR());
		}

		void DeathSequence() {
			// Freezes state changes so no other state interrupts the death coroutine.
			stateChangingActive = false;
			StartCoroutine(DeathSequenceCR());
		}

		void OnPlayerBlocked() {
			// && binds tighter than ||. So it returns when a current state exists and cannot be
			// blocked, or when the queen is dead. With no current state and a live queen, the
			// block still stuns her.
			if (currentState != null && !currentState.canBeBlocked || !monster.IsAlive()) {
				return;
			}

			CameraController.TinyScreenShake();
			SetStateToSpecific(STUNNED_ID);
		}

		BossHelper CreateRandomFoodGoblin() {
			// A 50/50 pick between the ham and grape helper defs.
			BossHelperData helperData = Utils.Random.Bool() ? Game.Def.bossHelperDefs.hamGoblin : Game.Def.bossHelperDefs.grapeGoblin;
			return NewHelperFromType(helperData);
		}

		BossHelper NewHelperFromType(BossHelperData data) {
			// Decide side
			bool isLeft = Utils.Random.Bool();
			// The helper enters at the left or right world edge and walks to 2.5 units from the
			// queen on that same side, keeping her y. Example: queen at x=0 and left chosen gives
			// a start at worldBounds.min.x and a target x of -2.5.
			float leftSide = isLeft ? CameraController.worldBounds.min.x : CameraController.worldBounds.max.x;
			float sign = isLeft ? -1 : 1;
			float gotoX = transform.position.x + sign * 2.5f;

			// Init
			BossHelper helper = new BossHelper();
			helper.Init(data, transform.position.SetX(leftSide), transform.position.SetX(gotoX));

			return helper;
		}

		IEnumerator RetaliateBodySlamCR() {
			// Move to player
			yield return GoToPlayerPosCR();

			PlayAnim(BLOCK);

			// 1.2 seconds of block, counted down by Game.dt. While the game is paused each frame
			// waits, so the countdown stops too.
			float currentBlockTime = 1.2f;
			blocking = true;
			lifeData.hitDuringRetaliate = false;

			while (currentBlockTime > 0 && !lifeData.hitDuringRetaliate) {
				currentBlockTime -= Game.dt;

				yield return new WaitWhile(Game.IsPaused);
			}

			blocking = false;

			if (lifeData.hitDuringRetaliate) {
				// A hit during the block makes her slide to the player's x in 0.3 seconds and
				// counter with a quick body slam. With no hit she just returns to a home position.
				Vector2 gotoPos = new Vector2(monster.targetPlayer.CenterPos.x, monster.transform.position.y);
				yield return monster.transform.Move(monster.transform.position, gotoPos, 0.3f, Game.Def.curves.transIn);
				yield return PlayAnim(BODYSLAM_QUICK, GoToIdleState);
			} else {
				GoToRandomHomePosition(GoToIdleState);
			}
		}

		IEnumerator SpawnInGoblinsCR() {
			// Whistle to spawn in more goblins
			yield return PlayAnim(WHISTLE, PlayIdleAnim);

			// Unity's int Range excludes the upper bound, so 3 or 4 tough goblins are spawned.
			int goblinSpawnCount = UnityEngine.Random.Range(3, 5);
			yield return ActorFactory.CreateMonsters((int)StoryMon.ToughGoblin, goblinSpawnCount, 5, monster.spawnedAreaId);

			// Wait a few seconds before ending the state
			yield return new WaitUntil(3f, Game.NotPaused);

			// The state ends 3 seconds after the spawn.
			EndCurrentState();
		}

		IEnumerator FlyOffScreenCR() {
			// Invincible from the jump until touchdown.
			Invincible = true;

			// Play jumping animations
			PlaySequence(GROUNDPOUND_UP_SEQUENCE);

			// The 0.39 second wait before the 0.3 second rise to the top world bound gives the
			// jump-up clips time to play.
			yield return new WaitUntil(0.39f, Game.NotPaused);
			Vector2 gotoPos = new Vector2(monster.transform.position.x, CameraController.worldBounds.max.y);

			yield return monster.transform.Move(
				monster.transform.position, 
				gotoPos, 
				0.3f, 
				Game.Def.curves.fastToSlow);

			// Decide side
			Vector3 leftWorldPos;
			Vector3 centerWorldPos;
			Vector3 rightWorldPos;
			Game.player.GetPlayerLanePositions(out leftWorldPos, out centerWorldPos, out rightWorldPos);
			bool left = Utils.Random.Bool();

			// Landing is halfway between the center lane and a randomly chosen side lane.
			Vector2 landingPos = left ? leftWorldPos.MidPoint(centerWorldPos) : rightWorldPos.MidPoint(centerWorldPos);

			TutorialActionNC.TutorialActionType currentType = left ? TutorialActionNC.TutorialActionType.GoblinQueenFeetLeftLane : TutorialActionNC.TutorialActionType.GoblinQueenFeetRightLane;

			CmpActionPrompt prompt = null;
			// The lane prompt is only shown to players at or below the action-prompt level limit.
			// It is destroyed after landing.
			if (Game.player.GetLevel() <= Game.def.actionPromptLevelLimit) {
				prompt = ScreenHUD.instance.ShowActionPrompt(currentType, Vector2.zero, 0.5f);
			} 

			// Spawn in shadow
			yield return new WaitUntil(0.2f, Game.NotPaused);

			// The shadow appears 0.2 seconds after the rise and stays 1 second before the drop, as
			// a warning of where she will land.
			var shadow = Game.CreateGenEffect(landingPos, GenEffectType.LargeShadow);

			yield return new WaitUntil(1f, Game.NotPaused);

			PlayAnim(FLYINGDOWN);
			// Snaps to the landing x off-screen, then drops vertically onto the landing point in
			// 0.3 seconds.
			monster.transform.position = monster.transform.position.SetX(landingPos.x);

			yield return monster.transform.Move(monster.transform.position, landingPos,
				0.3f, Game.Def.curves.bulgeOut);

			Invincible = false;

			// Effects
			CameraController.LargeScreenShake();
			Game.CreateLargeDustParticles(3, monster.BodyPos, monster.BodyPos + Vector3.up, 0.5f, 30f);
			Game.CreateRandomPebble(monster.BodyPos, 3);

			// Landing damage covers a radius of 1. The state ends after the landing clip and the
			// walk home.
			Game.DamagePlayersInRadius(monster.transform.position, 1f, monster, GetDamageData(true));
			PlayAnim(GROUNDPOUNDDOWN, () => {
				GoToHomePos(() => { EndCurrentState(); });
			});

			shadow.Kill();

			if (prompt) {
				prompt.IgnoredDestroy();
			}
		}

		IEnumerator RockFallCR() {
			// Create falling rocks in a sequence
			CameraController.MediumScreenShake();
			// Four rock waves, with 0.95 seconds between them.
			yield return Game.FallingRocksCR(GetDamageData, false, monster);
			yield return new WaitUntil(0.95f, Game.NotPaused);
			yield return Game.FallingRocksCR(GetDamageData, false, monster);
			yield return new WaitUntil(0.95f, Game.NotPaused);
			yield return Game.FallingRocksCR(GetDamageData, false, monster);
			yield return new WaitUntil(0.95f, Game.NotPaused);
			yield return Game.FallingRocksCR(GetDamageData, false, monster);

			EndCurrentState();
		}

		IEnumerator BombTossCR() {
			yield return GoToHomePosCR();
			yield return PlayAnim(WHISTLE, PlayIdleAnim);

			// The list is cleared before the four bomb goblins are added 2 seconds apart. The
			// state ends only once they are all gone.
			currentHelpers.Clear();
			// Spawn in Bomb Goblins
			for (int i = 0; i < 4; i++) {
				var helper = NewHelperFromType(Game.Def.bossHelperDefs.bombGoblin);
				Game.StartCR(helper.SequenceCR());
				currentHelpers.Add(helper);

				// Delay between spawns
				yield return new WaitUntil(2f, Game.NotPaused);
			}

			// Wait for helpers to complete
			while (BossHelper.UpdateAliveList(currentHelpers))
				yield return null;

			EndCurrentState();
		}

		IEnumerator FeastCR() {
			yield return GoToHomePosCR();
			PlayAnim(IdleAnim);

			// feastCount is read before EndedState increments it: 0 means no reinforcements, and 1
			// means whistling in rare goblins. Range(3, 4) always gives 3.
			int spawnLevel = 8;
			if (lifeData.feastCount == 1) {
				yield return PlayAnim(WHISTLE, PlayIdleAnim); 

				yield return ActorFactory.CreateMonsters((int)StoryMon.RareGoblin, UnityEngine.Random.Range(3, 4), spawnLevel, monster.spawnedAreaId);
			}
			else if (lifeData.feastCount == 2) {
				yield return PlayAnim(WHISTLE, PlayIdleAnim); 

				// Spawn villager and rare goblin and maybe toughest goblin
				yield return ActorFactory.CreateMonsters((int)StoryMon.ToughGoblin, UnityEngine.Random.Range(4, 6), spawnLevel, monster.spawnedAreaId);

				yield return PlayAnim(WHISTLE, PlayIdleAnim);
				yield return ActorFactory.CreateMonsters((int)StoryMon.RareGoblin, UnityEngine.Random.Range(3, 5), spawnLevel, monster.spawnedAreaId);

				if (Utils.Random.Bool()) {
					yield return PlayAnim(WHISTLE, PlayIdleAnim); 

					yield return ActorFactory.CreateMonsters((int)StoryMon.GrumpyGoblin, 1, spawnLevel, monster.spawnedAreaId);
				}
			}

			// She is invincible while three food goblins arrive 2 seconds apart, and stays so
			// until all have finished.
			Invincible = true;

			currentHelpers.Clear();
			// Spawn in Food Goblins
			for (int i = 0; i < 3; i++) {
				var helper = CreateRandomFoodGoblin();
				Game.StartCR(helper.SequenceCR());
				currentHelpers.Add(helper);
				// Delay between spawns
				yield return new WaitUntil(2f, Game.NotPaused);
			}
			// Wait for helpers to complete
			while (BossHelper.UpdateAliveList(currentHelpers))
				yield return null;

			Invincible = false;
			EndCurrentState();
		}

		IEnumerator DeathSequenceCR() {
			Game.playerCanUseInput = false;
			// The center is taken before any movement, and every other live monster is killed so
			// only the queen remains.
			Vector3 centerPos = CameraController.worldBounds.center;

			ActorFactory.KillAllActiveMonsters(otherMonster => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);

			// Two sequences that go at the end of the defeat, two very different ones
			if (IsQueenForm1) {
				// Form 1 ends with an escape: she walks to center, is startled, runs through the
				// optional dialogue and a surprise while the player cheers, and drops a tool. Then
				// she runs at high speed to the top middle of the camera and her sprite is
				// cleared.
				Game.player.CleanupSuperAbility();
				// make the queen walk to the center
				PlayAnim(WALK_MAD);
				bool atPos = false;
				TryGoToPos(centerPos, () => atPos = true);
				yield return new WaitWhile(() => !atPos);

				// animate the queen being startled by defeat
				yield return PlayAnim(DEATHSTART);

				// play the dialogue
				if (bossDef.deathDialogue != null) 
					yield return DialogueTreeManager.BeginNewDialogueTreeCR(bossDef.deathDialogue);

				// play a bit of a surprised/victory animation as the player takes the shot to finish her off
				yield return PlayAnim(SURPRISE);
				Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");

				// Drop a tool or accessory
				Game.CheckServerForSpecificDrop(monster.Position, new Item() {
					useSpecificType = true,
					specificType = LootItemSpecificType.Tool,
					specificCount = 1, 
					specificId = 0
				});

				yield return new WaitUntil(0.3f, Game.NotPaused);
				Audio.PlaySound(SoundFXType.BossGoblinQueenRun, 0f, 0f, 0.5f);

				runningAway = true;
				monster.SetMoveSpeedModifier(90f);
				Vector3 runAwayPos = Game.mainCamera.TopMiddle();
				yield return GoToPosCR(runAwayPos);
				monster.tinyAnimator.Stop();
				monster.spriteRenderer.sprite = null;
				yield return new WaitUntil(1f, Game.NotPaused);

				CameraController.CameraShake(QUARTER_HP_RATIO, 0.5f);  
			} else if (IsQueenForm2) {
				// Form 2 drops a tool and a key item, walks to center, plays the death clips and
				// palette flash, bursts into explosions and fades to nothing.
				Game.player.CleanupSuperAbility();

				// Drop a tool or accessory
				Game.CheckServerForSpecificDrop(monster.Position, new Item() {
					useSpecificType = true,
					specificType = LootItemSpecificType.Tool,
					specificCount = 1,
					specificId = 0
				});

				// make her walk to the center
				PlayAnim(WALK_MAD);

				// Key item drop
				Game.CheckServerForSpecificDrop(monster.Position, new Item() {
					useSpecificType = true,
					specificType = LootItemSpecificType.KeyItem,
					specificCount = 1,
					specificId = (int)KeyItem.goblinLord3Summon
				});

				bool atPos = false;
				TryGoToPos(centerPos, () => atPos = true);
				yield return new WaitWhile(() => !atPos);

				// animate the queen being startled by defeat
				yield return PlayAnim(DEATHSTART);

				// play the dialogue
				if (bossDef.deathDialogue != null) 
					yield return DialogueTreeManager.BeginNewDialogueTreeCR(bossDef.deathDialogue);

				// animate the queen oogling at the shooter
				Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer"); 
				yield return PlaySequence(DEATH_SEQUENCE);

				// apply PERK EXPLOSION effect & fade the queen to nothingness
				monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim);
				yield return new WaitUntil(0.2f, Game.NotPaused);

				Game.StartCR(Game.SpawnGeneffectsInRadiusCR(GenEffectType.PerkExplosion, monster.BodyPos, 1.2f, 4f, 0.2f, 0.2f, MediumScreenShake));
				yield return new WaitUntil(0.4f, Game.NotPaused);

				yield return monster.spriteRenderer.Fade(1f, 0f, 4);
				monster.tinyAnimator.Stop();
				monster.spriteRenderer.sprite = null;
			}

			// Input is restored and the base death handling runs only after whichever sequence
			// played.
			Game.playerCanUseInput = true;
			base.OnDeath(monster);
		}
		#endregion

		#region Animation Events
		private void BackHand() {
			// BackHand, Slap and BodySlam all pass OnPlayerBlocked, so a player block can stun
			// her. BodySlam also shakes the camera.
			Game.DamagePlayersInRadius(monster.transform.position, 1f, monster, GetDamageData(), null, OnPlayerBlocked);
		}

		public void RockFall() {
			Game.StartCR(RockFallCR());
		}

		public void Death() {
			// Dust and a medium screen shake.
			Game.CreateLargeDustParticles(3, monster.BodyPos, monster.BodyPos + Vector3.up, 0.5f, 30f);
			CameraController.MediumScreenShake();
		}

		public void Slap() {
			Game.DamagePlayersInRadius(monster.transform.position, 1f, monster, GetDamageData(), null, OnPlayerBlocked);
		}

		public void BodySlam() {
			Game.DamagePlayersInRadius(monster.transform.position, 1f, monster, GetDamageData(), MediumScreenShake, OnPlayerBlocked);
		}
		#endregion
	


		/// <summary>
		/// Threshold and retaliate flags for one fight; IntroCR assigns a fresh value to reset
		/// them.
		/// </summary>
		public struct GoblinQueenSessionData {
			public bool spawnedInGoblinsForm1;
			public bool hitDuringRetaliate;

			public int feastCount;
			public bool dropRocksIntro;
		}
	}
}
