/*
 * Runs an archery minigame in which the player shoots arrows upward at targets that slide along
 * horizontal tracks. Init builds the tracks, sorts the allowed target defs into per-rarity pools,
 * stacks the starting arrows in a pyramid and creates the bow. Tick then runs each frame: it
 * counts down time, ends the game when time or arrows run out, advances rounds through RoundTick,
 * shoots on mouse release and moves flying arrows. A flying arrow tests every live target of the
 * current Round, scores the overlap worth the most and runs that target's hitAction. All state is
 * in static fields shared by the nested Track, Target, Arrow and Round classes, so Init must run
 * before Tick, and Tick does nothing until CurtainsHaveOpened sets info.initialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL {
	public class Archery : IMiniGame {
		/// <summary>
		/// Per-session counters and flags, passed to ScreenHUD.UpdateArchery; SetInfo replaces the
		/// whole object on each Init.
		/// </summary>
		public class Info {
			public int round = 1;
			public float bestScore;
			public float currentScore;
			public float timeLeft; // float b/c of remaning time banking ie dont lose any time
			public float totalTimeLeft;
			public bool initialized;

			//streak stuff
			public int bullseyeStreak;
			/// <summary>
			/// Only ever incremented; a new Info is the only thing that zeroes it.
			/// </summary>
			public int totalBullseyes;
			public int hitStreak;
			/// <summary>
			/// Index into archeryDef.streakDefs of the threshold currently being chased;
			/// ResetStreak sets it back to 0.
			/// </summary>
			public int currentStreakIndex;
			public bool gameOver;
			/// <summary>
			/// Set by Round.EndRoundCR and cleared when the round banner finishes; while true the
			/// clock stops, no targets spawn and targets move at speedOffScreenMult.
			/// </summary>
			public bool inRoundTransition;
			/// <summary>
			/// Last whole second a tick sound played for, so each second from 10 down sounds once.
			/// </summary>
			public int timeLeftInt;
		}
		/// <summary>
		/// A release with local mouse y at or above this value does not shoot, so clicks on the top
		/// bar are ignored.
		/// </summary>
		private const float TOP_BAR_BOT_Y = 128f;

		public static Player player;
		public static NPC ludwig;

		public static Info info;
		public static Round currentRound;
		public static MinigameDef miniGameDef;
		public static MapSection currentSection;

		/// <summary>
		/// Kept in archeryDef.archeryTracks order, which streak row lookups rely on; shuffleTracks
		/// holds the same Track objects but is reordered by GetRandomTrackOfRarity.
		/// </summary>
		public static List<Track> tracks = new List<Track>();

		public static ArcheryStreakDef currentStreakDef;

		public static List<Track> shuffleTracks = new List<Track>();
		//targets, doesnt have to be in track
		public static Dictionary<ArcheryTargetRarity, List<ArcheryTargetDef>> currentTargetDefs = new Dictionary<ArcheryTargetRarity, List<ArcheryTargetDef>>();
		//arrows
		public static Stack<Arrow> arrowStack = new Stack<Arrow>();
		/// <summary>
		/// Slot positions recorded in Init; its count is the cap for AddArrowToStack and
		/// RefillArrowStack.
		/// </summary>
		public static List<Vector2> arrowStackPositions = new List<Vector2>();

		/// <summary>
		/// Arrows in flight; Tick removes each once its dead flag is set.
		/// </summary>
		public static List<Arrow> shotArrows = new List<Arrow>();

		//bow
		public static GenEffect bow;
		public const int ARCHERYBOW_ANIM_START = 0;
		public const int ARCHERYBOW_ANIM_HOLD = 1;
		public const int ARCHERYBOW_ANIM_RELEASE = 2;
		public const float ARCHERYBOW_FADE_TIME = .4f;

		public static ArcheryDefs curDataFile;
		public static ArcheryDef archeryDef;

		public bool RequiresSceneCleanup() {
			return false;
		}

		public IEnumerator Init(MinigameDef def, MapSection minigameSection, Player player, bool instantStart) {
			miniGameDef = def;
			currentSection = minigameSection;
			Archery.player = player;

			curDataFile = Game.Def.archeryDefs;
			// The def is looked up from Game.currentStats.currentMiniGameDef.id, not from the def
			// parameter.
			archeryDef = ArcheryDefs.GetDef(Game.currentStats.currentMiniGameDef.id);
			currentStreakDef = null;

			// Kills a bow left from an earlier run before a new one is created below.
			GenEffect.IfNotNullKill(ref bow);
			ludwig = new NPC(GenEffectType.NPC_Ludwig, Character.Ludvig);
			ludwig.PlayAnimation("Cheer");
			SetInfo();

			for (int i = 0; i < archeryDef.archeryTracks.Count; i++) {
				ArcheryTrackDef curDef = archeryDef.archeryTracks[i];
				Track trk = new Track(curDef, currentSection.transform, i);
				tracks.Add(trk);
				shuffleTracks.Add(trk);
			}

			for (int i = 0; i < curDataFile.targetData.Count; i++) {
				ArcheryTargetDef targetDef = curDataFile.targetData[i];
				List<ArcheryTargetDef> curTargetDefsOfRarity;
				// Only target ids 3, 5, 7 and 8 can fail this check; every other def passes.
				bool passArose = PassTargetAddCondition(targetDef);

				// Defs left out here are absent from the rarity pools but can still spawn by id,
				// through a streak's specificId or a round's id weights.
				if (passArose && !targetDef.hideFromRandomSpawning) {
					if (!currentTargetDefs.TryGetValue(targetDef.targetRarity, out curTargetDefsOfRarity)) {
						curTargetDefsOfRarity = new List<ArcheryTargetDef>();
						currentTargetDefs.Add(targetDef.targetRarity, curTargetDefsOfRarity);
					}

					curTargetDefsOfRarity.Add(targetDef);
				}
			}

			#region Arrow Setup

			Vector2 botLeftArrowPos = ArrowStackBotLeft;
			Vector2 arrowSpacing = archeryDef.arrowStackSpacing.ToVector2();
			Vector2 currentPos = botLeftArrowPos;

			// Arrows form a pyramid: the bottom row holds arrowStackBottomWidth, each row above
			// holds one fewer and is shifted half a spacing right and one spacing up. With width 3
			// and spacing (10,8): (0,0),(10,0),(20,0), then (5,8),(15,8), then (10,16).
			int curStackWidth = archeryDef.arrowStackBottomWidth;
			int curRowCount = 0;
			int rows = 0;
			Audio.PlaySound(SoundFXType.MinigameArcheryArrowsStack);
			for (int i = 0; i < archeryDef.startingArrowCount; i++) {
				if (curStackWidth > 0) {
					Arrow startingArrow = new Arrow(currentPos, i);
					arrowStack.Push(startingArrow);
					curRowCount++;
					currentPos = currentPos.AddX(arrowSpacing.x);
					if (curRowCount == curStackWidth) {
						rows++;
						curRowCount = 0;
						curStackWidth--;
						currentPos = botLeftArrowPos.AddXY(arrowSpacing.x / 2 * rows, arrowSpacing.y * rows);
					}

					// Added after currentPos has moved on, so arrowStackPositions[i] is the slot
					// of arrow i+1; AddArrowToStack depends on this offset.
					arrowStackPositions.Add(currentPos);

					// Only pyramid arrows yield here; arrows past the pyramid are pushed all at
					// once below.
					yield return new WaitUntil(.03f, Game.NotPaused);
				} else {
					//cheesy extra rows
					Arrow startingArrow = new Arrow(currentPos, i);
					arrowStack.Push(startingArrow);

					arrowStackPositions.Add(currentPos);
				}
			}
			#endregion

			bow = Game.CreateGenEffect(player.CenterPos.AddY(curDataFile.bowYOffset), GenEffectType.ArcheryBow);
			bow.AddRandomClips();
			bow.PlayClipIndex(ARCHERYBOW_ANIM_START);
			player.PlayAnimation("bow_start");
			player.currentIdleAnimName = "bow_start";

			bow.tinySpriteMain.Highlight(curDataFile.bowAppearHighlight);

			yield return null;
		}

		/// <summary>
		/// Order per frame: clock, end check, round tick, then input and arrow movement, which are
		/// skipped after game over.
		/// </summary>
		public void Tick(float dt) {
			if (info != null && info.initialized) {
				if (!info.inRoundTransition) {
					// The clock stops during round transitions, so time spent on banners is not
					// lost.
					info.timeLeft -= dt;
					int newTimeLeft = (int)info.timeLeft;
					// Example: timeLeft 10.4 casts to 10, which differs from the stored value, so
					// the sound plays once; at 9.9 it becomes 9 and plays again.
					if (newTimeLeft <= 10 && info.timeLeftInt != newTimeLeft) {
						info.timeLeftInt = newTimeLeft;
						Audio.PlaySound(SoundFXType.MinigameSeconds);
					}
				}

				// Both checks are needed so the last arrow can still score while it is in flight.
				bool noArrowsLeft = arrowStack.Count == 0 && shotArrows.Count == 0;
				bool outOfTime = info.timeLeft <= 0;

				if (outOfTime || noArrowsLeft) {
					// gameOver latches, so the end sequence runs once even though the condition
					// stays true every frame.
					if (!info.gameOver) {
						ludwig.PlayAnimation("Whistle");
						info.gameOver = true;
						bow.tinySpriteMain.Highlight(curDataFile.bowHideHighlight, () => {
							player.currentIdleAnimName = "Idle";
							GenEffect.IfNotNullKill(ref bow);
						});

						ScreenHUD.instance.ClearBouncyTextQueue();
						if (noArrowsLeft) {
							ScreenHUD.instance.ShowBouncyText(LocalizationManager.GetText("ui_archery_out_of_arrows"));
						} else if (outOfTime) {
							ScreenHUD.instance.ShowBouncyText(LocalizationManager.GetText("ui_archery_out_of_time"));
						}

						// EndRoundCR waits until no target is on screen, then shows the game-over
						// text, then reports the score truncated to int.
						Game.StartCR(currentRound.EndRoundCR(() => {
							ScreenHUD.instance.ShowBouncyText(LocalizationManager.GetText("ui_common_minigame_game_over"), () => {
								Game.EndMinigame(miniGameDef.id, (int)info.currentScore);
							});
						}));

						ScreenHUD.instance.UpdateArchery(info);

						// Arrows still in flight are turned into debris; CreateStuckArrow also
						// marks each one dead.
						for (int i = 0; i < shotArrows.Count; i++) {
							Target.CreateStuckArrow(shotArrows[i], spawnBrokenArrowDebris: true);
						}
					}
				}

				// Runs even after game over, so targets keep moving off screen and EndRoundCR can
				// finish.
				RoundTick(dt);
				if (!info.gameOver) {
					ScreenHUD.instance.UpdateArchery(info);

					// The hold pose is re-applied every frame while the button is down and arrows
					// remain.
					if (Input.GetMouseButton(0) && arrowStack.Count > 0 && bow != null) {
						player.PlayAnimation("bow_shoot_hold");
						bow.PlayClipIndex(ARCHERYBOW_ANIM_HOLD);
					}

					// The shot fires on release; ShootArrowFromStack does nothing on an empty
					// stack, but the release animation still plays.
					if (Input.GetMouseButtonUp(0)) {
						if (UI.MousePosLocal.y < TOP_BAR_BOT_Y) {
							player.PlayAnimation("bow_shoot_release");
							bow.PlayClipIndex(ARCHERYBOW_ANIM_RELEASE, -1, () => {
								bow.PlayClipIndex(ARCHERYBOW_ANIM_START);
							});
							ShootArrowFromStack();
						}
					}

					// Walks backwards so RemoveAt does not skip the next arrow.
					for (int i = shotArrows.Count - 1; i > -1; i--) {
						Arrow curArrow = shotArrows[i];
						curArrow.Tick(dt);

						if (curArrow.dead) {
							shotArrows.RemoveAt(i);
						}
					}
				}
			}
		}
		/// <summary>
		/// Best score comes from the saved minigame record, or 0 when there is none.
		/// </summary>
		public void SetInfo() {
			MinigameInst minigameInst = PlayerManager.minigameData.GetInst(miniGameDef.id);
			info = new Info();
			info.totalTimeLeft = archeryDef.totalTime;
			info.timeLeft = info.totalTimeLeft;
			info.bestScore = minigameInst != null ? minigameInst.highestScore : 0;
		}
		public void ShowUI() {
			ScreenHUD.instance.UpdateArchery(info);
			ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.Archery);
		}
		public void Restart() {
			Game.StartCR(Init(miniGameDef, currentSection, player, false));

			CurtainsHaveOpened();
		}
		public void CurtainsHaveOpened() {
			info.initialized = true;
		}

		#region Arrow stuff
		[Show]
		public static void AddArrowToStack() {
			if (arrowStack.Count > 0) {
				//if config file is bad and doesnt have enough arrow positions
				if (arrowStack.Count < arrowStackPositions.Count) {
					Arrow prevArrow = arrowStack.Peek();
					if (arrowStackPositions.IndexInRange(prevArrow.index)) {
						Archery.Arrow nextArrow = new Archery.Arrow(arrowStackPositions[prevArrow.index], prevArrow.index + 1);
						arrowStack.Push(nextArrow);
					}
				}
			} else {
				Arrow startingArrow = new Archery.Arrow(ArrowStackBotLeft, 0);
				arrowStack.Push(startingArrow);
			}
		}

		[Show]
		public void RefillArrowStack() {
			// Refills to the slot count recorded in Init, one AddArrowToStack call per loop.
			while (arrowStack.Count < arrowStackPositions.Count) {
				AddArrowToStack();
			}
		}

		/// <summary>
		/// Pops the last arrow pushed, so shots take arrows from the top of the pyramid.
		/// </summary>
		public void ShootArrowFromStack() {
			if (arrowStack.Count > 0) {
				Arrow curArrow = arrowStack.Pop();
				curArrow.Shoot();
				shotArrows.Add(curArrow);
			}
		}
		/// <summary>
		/// World position of the first pyramid slot; Vector2.zero when there is no section.
		/// </summary>
		public static Vector2 ArrowStackBotLeft => currentSection != null ? currentSection.transform.position.AddOffset(archeryDef.arrowStackBotLeft.ToVector2()) : Vector2.zero;
		#endregion

		#region Target and Track Random helpers
		/// <summary>
		/// Arrows above this world y count as misses in Arrow.Tick.
		/// </summary>
		public static float BackWallY => currentSection.transform.position.y + archeryDef.backWallY;

		/// <summary>
		/// Returns null when no pool exists for the rarity.
		/// </summary>
		public static ArcheryTargetDef GetRandTargetDefOfRarity(ArcheryTargetRarity rarity) {
			ArcheryTargetDef targetDef = null;
			List<ArcheryTargetDef> curTargetDefsOfRarity;

			if (currentTargetDefs.TryGetValue(rarity, out curTargetDefsOfRarity)) {
				targetDef = curTargetDefsOfRarity.RandElement();
			}

			return targetDef;
		}

		/// <summary>
		/// Shuffles in place on every call and takes the first track that allows the rarity, which
		/// makes the pick random; returns null if no track allows it. Only shuffleTracks is
		/// reordered.
		/// </summary>
		public static Track GetRandomTrackOfRarity(ArcheryTargetRarity rarity) {
			Track track = null;
			shuffleTracks.Shuffle();
			for (int i = 0; i < shuffleTracks.Count; i++) {
				Track curTrack = shuffleTracks[i];

				if (curTrack.CanSpawnRarityType(rarity)) {
					track = curTrack;
					break;
				}
			}

			return track;
		}

		/// <summary>
		/// Ids not in the switch always pass; the listed ids pass only when HasKilledMonster
		/// returns true for the id paired with them.
		/// </summary>
		public bool PassTargetAddCondition(ArcheryTargetDef targetDef) {
			bool passedCondition = true;
			switch (targetDef.targetId) {
				case 3:
					passedCondition = PlayerManager.monsterMastery.HasKilledMonster(87);
					break;
				case 5:
					passedCondition = PlayerManager.monsterMastery.HasKilledMonster(10);
					break;
				case 7:
					passedCondition = PlayerManager.monsterMastery.HasKilledMonster(99);
					break;
				case 8:
					passedCondition = PlayerManager.monsterMastery.HasKilledMonster(35);
					break;
			}

			return passedCondition;
		}
		#endregion

		#region Round Logic
		/// <summary>
		/// Called when an arrow hits the back wall; with the def null and the index at 0, the next
		/// CheckCurrentStreakDef starts again from the first streak def.
		/// </summary>
		public static void ResetStreak() {
			currentStreakDef = null;
			info.currentStreakIndex = 0;

			info.hitStreak = 0;
			info.bullseyeStreak = 0;
		}
		public void RoundTick(float dt) {
			// The first round is created on the first tick.
			if (currentRound == null && archeryDef.rounds.IndexInRange(0)) {
				currentRound = new Round(archeryDef.rounds[0], 0);
			}

			// When a round ends, the next def is used, clamped so the last def repeats. Example: 3
			// defs and index 2 finished gives Clamp(3,0,2)=2. The old round's bonusTargets list is
			// handed over, so bonus targets survive.
			if (currentRound.dead && !info.gameOver) {
				info.round++;
				int nextRoundInd = Mathf.Clamp(currentRound.roundIndex + 1, 0, archeryDef.rounds.Count - 1);
				Round newRound = new Round(archeryDef.rounds[nextRoundInd], nextRoundInd, currentRound.bonusTargets);
				currentRound = newRound;
			}

			currentRound.Tick(dt);
		}

		/// <summary>
		/// Called from GetHitWorth after hitStreak is incremented. The equality test fires each
		/// threshold once, when the streak reaches its exact count. The index then moves on; after
		/// the last def, the index stays past the end and currentStreakDef is never reloaded until
		/// ResetStreak.
		/// </summary>
		private static void CheckCurrentStreakDef() {
			if (archeryDef.streakDefs.Count > 0 && currentStreakDef == null && info.currentStreakIndex == 0) {
				currentStreakDef = archeryDef.streakDefs[0];
			}

			if (currentStreakDef != null && info.hitStreak == currentStreakDef.streakCount) {
				for (int i = 0; i < currentStreakDef.spawnCount; i++) {
					ArcheryTargetDef targetDef = null;
					// Either a random track or the def's row clamped into range.
					Track spawnRow = currentStreakDef.randomRow ? tracks.RandElement() : tracks.ClampedElement(currentStreakDef.row);

					// A specificId of -1 means a random def of the streak's rarity.
					if (currentStreakDef.specificId != -1) {
						targetDef = ArcheryDefs.GetTargetDef(currentStreakDef.specificId);
					} else {
						targetDef = GetRandTargetDefOfRarity(currentStreakDef.rarity);
					}

					if (targetDef != null && spawnRow != null) {
						ScreenHUD.instance.ShowBouncyText(LocalizationManager.GetText("minigame_bonus_streak"), null, TweenLetters.AnimationLetterOrder.Forward);
						Audio.PlaySound(SoundFXType.MinigameArcheryStreakBonus);
						currentRound.NewTarget(targetDef, spawnRow, true);
					}
				}

				List<ArcheryStreakDef> streakDefs = archeryDef.streakDefs;
				// Pre-increment moves the index even when no def follows, which keeps the first
				// check from reloading def 0.
				if (streakDefs.IndexInRange(++info.currentStreakIndex)) {
					currentStreakDef = archeryDef.streakDefs[info.currentStreakIndex];
				}
			}
		}

		/// <summary>
		/// Besides computing the score, this advances hitStreak and the bullseye counters and may
		/// spawn streak targets. It runs for each target an arrow overlaps in CheckArrowCollision,
		/// not only the one that scores. Example: base 10, rowMult 1, bullseyeStreak 2,
		/// centerModifier 1.5 gives streakMod 1+3=4 and worth 60; a non-bullseye gives streakMod 1
		/// and worth 15. A rarity not listed has a base of 0.
		/// </summary>
		public static float GetHitWorth(float centerModifier, float rowMult, ArcheryTargetRarity rarity, bool bullseye = false) {
			float baseWorth = 0;
			switch (rarity) {
				case ArcheryTargetRarity.Basic:
					baseWorth = curDataFile.basicScore;
					break;
				case ArcheryTargetRarity.Rare:
					baseWorth = curDataFile.rareScore;
					break;
				case ArcheryTargetRarity.Mythic:
					baseWorth = curDataFile.mythicScore;
					break;
				case ArcheryTargetRarity.Legendary:
					baseWorth = curDataFile.legendaryScore;
					break;
			}

			info.hitStreak++;
			CheckCurrentStreakDef();

			if (bullseye) {
				info.totalBullseyes++;
				info.bullseyeStreak++;
			} else {
				info.bullseyeStreak = 0;
			}

			float streakMod = rowMult + (info.bullseyeStreak > 0 ? 1 + info.bullseyeStreak : 0);
			float hitWorth = baseWorth * streakMod * centerModifier;

			return hitWorth;
		}

		/// <summary>
		/// Checks regular targets first, then bonus targets, of the current round.
		/// </summary>
		public static List<Target> GetTargets(System.Predicate<Target> predicate) {
			List<Target> retTargets = new List<Target>();
			for (int i = 0; i < currentRound.targets.Count; i++) {
				Target target = currentRound.targets[i];
				if (predicate(target)) {
					retTargets.Add(target);
				}
			}

			for (int i = 0; i < currentRound.bonusTargets.Count; i++) {
				Target target = currentRound.bonusTargets[i];
				if (predicate(target)) {
					retTargets.Add(target);
				}
			}

			return retTargets;
		}
		#endregion

		#region ITopBarBackTransition
		public bool FadeCielingOut() {
			return true;
		}

		/// <summary>
		/// Sets the time to zero so the next Tick ends the game by the normal path; returns true
		/// only when a round existed and time was left.
		/// </summary>
		public bool Quit() {
			bool forfeit = false;

			if (currentRound != null && info.timeLeft > 0) {
				info.timeLeft = 0;
				forfeit = true;
			}

			return forfeit;
		}
		#endregion

		/// <summary>
		/// Kills the round, bow, track and stacked-arrow visuals and empties the static
		/// collections; info, ludwig and player are left as they are.
		/// </summary>
		public void Cleanup() {
			currentRound.Cleanup();
			currentRound = null;
			GenEffect.IfNotNullKill(ref bow);

			for (int i = 0; i < tracks.Count; i++) {
				tracks[i].Cleanup();
			}

			tracks.Clear();
			shuffleTracks.Clear();

			while (arrowStack.Count > 0) {
				arrowStack.Pop().Cleanup();
			}

			arrowStackPositions.Clear();
			shotArrows.Clear();
			currentTargetDefs.Clear();
		}

		/// <summary>
		/// A horizontal lane that targets cross between leftSpawnPos and rightSpawnPos.
		/// </summary>
		public class Track {
			public Transform parent;
			public Bounds bounds;
			public GenEffect visual;
			public ArcheryTrackDef curTrackDef;

			public int index;
			public float curSpawnTime;

			public Vector2 leftSpawnPos;
			public Vector2 rightSpawnPos;

			public Track(ArcheryTrackDef def, Transform parent, int index) {
				this.parent = parent;
				curTrackDef = def;
				this.index = index;

				visual = Game.CreateGenEffect(Vector2.zero, GenEffectType.archery_track);
				bounds = visual.Sprite_SpriteRenderer.bounds;
				visual.transform.SetParent(parent, false);

				SetPosition();
			}

			public bool CanSpawnRarityType(ArcheryTargetRarity rarity) {
				bool canSpawnType = false;
				for (int i = 0; i < curTrackDef.targetTypes.Count; i++) {
					if (curTrackDef.targetTypes[i] == rarity) {
						canSpawnType = true;
						break;
					}
				}

				return canSpawnType;
			}

			public void Tick(float dt) {

			}

			public void SetPosition() {
				// Spaces tracks evenly from trackMinY to trackMaxY. Example: 3 tracks with min 0
				// and max 100 sit at 0, 50 and 100.
				float yPos = Mathf.Lerp(archeryDef.trackMinY, archeryDef.trackMaxY, (float)index / (archeryDef.archeryTracks.Count - 1));
				visual.transform.localPosition = new Vector2(archeryDef.trackXOffSet, yPos);

				// The bounds were read while the sprite was at Vector2.zero, so their min and max
				// act as offsets from the track's position; both points are raised by trackSlideY.
				leftSpawnPos = visual.GenEffect_T.position.AddOffset(new Vector2(bounds.min.x, bounds.min.y + curDataFile.trackSlideY));
				rightSpawnPos = visual.GenEffect_T.position.AddOffset(new Vector2(bounds.max.x, bounds.min.y + curDataFile.trackSlideY));
			}

			public void Cleanup() {
				GenEffect.IfNotNullKill(visual);
			}
		}

		public class Target {
			/// <summary>
			/// Static counter giving every target a unique id, which HandleExplosion uses to leave
			/// out the exploding target itself.
			/// </summary>
			public static int totalIds;
			public const float MOVE_SPEED_MOD_MAX = .2f;
			public Transform transform;
			public Track track;
			public ArcheryTargetDef targetDef;
			public GenEffect visual;
			public Bounds bounds;
			public GeneffectEmitter genEffectEmitter;

			public float halfWidth;
			public float moveSpeed;
			public float moveSpeedRandMod;

			public bool goingRight;
			public bool dead;

			public bool hit;
			public bool hitBullseye;
			public bool offScreen;

			public float hitWorth;
			public System.Action hitAction;

			public int id;

			public Vector2 BullseyePos => visual.GenEffect_T.position.ModXY(targetDef.targetCenter.x, targetDef.targetCenter.y);


			public Target(ArcheryTargetDef targetDef, Track track) {
				this.targetDef = targetDef;
				this.track = track;

				// Example: baseSpeed 2 with targetMoveSpeedMod 0.5 gives 3.
				moveSpeed = targetDef.baseSpeed + targetDef.baseSpeed * currentRound.currentRoundDef.targetMoveSpeedMod;
				goingRight = Utils.Random.Bool();

				visual = Game.CreateGenEffect(Vector2.zero, targetDef.targetType);
				id = totalIds++;

				transform = visual.GenEffect_T;
				bounds = visual.Sprite_SpriteRenderer.bounds;
				halfWidth = bounds.extents.x;
				// Starts half its width beyond the edge it enters from, so it slides in from fully
				// outside the track.
				Vector2 spawnPos = goingRight ? track.leftSpawnPos.AddX(-halfWidth) : track.rightSpawnPos.AddX(halfWidth);
				visual.transform.position = spawnPos;

				SetRandMoveSpeedMod();
			}

			private void SetRandMoveSpeedMod() {
				// Tick multiplies by (1 - mod), so speed varies between 0.8x and 1.2x.
				moveSpeedRandMod = UnityEngine.Random.Range(-MOVE_SPEED_MOD_MAX, MOVE_SPEED_MOD_MAX);
			}

			/// <summary>
			/// Flips direction and re-enters from the matching edge of a random suitable track.
			/// With no such track, it keeps its track and only reverses from where it is.
			/// </summary>
			private void GoBackOnRandTrack() {
				Track newTrack = GetRandomTrackOfRarity(targetDef.targetRarity);
				goingRight = !goingRight;
				if (newTrack != null) {
					track = newTrack;
					Vector2 spawnPos = goingRight ? track.leftSpawnPos.AddX(-halfWidth) : track.rightSpawnPos.AddX(halfWidth);
					visual.transform.position = spawnPos;
					SetRandMoveSpeedMod();
				}
			}

			public void Tick(float dt) {
				float moveAmount = moveSpeed * dt;
				// Targets speed up during transitions so the screen clears quickly.
				if (info.inRoundTransition) {
					moveAmount *= curDataFile.speedOffScreenMult;
				}

				moveAmount *= (1 - moveSpeedRandMod);
				visual.GenEffect_T.position = visual.GenEffect_T.position.ModX(goingRight ? moveAmount : -moveAmount);

				if (goingRight) {
					// A target is off screen once its whole sprite is past the far spawn point.
					offScreen = visual.GenEffect_T.position.x - halfWidth > track.rightSpawnPos.x;
				} else {
					offScreen = visual.GenEffect_T.position.x + halfWidth < track.leftSpawnPos.x;
				}

				if (genEffectEmitter != null) {
					genEffectEmitter.Tick(dt);
				}

				// A hit target dies once it leaves the screen; an unhit one comes back on another
				// track, except during transitions, so that GetTargetsLeftOnScreen can reach zero.
				dead = hit && offScreen;
				if (!dead && offScreen && !info.inRoundTransition) {
					GoBackOnRandTrack();
				}
			}
			//if it collides
			//called after we pull for player arrows
			public bool CheckArrowCollision(Arrow arrow) {
				// Three rings: bullseye r_b, outer r_b+r_o and catch r_b+2*r_o. Example: r_b 4 and
				// r_o 6 score accuracyMod_0 within 4, accuracyMod_1 within 10 and accuracyMod_2
				// within 16. Only hitWorth and hitAction are prepared here; Arrow.Tick marks the
				// chosen target hit and runs the action.
				bool collision = false;
				Vector2 bullseyeCenter = BullseyePos;

				if (!arrow.hit) {
					// No circle tests run until the top of the arrow's collider reaches the bottom
					// of the bullseye.
					bool collideYOk = arrow.ColliderPos.y + curDataFile.arrowColliderRadius >= bullseyeCenter.y - targetDef.bullseyeRadius;
					if (collideYOk) {
						float arrowCollisionRadius = targetDef.bullseyeRadius + targetDef.outterTargetRadius * 2;
						if (arrow.WithinCircle(bullseyeCenter, arrowCollisionRadius)) {
							float outterRadius = targetDef.bullseyeRadius + targetDef.outterTargetRadius;

							if (arrow.WithinCircle(bullseyeCenter, outterRadius)) {
								if (arrow.WithinCircle(bullseyeCenter, targetDef.bullseyeRadius)) {
									hitWorth = GetHitWorth(archeryDef.accuracyMod_0, track.curTrackDef.rowMultiplier, targetDef.targetRarity, true);
									hitBullseye = true;

									// On a bullseye the arrow is removed instead of sticking, and
									// the explosion and bonus run with the bullseye flag.
									hitAction = () => {
										ExplodeTarget();
										arrow.Cleanup();
										Audio.PlaySound(SoundFXType.MinigameArcheryBullseye);

										GenEffect bullseyeFX = Game.CreateGenEffect(arrow.ColliderPos, GenEffectType.arrow_hit_bullseye);
										HandleExplosion(true);
										HandleBonusSpawn(true);
									};
								} else {
									hitWorth = GetHitWorth(archeryDef.accuracyMod_1, track.curTrackDef.rowMultiplier, targetDef.targetRarity, false);
									hitAction = () => {
										PlayTargetHitSound(targetDef.targetRarity);
										// The stuck arrow is parented to this target, so it moves
										// with it.
										CreateStuckArrow(arrow, transform, false, false);
										HandleExplosion();
									};
								}
							} else {
								hitWorth = GetHitWorth(archeryDef.accuracyMod_2, track.curTrackDef.rowMultiplier, targetDef.targetRarity, false);
								hitAction = () => {
									PlayTargetHitSound(targetDef.targetRarity);
									CreateStuckArrow(arrow, transform, false, false);
									HandleExplosion();
								};
							}

							collision = true;
						}
					}
				}

				return collision;
			}

			/// <summary>
			/// Basic targets play one sound; every other rarity plays the other.
			/// </summary>
			public void PlayTargetHitSound(ArcheryTargetRarity rarity) {
				switch (rarity) {
					case ArcheryTargetRarity.Basic:
						Audio.PlaySound(SoundFXType.MinigameArcheryArrowhit);
						break;
					default:
						Audio.PlaySound(SoundFXType.MinigameArcheryMythic);
						break;
				}
			}

			/// <summary>
			/// Only for targets marked as exploding. Each unhit target within the radius is scored
			/// at accuracyMod_2 and passed to Hit, which runs HandleExplosion on it, so explosive
			/// neighbours chain. Hit sets hit first and the filter skips hit targets, so a chain
			/// cannot take the same target twice.
			/// </summary>
			public void HandleExplosion(bool isBullseye = false) {
				if (targetDef.explodes) {
					ludwig.PlayAnimation("Angry");

					float radius = isBullseye ? targetDef.explosionRadiusBullseye : targetDef.explosionRadiusNormal;
					GenEffectType genEffectEx = isBullseye ? targetDef.explosionEffectBullseye : targetDef.explosionEffectNormal;
					GenEffect boom = Game.CreateGenEffect(transform.position, genEffectEx);
					Audio.PlaySound(SoundFXType.BattleExplosion);
					ExplodeTarget();

					List<Target> targetsInBoom = Archery.GetTargets(target => {
						bool isSelf = target.id == id;
						// The target itself is left out by id.
						float dist = isSelf ? 0 : UnityEngine.Vector3.Distance(target.transform.position, transform.position);
						bool isInRadius = isSelf ? false : dist < radius;
						bool explodeIt = isSelf == false && isInRadius && !target.hit;
						return explodeIt; 
					});

					for (int i = 0; i < targetsInBoom.Count; i++) {
						Target curTarget = targetsInBoom[i];

						float hitWorth = GetHitWorth(archeryDef.accuracyMod_2, curTarget.track.curTrackDef.rowMultiplier, curTarget.targetDef.targetRarity, false);
						curTarget.Hit(false);
						Archery.info.currentScore += hitWorth;

						Game.CreateDamageLabel(curTarget.BullseyePos, (int)hitWorth, DamageFontType.Normal);
						curTarget.ExplodeTarget();
					}
				}
			}

			/// <summary>
			/// Used for explosion victims; it triples speed the same way Arrow.Tick does for direct
			/// hits.
			/// </summary>
			public void Hit(bool isBullseye) {
				moveSpeed *= 3f;
				hit = true;
				HandleExplosion(isBullseye);
				HandleBonusSpawn(isBullseye);
			}

			/// <summary>
			/// Only on a bullseye, for a def with spawnsRandomPowerup and at least one bonus
			/// weight, one bonus type is picked by weight.
			/// </summary>
			public void HandleBonusSpawn(bool isBullseye) {
				int totalBonusWeights = targetDef.bonusWeights != null ? targetDef.bonusWeights.Count : 0;
				if (isBullseye && targetDef.spawnsRandomPowerup && totalBonusWeights > 0) {
					ArcheryBonusType[] bonusTypes = new ArcheryBonusType[totalBonusWeights];
					int[] weights = new int[totalBonusWeights];

					for (int i = 0; i < totalBonusWeights; i++) {
						ArcheryBonus curBonus = targetDef.bonusWeights[i];
						bonusTypes[i] = curBonus.type;
						weights[i] = curBonus.weight;
					}

					// The index returned picks from bonusTypes, which runs parallel to weights.
					int randWeight = Utils.Array.Weights(weights);
					ArcheryBonusType selectedType = bonusTypes[randWeight];

					GenEffectType genEffectType = GenEffectType.None;
					switch (selectedType) {
						case ArcheryBonusType.Arrow:
							int amountArrows = targetDef.bonusArrowAmount;
							for (int i = 0; i < amountArrows; i++) {
								// Each call adds nothing once the stack already fills every slot.
								AddArrowToStack();
							}

							Game.CreateBuffLabel(BullseyePos, "+" + amountArrows, UIInGameLabelType.Block);
							genEffectType = GenEffectType.Bonus_Arrow;
							break;
						case ArcheryBonusType.Time:
							float bonusTime = targetDef.bonusTimeAmount;
							// Added to timeLeft directly, which can go above totalTimeLeft.
							info.timeLeft += bonusTime;

							Game.CreateBuffLabel(BullseyePos, "+" + bonusTime, UIInGameLabelType.Block);
							genEffectType = GenEffectType.Bonus_Time;
							break;
					}

					if (genEffectType != GenEffectType.None) {
						GenEffect upAndFadeFX = Game.CreateGenEffect(BullseyePos.AddY(curDataFile.bonusSpawnY), genEffectType);
						upAndFadeFX.UpAndFadeKill(curDataFile.upAndFadeTime, curDataFile.upAndFadeAmount, curDataFile.upAndFadeCurve);
						upAndFadeFX.tinySpriteMain.Highlight(curDataFile.bonusAppearHighlight);
					}

					ludwig.PlayAnimation("Angry");
				}
			}

			/// <summary>
			/// Visual effects only; neither dead nor hit is changed.
			/// </summary>
			public void ExplodeTarget() {
				visual.PlayDeathAnim();

				Game.CreateDropletsAllVariants(BullseyePos, targetDef.debrisType, -1, .3f);
				Game.CreateLargeDustParticles(3, BullseyePos, BullseyePos + Vector2.down, .3f, 30);
			}

			/// <summary>
			/// Shows a hit star, then either scatters debris or leaves a stuck-arrow effect,
			/// parented to parent (no parent when null) and faded out when fadeOutArrow is set.
			/// Each path kills the arrow's visual and marks it dead.
			/// </summary>
			public static void CreateStuckArrow(Arrow arrow, Transform parent = null, bool fadeOutArrow = false, bool spawnBrokenArrowDebris = false) {
				GenEffect arrowHitStarFX = Game.CreateGenEffect(arrow.ColliderPos, GenEffectType.arrow_hit_star);

				if (spawnBrokenArrowDebris) {
					Game.CreateDropletsAllVariants(arrow.transform.position, LootItemTypes.target_arrow_debris);
				} else {
					GenEffect stuckArrow = Game.CreateGenEffect(arrow.transform.position, GenEffectType.archery_arrow_stuck, flipRot: Utils.Random.Bool());
					if (fadeOutArrow) {
						stuckArrow.FadeKill(4f);
					}

					stuckArrow.GenEffect_T.SetParent(parent);
					arrowHitStarFX.SetParentAndOffset(stuckArrow.GenEffect_T, arrow.ColliderPos);
				}

				arrow.visual.Kill();
				arrow.dead = true;
			}

			public void Cleanup() {
				GenEffect.IfNotNullKill(visual);
			}
		}

		/// <summary>
		/// Sits in the stack as a static sprite until Shoot swaps in a flying one.
		/// </summary>
		public class Arrow {
			/// <summary>
			/// Cleared on each Shoot and filled by AddCollidedTargets while the arrow flies.
			/// </summary>
			public List<Target> collidedTargets = new List<Target>();
			public Transform transform;
			public GenEffect visual;
			public float arrowSpeed;

			public bool dead;
			public int index;
			public bool hit;

			public Arrow(Vector2 pos, int index) {
				this.index = index;
				visual = Game.CreateGenEffect(pos, GenEffectType.archery_arrow);
				visual.tinySpriteMain.Highlight(curDataFile.arrowAppearHighlight);
				transform = visual.GenEffect_T;
				// Example: arrow 0 gets offset 1 and arrow 5 gets -4.
				visual.instSortOrderOffset = 1 - index;
			}

			public static Vector2 ArrowShootPos => player != null ? player.transform.position.AddOffset(curDataFile.arrowSpawnPos.ToVector2()) : Vector2.zero;
			public Vector2 ColliderPos => transform.position.AddOffset(curDataFile.arrowColliderPos.ToVector2());

			/// <summary>
			/// Replaces the stacked sprite with a flying sprite at the player's shooting position.
			/// </summary>
			public void Shoot() {
				visual.Kill();
				visual = Game.CreateGenEffect(ArrowShootPos, GenEffectType.archery_arrow_flying);
				transform = visual.GenEffect_T;
				arrowSpeed = archeryDef.arrowSpeed;
				visual.instSortOrderOffset = curDataFile.arrowSortOffsetY;
				visual.tinySpriteMain.Highlight(curDataFile.arrowShootHighlight);
				Game.SetSortOrderDepending(visual.Sprite_SpriteRenderer, transform, visual.instSortOrderOffset);
				player.PlayAnimation("bow_shoot_release", false);
				Audio.PlaySound(SoundFXType.MinigameArcheryShoot);
				collidedTargets.Clear();
			}

			/// <summary>
			/// Moves up by arrowSpeed*dt each frame. Past the back wall the shot is a miss: the
			/// streak resets and the arrow either fades stuck in the wall or breaks into debris,
			/// picked at random.
			/// </summary>
			public void Tick(float dt) {
				visual.instSortOrderOffset = curDataFile.arrowSortOffsetY;
				transform.position = transform.position.ModY(dt * arrowSpeed);

				if (transform.position.y > BackWallY) {
					ResetStreak();
					if (Utils.Random.Bool()) {
						Target.CreateStuckArrow(this, fadeOutArrow: true);
					} else {
						Target.CreateStuckArrow(this, spawnBrokenArrowDebris: true);
					}

					ludwig.PlayAnimation("Laugh");
					Audio.PlaySound(SoundFXType.MinigameArcheryWallhit);
				} else {
					if (!hit) {
						AddCollidedTargets(currentRound.targets);
						AddCollidedTargets(currentRound.bonusTargets);

						// The strict > starting from 0 means zero-worth overlaps are never chosen
						// and ties keep the first found, so regular targets win over bonus
						// targets.
						if (collidedTargets.Count > 0) {
							Target collidedTarget = null;
							float highestWorth = 0;

							for (int i = 0; i < collidedTargets.Count; i++) {
								Target curTarg = collidedTargets[i];
								if (curTarg.hitWorth > highestWorth) {
									collidedTarget = curTarg;
									highestWorth = curTarg.hitWorth;
								}
							}

							if (collidedTarget != null) {
								collidedTarget.moveSpeed *= 3f;
								collidedTarget.hit = true;
								info.currentScore += highestWorth;

								// Setting dead makes Archery.Tick drop the arrow; the hitAction
								// then handles its visual.
								dead = true;
								collidedTarget.hitAction();

								Game.CreateDamageLabel(ColliderPos, (int)highestWorth, collidedTarget.hitBullseye ? DamageFontType.Arena : DamageFontType.Normal);
							}
						}
					}
				}
			}
			/// <summary>
			/// Skips dead and already-hit targets; each call to CheckArrowCollision can change
			/// hitWorth and the streak counters.
			/// </summary>
			public void AddCollidedTargets(List<Target> targetList) {
				for (int i = 0; i < targetList.Count; i++) {
					Target curTarget = targetList[i];
					if (!curTarget.dead && !curTarget.hit) {
						bool collision = curTarget.CheckArrowCollision(this);
						if (collision) {
							collidedTargets.Add(curTarget);
						}
					}
				}
			}
			/// <summary>
			/// Tests the arrow's collider circle, at ColliderPos with arrowColliderRadius, against
			/// the given circle.
			/// </summary>
			public bool WithinCircle(Vector2 targetCenter, float targetRadius) {
				return Game.CircleWithinCircle(ColliderPos, targetCenter, curDataFile.arrowColliderRadius, targetRadius);
			}

			public void Cleanup() {
				dead = true;
				GenEffect.IfNotNullKill(visual);
			}
		}
		/// <summary>
		/// One wave: spawnCount targets spawned every spawnRate seconds. It is dead once all of
		/// them have spawned and the last regular target has been removed.
		/// </summary>
		public class Round {
			public int roundIndex;
			public ArcheryRoundDef currentRoundDef;
			public List<Target> targets = new List<Target>();

			//ex: bullseye bonus
			public List<Target> bonusTargets = new List<Target>();

			public ArcheryTargetRarity[] raritys;
			public int[] weights;

			public int[] ids;
			public int[] idWeights;

			public float curSpawnTime;

			public int spawnedTargets;
			public bool dead;

			/// <summary>
			/// Starts EndRoundCR at once, so every round opens in transition until leftover targets
			/// are off screen and the round banner finishes.
			/// </summary>
			public Round(ArcheryRoundDef roundDef, int roundIndex, List<Target> bonusTargets = null) {
				currentRoundDef = roundDef;
				this.roundIndex = roundIndex;
				// The first spawn comes after a full spawnRate.
				curSpawnTime = currentRoundDef.spawnRate;
				InitWeights();

				if (bonusTargets != null) {
					this.bonusTargets = bonusTargets;
				}

				Audio.PlaySound(SoundFXType.MinigameStart);

				Game.StartCR(EndRoundCR(() => {
					ScreenHUD.instance.ShowMinigameRound(info.round, () => {
						info.inRoundTransition = false;
						ludwig.PlayAnimation("Whistle");
					});
				}));
			}
			/// <summary>
			/// Used both to start a round and to end the game: it sets the transition flag, polls
			/// each frame until no target is on screen, then runs the callback.
			/// </summary>
			public IEnumerator EndRoundCR(System.Action allTargetsAreOffScreen) {
				info.inRoundTransition = true;

				int targetsLeftOnScreen = GetTargetsLeftOnScreen();
				while (targetsLeftOnScreen > 0) {
					targetsLeftOnScreen = GetTargetsLeftOnScreen();
					yield return null;
				}

				if (allTargetsAreOffScreen != null) {
					allTargetsAreOffScreen();
				}
			}

			public int GetTargetsLeftOnScreen() {
				int ret = 0;

				// Convert.ToInt32 of a bool adds 1 for each target still on screen.
				targets.RunFuncOnAll((x) => {
					ret += System.Convert.ToInt32(!x.offScreen);
				});

				bonusTargets.RunFuncOnAll((x) => {
					ret += System.Convert.ToInt32(!x.offScreen);
				});

				return ret;
			}

			/// <summary>
			/// Copies the def's weight lists into parallel arrays for Utils.Array.Weights.
			/// </summary>
			public void InitWeights() {
				raritys = new ArcheryTargetRarity[currentRoundDef.targetWeights.Count];
				weights = new int[raritys.Length];

				for (int i = 0; i < raritys.Length; i++) {
					ArcheryTargetWeight weight = currentRoundDef.targetWeights[i];
					raritys[i] = weight.rarity;
					weights[i] = weight.weight;
				}

				ids = new int[currentRoundDef.idWeights.Count];
				idWeights = new int[currentRoundDef.idWeights.Count];

				for (int i = 0; i < currentRoundDef.idWeights.Count; i++) {
					ids[i] = currentRoundDef.idWeights[i].id;
					idWeights[i] = currentRoundDef.idWeights[i].weight;
				}
			}

			public void Tick(float dt) {
				// Spawns only outside transitions, below the quota and when Game.DecrementTimer
				// returns true; the timer is then reset.
				if (!info.inRoundTransition && spawnedTargets < currentRoundDef.spawnCount && Game.DecrementTimer(ref curSpawnTime, dt)) {
					curSpawnTime = currentRoundDef.spawnRate;
					SpawnRandTarget();
				}

				for (int i = targets.Count - 1; i > -1; i--) {
					Target curTarg = targets[i];
					curTarg.Tick(dt);

					if (curTarg.dead) {
						curTarg.Cleanup();
						targets.RemoveAt(i);
						// Only removing a regular target can end the round; bonus targets never
						// do.
						if (targets.Count == 0 && spawnedTargets == currentRoundDef.spawnCount) {
							dead = true;
						}
					}
				}

				for (int i = bonusTargets.Count - 1; i > -1; i--) {
					Target curTarg = bonusTargets[i];
					curTarg.Tick(dt);

					if (curTarg.dead) {
						curTarg.Cleanup();
						bonusTargets.RemoveAt(i);
					}
				}
			}

			public void ExplodeRemainingTargets() {
				for (int i = 0; i < targets.Count; i++) {
					targets[i].ExplodeTarget();
				}

				for (int i = 0; i < bonusTargets.Count; i++) {
					bonusTargets[i].ExplodeTarget();
				}
			}

			public void NewTarget(ArcheryTargetDef targetDef, Track track, bool bonusTarget = false) {
				Target target = new Target(targetDef, track);
				if (bonusTarget) {
					Audio.PlaySound(SoundFXType.MinigameBonus);
					bonusTargets.Add(target);
				} else {
					targets.Add(target);
				}

				// A highlight with zero time is skipped.
				if (targetDef.onShowHighlight.time > 0) {
					target.visual.tinySpriteMain.Highlight(targetDef.onShowHighlight);
				}

				if (targetDef.genEffectEmitter.genEffectTypes.Count > 0) {
					target.genEffectEmitter = targetDef.genEffectEmitter.Init(target.transform);
				}
			}

			/// <summary>
			/// Picks a def by id weights or by rarity weights, falling back to a random def of the
			/// chosen rarity (Basic when nothing else was set). It needs a track that allows that
			/// rarity. On failure spawnedTargets stays the same, so the next interval tries again.
			/// </summary>
			public void SpawnRandTarget() {
				ArcheryTargetRarity randomRarity = ArcheryTargetRarity.Basic;
				ArcheryTargetDef randomTargetDef = null;

				if (currentRoundDef.useIdWeights && idWeights.Length > 0) {
					int id = ids[Utils.Array.Weights(idWeights)];
					randomTargetDef = ArcheryDefs.GetTargetDef(id);
					if (randomTargetDef != null) {
						randomRarity = randomTargetDef.targetRarity;
					}
				} else if (!currentRoundDef.useIdWeights && weights.Length > 0) {
					randomRarity = raritys[Utils.Array.Weights(weights)];
					randomTargetDef = GetRandTargetDefOfRarity(randomRarity);
				}

				if (randomTargetDef == null) {
					randomTargetDef = GetRandTargetDefOfRarity(randomRarity);
				}

				Track randomTrack = GetRandomTrackOfRarity(randomRarity);

				if (randomTargetDef != null && randomTrack != null) {
					NewTarget(randomTargetDef, randomTrack);
					spawnedTargets++;
				}
			}

			/// <summary>
			/// Kills the visuals of both lists before clearing them.
			/// </summary>
			public void Cleanup() {
				for (int i = 0; i < targets.Count; i++) {
					targets[i].Cleanup();
				}

				targets.Clear();

				for (int i = 0; i < bonusTargets.Count; i++) {
					bonusTargets[i].Cleanup();
				}

				bonusTargets.Clear();
			}
		}
	}
}
