/*
 * Runs an in-world fishing session from static state: entering a nook, casting, handling catches
 * and escapes, rod durability and repair, lure stock, and restocking an emptied nook.
 * EnteringFishingNook is a coroutine that asks the server for the nook, spawns its fish, and then
 * passes the player through gates for restock, rod repair, lure choice and first-time instructions
 * before casting is enabled. Tick is meant to run every frame. It regenerates durability, updates
 * the fish and handles the press, drag and release cast input. CaughtFish, FledFish,
 * ReturnedBobber, NiceCast and NiceReel are entry points for reporting the outcome of a cast. The
 * private flags such as _lineCast, _casting, _rodBroken and _outtaFish are shared by all of these
 * paths and decide what the player may do next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	/// <summary>
	/// Holds all session state in static fields, so only one fishing session can exist at a time.
	/// Initialize and ResetState must run on entry so that values from an earlier nook are not
	/// carried over.
	/// </summary>
	public static class FishingManager
	{
		#region vars & accessors
		/// <summary>
		/// Durability, the equipped lure and the lure instances for the player. The code here both
		/// reads this and writes to it, and then sends it to the server in fishing requests.
		/// </summary>
		public static AnglerData anglerData;
		/// <summary>
		/// The live Fish objects in the current nook. They are added by PrepFishes and FishGodCR,
		/// and removed on catch, on escape or by ClearFish. TakeStock treats an empty list as an
		/// empty nook.
		/// </summary>
		public static List<Fish> fishies;
		/// <summary>
		/// Half extents of the nook area. BeginFishingAtNook sets this to half of the node's
		/// bounds, so RandomXYOffset receives a half size, while worldBounds doubles it back to the
		/// full size.
		/// </summary>
		public static Vector2 fishingBounds;
		public static Vector3 fishingLocation;
		public static Bounds effectBounds;
		public static Bounds worldBounds;
		public static Bounds castBounds;
		public static Vector3 worldBoundsCenterCache;
		/// <summary>
		/// Water current taken from the nook definition's currentX and currentY. It is passed to
		/// every ambience effect when the effects are created.
		/// </summary>
		public static Vector2 current;
		public static Bobber bobber;
		public static FishNookInstance currentNookInstance;
		/// <summary>
		/// True from the start of EnteringFishingNook until EndFishing. WaterContinue reads it so
		/// the ambient water loop stops when the session ends.
		/// </summary>
		public static bool fishing;
		/// <summary>
		/// Set by VisitNookResponse whether or not the request succeeded. On failure it is set
		/// after EndFishing, so the entry coroutine resumes, sees that fishing is false and stops.
		/// </summary>
		private static bool _nookReady = false;
		private static bool _readyToFish = false;
		/// <summary>
		/// Set only by PlayerInPosition and cleared by EndFishing. Every gate in the entry
		/// coroutine checks this flag, so leaving the nook partway through ends the waiting loops.
		/// </summary>
		private static bool _playerReady = false;
		private static bool _lineCast = false;
		private static bool _rodInUse = false;
		private static bool _rodBroken = false;
		private static bool _outtaFish = false;
		private static bool _noLureEquiped = false;
		/// <summary>
		/// Stays true until the first press that starts a cast, which stops the lure button's
		/// attention effect once.
		/// </summary>
		private static bool _firstCast = true;
		/// <summary>
		/// Part of the IsIdle check. ResetState is the only place in this code that clears it.
		/// </summary>
		private static bool _toldToLeave = false;
		private static bool _firstTimeFishing = false;
		private static bool _celebratingCatch = false;
		public static PopupCaughtAFish popupCaughtAFish;
		/// <summary>
		/// The Vector2 casts mean these label offsets always have z = 0.
		/// </summary>
		public static Vector3 greatCastLabelOffset = (Vector2)new Vector2(0, 0.75f);
		public static Vector3 aceTimingLabelOffset = (Vector2)new Vector2(0, 1.25f);
		public static Vector3 rodDamageOffset = new Vector3(0, -0.45f);
		public static Vector3 fishingRodPosition = new Vector3(-0.03f, 0.3f);
		/// <summary>
		/// The rod's maximum durability for its current upgrade level, set in Initialize. Every
		/// durability ratio and repair clamp divides by this value or caps at it.
		/// </summary>
		public static float MaxRodDurability { get { return maxRodDurability; } }
		public static float maxRodDurability;
		private static Vector2 _castStartPoint;
		/// <summary>
		/// Cast curve. A is the rod tip, C is the landing point chosen by dragging, and B is the
		/// raised control point that gives the arc its height.
		/// </summary>
		private static Bezier2 _castArc;
		private static Transform _castIndicator_T;
		private static CastIndicator _castIndicator;
		private static FishingRod _rod;
		private static Transform _rod_T;
		private static List<FishInstance> _caughtFish;
		private static List<FishInstance> _fledFish;
		private static List<FishAmbienceEffectInst> _ambience;
		private static FishNookDef _curNookDef;
		private static FishingNookNC _fishingNookNC;
		private static FishingBehaviorData _data;
		private static CmpColorChangingTrackingBar _tensionBar;
		private static float _idleTimer = 0f;
		private static LureDef _currentLureDef;
		private static LureInstance _currentLureInst;
		/// <summary>
		/// Straight-line distance from the rod tip to the landing point, recalculated while
		/// dragging. It sets how tall the cast arc is.
		/// </summary>
		private static float _totalCastDistance;
		const float FISH_TOO_FAR_OFFSET = 0.5f;
		private static bool _casting;
		/// <summary>
		/// The target durability that a repair animation fills toward. RodRepairLoop also uses it
		/// to keep the repair sound looping until the target is reached.
		/// </summary>
		private static float _rodRecoverAmount;
		private static bool _rodRecovering;
		private static float _waterVolume;
		private static bool _castingEnabled;
		/// <summary>
		/// Time passed to the repair popup. DamageRod sets it when a line break leaves the rod too
		/// weak to cast, and Cast and ResetState clear it.
		/// </summary>
		private static float _repairWaitTime = 0f;
		/// <summary>
		/// Unix time in seconds when the next passive durability refill is due. VisitNookResponse
		/// sets it and Tick moves it forward one interval at a time. FillFishyRequestData subtracts
		/// one interval from it to report when the last refill happened.
		/// </summary>
		private static int _nextRepair = 0;
		
		/// <summary>
		/// Unlike DurabilityPercent, this ratio is not clamped, so it can go above 1 if durability
		/// exceeds the maximum.
		/// </summary>
		public static float RodDurabilityPercent { get { return anglerData.rodDurability / maxRodDurability; } }
		public static bool fishGodCometh;
		#endregion
		#region In-World Fishing
		public static LureInstance GetCurrentLureInst()
		{
			return _currentLureInst;
		}
		/// <summary>
		/// Runs once per nook entry from EnteringFishingNook, before the visit request goes out.
		/// maxRodDurability must be set here because VisitNookResponse clamps the offline repair to
		/// it.
		/// </summary>
		private static void Initialize()
		{
			ResetState();
			_data = Game.def.fishingBehavior;

			// The tension bar is created only once and then reused on later entries, because the
			// static field keeps it alive.
			if(_tensionBar == null)
			{
				_tensionBar = CmpColorChangingTrackingBar.Spawn(ScreenHUD.instance.FishTensionContainer_T);
				_tensionBar.SetContent(_data.tensionOkay, _data.tensionCritical);
			}
			_caughtFish = new List<FishInstance>();
			_fledFish = new List<FishInstance>();
			fishies = new List<Fish>();
			// This call can also reset durability and give the player a default lure when no rod
			// key item is owned.
			RodUpgradeDef upgradeLevel = GetRodUpgradeLevel();
			maxRodDurability = upgradeLevel.durability;
			_castArc = new Bezier2(Vector3.zero, Vector3.zero, Vector3.zero);
			ScreenHUD.instance.FishDistance_UILabel.alpha = _data.distanceLabelAlpha;

        }
		public static void UpdateRodTension(float percent)
		{
			_tensionBar.SetPercent(percent);
		}
		public static int NextRepairTimeStamp
		{
			get { return _nextRepair; }
		}

        /// <summary>
        /// Returns the rod upgrade that matches the best fishing rod key item the player owns. If
        /// the player owns no rod, it falls back to the wooden rod and also sets up a starting
        /// state: full wooden-rod durability, the default lure equipped, and one of that lure added
        /// to the inventory.
        /// </summary>
        public static RodUpgradeDef GetRodUpgradeLevel()
		{
			KeyItemInst bestKi = PlayerManager.keyItems.BestItemInCategory(KeyItemCategory.FishingRod);
			if(bestKi != null)
			{
				return DefManager.GetRodUpgradeByKeyItem((KeyItemTypes)bestKi.keyItemId);
			}
			RodUpgradeDef defaultDef = DefManager.GetRodUpgradeByKeyItem(KeyItemTypes.WoodenRod);
			anglerData.rodDurability = defaultDef.durability;
			anglerData.equippedLureId = DefManager.fishingDefFile.defaultLureDefId;
			LureDef def = DefManager.fishingDefFile.GetLureDefById(anglerData.equippedLureId);
			ItemInst item = new ItemInst();
			item.itemDefId = def.itemDefId;
			item.count = 1;
			PlayerManager.AddItems(item, true, false, false);
			anglerData.equippedLureInstance = new LureInstance(item, def);
			anglerData.RefreshLureInstances();
			return DefManager.GetRodUpgradeByKeyItem(KeyItemTypes.WoodenRod);
		}
		/// <summary>
		/// Clears the per-session flags but not fishGodCometh, _firstCast or the fish lists.
		/// EndFishing calls ClearFish along with this, and _firstCast is reset by
		/// EnteringFishingNook.
		/// </summary>
		public static void ResetState()
		{
			_casting = false;
			_nookReady = false;
			_readyToFish = false;
			_playerReady = false;
			_lineCast = false;
			_rodBroken = false;
			_outtaFish = false;
			_noLureEquiped = false;
			_rodInUse = false;
			_toldToLeave = false;
			_rodRecovering = false;
			_celebratingCatch = false;
			_repairWaitTime = 0;
        }
		/// <summary>
		/// Entry sequence for a nook. It waits for the HUD, starts the audio, sends the visit
		/// request and waits for its reply, then spawns the nook's fish. After that it waits for
		/// the player to reach position, and then passes through each blocking step in order:
		/// restocking if the nook is empty, repair if the rod is broken, lure choice if no lure is
		/// equipped, and first-time instructions. Casting is enabled only after all of these steps.
		/// </summary>
		public static IEnumerator EnteringFishingNook(FishNookDef def)
		{
			while(ScreenHUD.instance == null)
			{
				//sometimes this hits before the scenehud exists.
				yield return null;
			}
			// A player without the Fishing key item counts as fishing for the first time, which
			// shows the instructions popup later in this sequence.
			_firstTimeFishing = !PlayerManager.keyItems.HasKeyItem((int)KeyItemTypes.Fishing);
			_firstCast = true;
			fishing = true;
			Game.playerCanUseInput = false;
			// The water sound starts silent. Its volume callback reads _waterVolume, which rises
			// in the wait loop below until it reaches the nook's waterVolume.
			_waterVolume = 0f;
			Audio.PlaySound(SoundFXType.FishingAmbientWater, continueFunc: WaterContinue, volumeFunc: WaterVolume);
			Audio.PlayMusic(MusicType.Fishing);
			_curNookDef = def;
			Initialize();
			// Always uses the first fishing spot on the player's current node, regardless of which
			// def was passed in.
			FishingNookNC nookNC = Game.player.onSection.currentNode.fishingSpots[0];
			VisitNookRequest r = new VisitNookRequest()
			{
				function = "FishingService.UpdateVisitedNook",
				nookId = _curNookDef.id
			};
			ServerManager.SendRequest(r, VisitNookResponse);
			while(!_nookReady)
			{
				yield return null;
			}
			// A failed visit response calls EndFishing, which clears fishing, so the rest of entry
			// is skipped.
			if(!fishing)
			{
				yield break;
			}
			BeginFishingAtNook(nookNC);
			while(!_playerReady)
			{
				if(Game.NotPaused())
				{
					// The volume grows only while the game is not paused. For example, with a rate
					// of 0.5 per second and a cap of 0.8, it reaches the cap after 1.6 seconds.
					_waterVolume = Mathf.Min(_curNookDef.waterVolume, _waterVolume + _data.waterVolumeIncreaseRate * Time.deltaTime);
				}
				yield return null;
			}
			fishGodCometh = false;
			TakeStock();
			if(_outtaFish)
			{
				// Setting fishGodCometh here keeps IsIdle false while the restock prompt is on
				// screen, so Tick does not bring up a second prompt.
				fishGodCometh = true;
			}
			ShowRestockPrompt();
			// This waits until a restock finishes, which means FishGodCR clears both flags, or
			// until the player leaves. A failed restock clears only fishGodCometh, so the wait
			// continues while _outtaFish is still set.
			while((_outtaFish||fishGodCometh) && _playerReady)
			{
				yield return null;
			}
			if(_playerReady)
			{
				_rodBroken = CheckRodDurabilityBroken();
				ShowRepairPromptCheck(false);
				while(_rodBroken && _playerReady)
				{
					yield return null;
				}
			}
			if(_playerReady)
			{
				CheckLures();
				// The lure popup is shown again on any frame where it is not already open for
				// picking. Unlike the other gates, this loop does not check _playerReady.
				while(_noLureEquiped)
				{
					if(!PopupLureInventory.pickingLure)
					{
						UI.ShowPopup(UISubType.PopupLureInventory);
					}
					yield return null;
				}
			}
			if(_firstTimeFishing)
			{
				_firstTimeFishing = false;
				UI.ShowPopup(UISubType.PopupFishingInstructions);
				PopupFishingInstructions.showing = true;
				while(PopupFishingInstructions.showing)
				{
					yield return null;
				}
			}
			if(_playerReady)
			{
				ScreenHUD.instance.FishingNookEntered(currentNookInstance);
				yield return ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls | ScreenHUD.HUDElementType.FishingNookInfo | ScreenHUD.HUDElementType.FishingControl);
				_rod_T.position = Game.player.transform.position + fishingRodPosition;
				_rod_T.SetActive(true);
				ScreenHUD.instance.SetFishControl(FishControlState.Leave);
				ScreenHUD.instance.ShowTapToCast(true, false);
				ScreenHUD.instance.lureButton.PlaySuperReadyLoop();
				_castingEnabled = true;
			}
			
		}
		/// <summary>
		/// Spawns the cast indicator, bobber and rod from pools the first time only, because bobber
		/// is static and stays set afterward. It then rebuilds the nook geometry from the fishing
		/// node, spawns the nook's fish, marks the session ready for Tick, and creates one ambience
		/// effect per ambience def.
		/// </summary>
		public static void BeginFishingAtNook(FishingNookNC fishingNC)
		{
			if(bobber == null)
			{
				_castIndicator = ObjectPooling.Spawn(Game.def.fishingBehavior.castIndicatorPrefab, Vector3.zero, Quaternion.identity);
				_castIndicator_T = _castIndicator.CastIndicator_T;
				bobber = ObjectPooling.Spawn(Game.def.fishingBehavior.bobberPrefab, Vector3.zero, Quaternion.identity);
				bobber.SetActive(false);
				_castIndicator_T.SetActive(false);
				_rod = ObjectPooling.Spawn(Game.def.fishingBehavior.fishingRodPrefab, fishingRodPosition, Quaternion.identity);
				_rod_T = _rod.transform;
				_rod.SetActive(false);
				bobber.RodReference(_rod);
			}
			current = new Vector2(_curNookDef.currentX, _curNookDef.currentY);
			bobber.SetContent();
			_fishingNookNC = fishingNC;
			// The cast to Vector2 removes z, so fishingLocation and all the bounds built from it
			// sit at z = 0.
			fishingLocation = (Vector2)(fishingNC.WorldPos + (Vector3)fishingNC.offset);
			fishingBounds = fishingNC.bounds * 0.5f;
			effectBounds = new Bounds(fishingLocation, (Vector3)fishingNC.effectBounds);
			// The Bounds constructor takes a full size, so the half extents are doubled back. For
			// example, a node bounds of (6, 4) gives fishingBounds (3, 2) and a world box 6 by 4
			// centred on the nook.
			worldBounds = new Bounds(fishingLocation, fishingBounds * 2);
			worldBoundsCenterCache = worldBounds.center;
			PrepFishes();
			_readyToFish = true;
			_ambience = new List<FishAmbienceEffectInst>();
			anglerData.RefreshLureInstances();
			for(int i = 0; i < _curNookDef.ambienceDef.Length; i++)
			{
				_ambience.Add(new FishAmbienceEffectInst(_curNookDef.ambienceDef[i], current));
			}
		}
		private static void PrepFishes()
		{
			// Relies on currentNookInstance already being set by a successful VisitNookResponse.
			for(int i = 0; i < currentNookInstance.existingFish.Length; i++)
			{
				Fish newFish = Fish.SpawnFish(currentNookInstance.existingFish[i]);
				newFish.SetContent(false);
				fishies.Add(newFish);
			}
		}
		/// <summary>
		/// Stops casting and input right away. The cleanup, which despawns the fish, resets the
		/// flags and sends the session's catches to the server, runs either inside a circle wipe
		/// followed by a warp back (or ending the game), or after _data.quitDelay when no exit is
		/// needed.
		/// </summary>
		public static void EndFishing(bool exitNeeded = true)
		{
			fishing = false;
			ScreenHUD.instance.SetFishControl(FishControlState.Disabled);
			ScreenHUD.instance.ShowTapToCast(false, true);
			_readyToFish = false;
			_castingEnabled = false;
			_playerReady = false;
			if(_rod_T != null)
			{
				_rod_T.SetActive(false);
			}
			if(bobber != null)
			{
				bobber.FinishWithoutPullin();
			}
			
			if(exitNeeded)
			{
				Game.StartCR(ScreenHUD.instance.CircleWipeFullCR(delegate
				{
					ClearFish();
					ResetState();
					SubmitFishyRequest();
					// Without a node to return to, the session ends through Game.EndGame instead
					// of a warp.
					if(Game.nodeToWarpBackTo != null)
					{
						Game.WarpToNode(Game.nodeToWarpBackTo, true, true);
						Game.nodeToWarpBackTo = null;
						ScreenHUD.instance.InitiateScreenTransition(ScreenHUD.HUDScreenTransitions.LevelBegin);
					}
					else
					{
						Game.EndGame(BattleSessionEndType.Unknown, false, UISubType.None, true);
					}
				}, false));
			}
			else
			{
				Game.DelayedFunction(delegate
				{
					ClearFish();
					ResetState();
					SubmitFishyRequest();
				}, _data.quitDelay);
			}
		}
		public static void ClearFish()
		{
			// Iterates backward so that RemoveAt does not shift entries that have not been visited
			// yet.
			for(int i = fishies.Count - 1; i >= 0; i--)
			{
				ObjectPooling.Despawn(fishies[i]);
				fishies.RemoveAt(i);
			}
		}
		public static void PlayerInPosition()
		{
			_playerReady = true;
			CameraController.SetState(CameraState.PlayerFishing);
		}
		public static Vector3 RandomLocationWithinCurrentFishingNook()
		{
			return fishingLocation.RandomXYOffset(fishingBounds);
		}
		/// <summary>
		/// True only when no cast is being aimed or is out, no leave, catch or restock sequence is
		/// running, and no popup is showing. Tick uses it to decide whether to show prompts and
		/// whether a new press may start a cast.
		/// </summary>
		public static bool IsIdle()
		{
			return !_lineCast && !_casting && !_toldToLeave && !_celebratingCatch && !fishGodCometh && UI.activePopup == null && !PopupGemsAdOrLeave.onScreen;
		}
		public static bool PointWithinNook(Vector3 point)
		{
			return worldBounds.Contains(point);
		}
		private static void AmbienceTick(float dt)
		{
			for(int i = 0; i < _ambience.Count; i++)
			{
				_ambience[i].Tick(dt);
			}
		}
		/// <summary>
		/// Does nothing until BeginFishingAtNook sets _readyToFish. After that, durability
		/// regeneration, ambience and fish updates run every call. Cast input and prompts also need
		/// the player to be in position and casting to be enabled. A prompt for a missing lure, an
		/// empty nook or a broken rod ends the tick early while idle.
		/// </summary>
		public static void Tick(float dt)
		{
			if(!_readyToFish)
			{
				return;
			}

			// Adds at most one refill per call. If several intervals were missed, the timestamp
			// catches up one interval per tick.
			if (_nextRepair < ServerManager.CurrentUnixTime)
            {
				anglerData.rodDurability = Mathf.Min(maxRodDurability, anglerData.rodDurability + DefManager.fishingDefFile.durabilityReplenish);
				_nextRepair += DefManager.fishingDefFile.durabilityReplenishIntervalSeconds;
            }
			
			UpdateRodDurability();
			AmbienceTick(dt);
			for(int i = 0; i < fishies.Count; i++)
			{
				fishies[i].Tick(dt);
			}
			if (!_playerReady||!_castingEnabled)
			{
				return;
			}
			bool idle = IsIdle();
			if(idle)
			{
				// Only the first matching prompt is shown, in this order: restock, then repair,
				// then lure picker.
				if(_noLureEquiped||_outtaFish||_rodBroken)
				{
					
					if(_outtaFish)
					{
						ShowRestockPrompt();
					}
					else if(_rodBroken)
					{
						ShowRepairPromptCheck();
					}
					else if(_noLureEquiped)
					{
						UI.ShowPopup(UISubType.PopupLureInventory);
					}
					return;
				}
			}
			if (idle)
			{
				// When Game.DecrementTimer returns true, the tap-to-cast hint comes back. Any
				// non-idle frame resets the timer to _data.tapToCastPrompt.
				if (Game.DecrementTimer(ref _idleTimer, dt))
				{
					ScreenHUD.instance.ShowTapToCast(true, false);
				}
			}
			else
			{
				_idleTimer = _data.tapToCastPrompt;
			}
			bool didClickUi = ScreenHUD.DidClickUiElement();
			
			// While the button is held, the landing point is set opposite to the drag, like
			// pulling back a slingshot. For example, with maxCastSlideRadius 2 and maxCastDistance
			// 8, a 1-unit drag to the left gives percent 0.5 and a target 4 units to the right of
			// the press point. The target is then clamped into the nook.
			if (_casting && Input.GetMouseButton(0))
			{
				Vector2 mp = CameraController.mainCam.ScreenToWorldPoint(Input.mousePosition);
				Vector2 arcDir = _castStartPoint - mp;
				arcDir.Normalize();
				float ssmd = Vector2.Distance(mp, _castStartPoint);
				ssmd = Mathf.Min(ssmd, _data.maxCastSlideRadius);
				float percent = ssmd / _data.maxCastSlideRadius;
				_castArc.C = _castStartPoint + arcDir * (percent * _data.maxCastDistance);
				_castArc.C = worldBounds.ClampedPositionInBounds(_castArc.C);
				_totalCastDistance = Vector2.Distance(_castArc.C, _rod.CastPoint());
				// The arc height grows with distance but never drops below bobberArcMinY. B sits
				// that far above the midpoint between the rod tip and the landing point.
				float height = Mathf.Max(_data.bobberArcMinY, _totalCastDistance * _data.bobberDistanceToArcRatio);
				_castArc.B = (_rod.CastPoint()+_castArc.C) * 0.5f + (Vector3.up * height);
				
				_castIndicator_T.position = _castArc.C;
				_castIndicator.RenderBezier(_castArc, _data.bobberArcIterations);
			}
			else if (_casting)
			{
				_casting = false;
				_castIndicator_T.SetActive(false);
				_rod.Cast(delegate
				{
					Cast();
					_rod.DoneCasting();
				});
			}
			// A new cast needs a fresh press that does not hit a HUD element, while nothing is
			// cast or in use and the manager is idle. All three arc points start at the rod tip,
			// so the indicator begins collapsed.
			if(!_casting && !_lineCast && !_rodInUse && idle)
			{
				if(Input.GetMouseButtonDown(0) && !didClickUi)
				{
					_rodInUse = true;
					_casting = true;
					ScreenHUD.instance.ShowTapToCast(false, false);
					if(_firstCast)
					{
						_firstCast = false;
						ScreenHUD.instance.lureButton.StopSuperActiveEffect();
					}
					ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls | ScreenHUD.HUDElementType.FishingControl);
					ScreenHUD.instance.SetFishControl(FishControlState.Disabled);
					_castStartPoint = CameraController.mainCam.ScreenToWorldPoint(Input.mousePosition);
					_castArc.A = _rod.CastPoint();
					_castArc.B = _castArc.A;
					_castArc.C = _castArc.A;
					_castIndicator_T.position = _castArc.A;
					_castIndicator_T.SetActive(true);
					_castIndicator.RenderBezier(_castArc, _data.bobberArcIterations);
				}
			}
			else if(_lineCast)
			{
				bobber.Tick(dt);
			}
			// The fishGodCometh check keeps the idle pose from replacing the restock sequence's
			// animations.
			if(!_lineCast && !_celebratingCatch && _playerReady && !_rodRecovering && !fishGodCometh)//this last in case it was busted
			{
				Game.player.PlayAnimation(PlayerAnimations.fishing_idle.ToString());
			}
		}
		public static float WaterVolume()
		{
			return _waterVolume;
		}
		public static bool WaterContinue(float t)
		{
			return fishing;
		}
		public static void StartleCheck()
		{
			for(int i = 0; i < fishies.Count; i++)
			{
				fishies[i].StartleCheck();
			}
		}
		public static void RecheckLurePreference()
		{
			for(int i = 0; i < fishies.Count; i++)
			{
				fishies[i].RecheckBobberLurePreference();
			}
		}
		/// <summary>
		/// Handles a landed fish. The lure is used up, the fish's score is reported as quest
		/// progress for this nook, and the fish is moved into the caught list that is sent to the
		/// server later. A hidden loot droplet is created and shown by GotAFishCR once the struggle
		/// ends.
		/// </summary>
		public static void CaughtFish(Fish thisGuy)
		{
			ScreenHUD.instance.SetFishControl(FishControlState.Disabled);
			LostLure();
			QuestManager.AddQuestProgress(TaskType.FishingScore, defId: currentNookInstance.id, count: thisGuy.basedFish.CalculateScore(), increment: false);
			_caughtFish.Add(thisGuy.basedFish);
			fishies.Remove(thisGuy);
			LootDroplet dropGuy = Game.CreateGenericDroplet(Game.player.transform.position, thisGuy, LootItemTypes.fishDroplet, -1, false);
			dropGuy.SetActive(false);
			Game.StartCR(GotAFishCR(dropGuy));
			Audio.PlaySound(SoundFXType.UIClapping);
			TakeStock();
		}
		/// <summary>
		/// Records an escaped fish so it is reported to the server and removed from the nook. The
		/// "got away" label appears only for flee reasons after LineBroke in the enum order.
		/// FishGod escapes skip the sad sound because the restock sequence causes them.
		/// </summary>
		public static void FledFish(Fish thisGuy)
		{
			Vector3 pos = thisGuy.transform.position;
			if(thisGuy.fledReason == FleeingReason.TooFar)
			{
				pos = (Vector3)Game.player.HeadPos + new Vector3(0, FISH_TOO_FAR_OFFSET);
			}
			// For TooFar escapes, the label is placed above the player's head instead of at the
			// fish.
			if(thisGuy.fledReason > FleeingReason.LineBroke)
			{
				Game.CreateBuffLabel(pos, LocalizationManager.GetText("ui_fishing_gotaway"), UIInGameLabelType.Missed);
			}
			_fledFish.Add(thisGuy.basedFish);
			fishies.Remove(thisGuy);
			TakeStock();
			if(thisGuy.fledReason == FleeingReason.FishGod)
			{
				return;
			}
			if(Utils.Random.Bool())
			{
				Audio.PlaySound(SoundFXType.BattleSadAww);
			}
			else
			{
				Audio.PlaySound(SoundFXType.BattleSadTrombone);
			}
		}
		/// <summary>
		/// Each flag on the bobber limits its label and sound to one time per cast.
		/// </summary>
		public static void NiceCast()
		{
			if(!bobber.niceCast)
			{
				bobber.niceCast = true;
				Audio.PlaySound(SoundFXType.FishingGreatCast);
				Game.CreateBuffLabel(bobber.transform.position + greatCastLabelOffset, LocalizationManager.GetText("ui_fishing_great_cast"), UIInGameLabelType.Block);
			}
		}
		public static void NiceReel()
		{
			if(!bobber.niceReel)
			{
				bobber.niceReel = true;
				Audio.PlaySound(SoundFXType.FishingAceTiming);
				Game.CreateBuffLabel(bobber.transform.position + aceTimingLabelOffset, LocalizationManager.GetText("ui_fishing_ace_timing"), UIInGameLabelType.Block);
			}
		}
		/// <summary>
		/// Frees the rod for another cast. The HUD controls are restored here only if the
		/// caught-fish popup is not open, and CaughtFishPopupCallback restores them otherwise.
		/// </summary>
		public static void ReturnedBobber()
		{
			_tensionBar.SetPercent(0f);
			_lineCast = false;
			_rodInUse = false;
			if(!PopupCaughtAFish.admiringCatch)
			{
				ScreenHUD.instance.SetFishControl(FishControlState.Leave);
				ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls | ScreenHUD.HUDElementType.FishingControl | ScreenHUD.HUDElementType.FishingHUDButtons);
			}
		}
		public static void Cast()
		{
			_repairWaitTime = 0;
			_lineCast = true;
			// Each cast costs _data.castDamage durability, which is also the threshold that
			// CheckRodDurabilityBroken tests against.
			DamageRod(_data.castDamage);
			bobber.CastToPoint(_castArc);
		}
		/// <summary>
		/// Shows the loss as a label and lowers durability, with a floor of 0. After a line break
		/// that leaves durability at or below one cast's cost, the repair popup gets a wait time of
		/// brokeLineDelayedRodRepair.
		/// </summary>
		public static void DamageRod(float amnt, bool fromLineBreak = false)
		{
			FXManager.FXLabel uiHit = Game.CreateBuffLabel(Game.player.transform.position + rodDamageOffset, "-" + amnt.ToString(), UIInGameLabelType.Normal);
			uiHit.Label.depth = 70;
			anglerData.rodDurability -= amnt;
			anglerData.rodDurability = Mathf.Max(anglerData.rodDurability, 0);
			if (fromLineBreak)
            {
				if(anglerData.rodDurability <= _data.castDamage)
                {
					//if rod broke set time until repair needed
					_repairWaitTime = _data.brokeLineDelayedRodRepair;
                }
            }
				
		}
		/// <summary>
		/// The rod counts as broken when it cannot pay for another cast. For example, with
		/// castDamage 5, durability 4 is broken and 5 is not.
		/// </summary>
		public static bool CheckRodDurabilityBroken()
		{
			return anglerData.rodDurability < _data.castDamage;
		}
		/// <summary>
		/// Does nothing while a repair is animating, unless forced. The fraction passed to the
		/// popup is clamped to between 0 and 1.
		/// </summary>
		public static void ShowRepairPromptCheck(bool showControls = true, bool force = false)
		{
			if((_rodBroken && !_rodRecovering) || force)
			{
				_rod_T.SetActive(false);
				float p = Mathf.Clamp01(anglerData.rodDurability / maxRodDurability);
				UI.ShowGemAdOrLeaveNookPopup(GemsAdOrLeaveRequestType.RepairRod, force, p, _repairWaitTime);
				if(showControls)
				{
					ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls);
					ScreenHUD.instance.SetFishControl(FishControlState.Disabled);
				}
				MetricManager.Submit(MetricType.FishingRodRepairShown);
			}
		}
		/// <summary>
		/// Updates the broken flag and the HUD durability bar together, so they stay in step every
		/// tick and every repair frame.
		/// </summary>
		private static void UpdateRodDurability(bool immediate = false)
		{
			_rodBroken = CheckRodDurabilityBroken();
			ScreenHUD.instance.UpdateRodDurability(anglerData.rodDurability, maxRodDurability, immediate);
		}
		/// <summary>
		/// The default lure is never used up. Other lures lose one per catch. A count of zero or
		/// less makes CheckLures delete the item and equip the default lure. The dirty flag
		/// includes this lure in the next server request.
		/// </summary>
		public static void LostLure()
		{
			LureInstance curLure = anglerData.equippedLureInstance;
			if(curLure.defId != DefManager.fishingDefFile.defaultLureDefId)
			{
				curLure.lureCount--;
			}
			curLure.dirty = true;
			if(curLure.lureCount <= 0)
			{
				CheckLures();
			}
			else
			{
				UpdateLureCount();
            }
		}
		/// <summary>
		/// This only sets _outtaFish. Clearing it happens in RestockResponse and FishGodCR.
		/// </summary>
		public static void TakeStock()
		{
			if(fishies.Count == 0)
			{
				_outtaFish = true;
			}
		}
		public static void ShowRestockPrompt(bool force = false)
		{
			if(_outtaFish || force)
            {
				UI.ShowGemAdOrLeaveNookPopup(GemsAdOrLeaveRequestType.RestockNook, force);
				ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls);
				ScreenHUD.instance.SetFishControl(FishControlState.Disabled);
			}
			
		}
		public static void ShowLeaderBoard()
		{
			int nookId = -1;
			if(_curNookDef != null)
			{
				nookId = _curNookDef.id;
			}
			UI.ShowLeaderboardPopup(LeaderboardType.Fishing, nookId, LeaderboardTimeframe.Overall);
		}
		public static void ReturnMusicFromFight()
		{
			Audio.PlayMusic(MusicType.Fishing, true, _data.fadeBackFromFightDuration);
		}
		/// <summary>
		/// Waits for the length returned by PlaySound for the fanfare effect, then plays the
		/// victory music once without looping.
		/// </summary>
		public static IEnumerator Victory()
		{
			Audio.StopMusic();
			yield return new WaitForSeconds(Audio.PlaySound(SoundFXType.BattleVictoryFanfare));
			Audio.PlayMusic(MusicType.VictoryFanfare, loops: false);
		}
		/// <summary>
		/// Runs the catch celebration and keeps IsIdle false while it runs. It waits for the
		/// bobber's bite to end, shows the droplet for the player to collect, and then keeps
		/// playing cheer animations until CaughtFishPopupCallback clears popupCaughtAFish. If that
		/// callback never runs, this loop does not end.
		/// </summary>
		public static IEnumerator GotAFishCR(LootDroplet thisGuy)
		{
			_celebratingCatch = true;
			while(bobber.bite)
			{
				//finish struggle
				yield return null;
            }
			_rod.SetActive(false);
			thisGuy.SetActive(true);
			thisGuy.HandlePlayerGotDroplet(Game.player);
			Game.StartCR(Victory());
			Game.player.PlayAnimation("item_cheer_start");
			while(thisGuy.gameObject.activeInHierarchy)
			{
				Game.player.PlayAnimation("class_change");
				yield return null;
            }
			yield return new WaitForSeconds(1f);
			while(popupCaughtAFish != null)
            {
				Game.player.PlayCheerAnimation();
				yield return null;
            }
		}
		public static void CaughtFishPopupCallback()
		{
			_rod.SetActive(true);
			_celebratingCatch = false;
			ReturnMusicFromFight();
			popupCaughtAFish = null;
			ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls | ScreenHUD.HUDElementType.FishingControl | ScreenHUD.HUDElementType.FishingHUDButtons);
		}
		/// <summary>
		/// On success, this stores the nook and angler data and works out when the next passive
		/// refill is due, plus how much was refilled while away. On failure it ends the session.
		/// _nookReady is set either way so the entry coroutine can continue.
		/// </summary>
		private static void VisitNookResponse(string responseJSON)
		{
			VisitNookResponse response = JsonUtility.FromJson<VisitNookResponse>(responseJSON);
			if(response.success)
			{
				currentNookInstance = response.nookInstance;
				anglerData.UpdateAnglerData(response.anglerData);
				anglerData.SetNookData(response.nookInstance);
				if (anglerData.lastRodRepairTickUnixTimestamp > 0)
                {
					// Lines the timer up with the server's refill cycle. For example, with an
					// interval of 600, now 10000 and a last tick at 9000, 1000 % 600 is 400, so
					// the next refill is at 10200, which is two intervals after the last tick.
					_nextRepair = ServerManager.CurrentUnixTime + DefManager.fishingDefFile.durabilityReplenishIntervalSeconds - ((ServerManager.CurrentUnixTime - anglerData.lastRodRepairTickUnixTimestamp) % (DefManager.fishingDefFile.durabilityReplenishIntervalSeconds));
                }
				else
                {
					//if this happens in err
					_nextRepair = ServerManager.CurrentUnixTime + DefManager.fishingDefFile.durabilityReplenishIntervalSeconds;
				}
				
				// Grants one refill for each full interval since the last tick, capped at the
				// maximum. In the example above, floor(1000 / 600) gives 1 refill.
				int timeInterval = Mathf.FloorToInt((float)ServerManager.GetTimeSpanFrom(anglerData.lastRodRepairTickUnixTimestamp).TotalSeconds / (float)DefManager.fishingDefFile.durabilityReplenishIntervalSeconds);
				float repairamount = timeInterval * DefManager.fishingDefFile.durabilityReplenish;
				anglerData.rodDurability = Mathf.Min(maxRodDurability, repairamount + anglerData.rodDurability);
			}
			else
			{
				EndFishing();
			}
			_nookReady = true;
		}
		/// <summary>
		/// Sends the session's caught fish, escaped fish and changed lures to the server. The
		/// FishyRequest.inRequest flag drops a second call while one is pending, and
		/// ReceiveFishyResponse clears that flag whether or not the request succeeded.
		/// </summary>
		public static void SubmitFishyRequest()
		{
			if(FishyRequest.inRequest == true)
			{
				return;
			}
			FishyRequest.inRequest = true;
			FishyRequest fr = new FishyRequest()
			{
				function = "FishingService.FishingDataUpdate",
			};
			FillFishyRequestData(fr);
			ServerManager.SendRequest(fr, ReceiveFishyResponse);
		}
		public static void ReceiveFishyResponse(string responseJSON)
		{
			FishyRequest.inRequest = false;
			FishyResponse fr = JsonUtility.FromJson<FishyResponse>(responseJSON);
			if(fr.success)
			{
				anglerData.UpdateAnglerData(fr.anglerData);
				fr.AddNewFishItemInsts();
				PlayerManager.keyItems.AddKeyItem(fr.newKeyItemInst);
				QuestManager.AddQuestProgress(TaskType.FishingScore, defId: -1, count: anglerData.FishScore(), increment: false);
			}
		}

		/// <summary>
		/// Sets fishGodCometh before the request goes out so that IsIdle stays false while waiting.
		/// RestockResponse clears it on failure, and FishGodCR clears it on success.
		/// </summary>
		public static void RestockRequest(bool forGems)
		{
			if(inServerRequest)
			{
				return;
			}
			fishGodCometh = true;
			RestockNookRequest rst = new RestockNookRequest()
			{
				function = "FishingService.RestockNookRequest",
				forGems = forGems
			};
			FillFishyRequestData(rst);
			inServerRequest = true;
			ServerManager.SendRequest(rst, RestockResponse);
		}
		/// <summary>
		/// Shared by the restock and repair requests, so only one of the two can be pending. Each
		/// response handler clears it.
		/// </summary>
		public static bool inServerRequest;
		public static void RepairRodRequest(bool forGems)
		{
			if(inServerRequest)
			{
				return;
			}
			RepairRodRequest rrr = new RepairRodRequest()
			{
				forGems = forGems,
				function = "FishingService.RepairRod"
			};
			FillFishyRequestData(rrr);
			inServerRequest = true;
			ServerManager.SendRequest(rrr, RepairRodResponse);
		}
		/// <summary>
		/// The popup is closed, the flag is cleared and the controls are restored even when the
		/// request fails. Only a successful response starts the repair animation and records
		/// whether gems or an ad paid for it.
		/// </summary>
		public static void RepairRodResponse(string responseJSON)
		{
			RepairRodResponse fr = JsonUtility.FromJson<RepairRodResponse>(responseJSON);
			if(fr.success)
			{
				fr.AddNewFishItemInsts();
				if(fr.forGems)
				{
					PlayerManager.SetGemsFromServer(fr.newGemBalance, true);
					MetricManager.Submit(MetricType.FishingRodRepairGems);
				}
                else
                {
					MetricManager.Submit(MetricType.FishingRodRepairAd);
				}
				Game.StartCR(RodRepairCR(fr.anglerData));
			}
			inServerRequest = false;
			if(PopupGemsAdOrLeave.instance != null)
			{
				PopupGemsAdOrLeave.instance.Close();
			}
			ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls | ScreenHUD.HUDElementType.FishingControl | ScreenHUD.HUDElementType.FishingHUDButtons);
			ScreenHUD.instance.SetFishControl(FishControlState.Leave);
		}
		private static float DurabilityPercent()
		{
			return Mathf.Clamp01(anglerData.rodDurability / maxRodDurability);
		}
		/// <summary>
		/// Waits for the popup to close, then raises durability each frame toward the server value.
		/// For example, a max of 100 and a refill rate of 0.5 add about 50 per second. After a
		/// cheer it applies the full server data and unlocks the rod.
		/// </summary>
		private static IEnumerator RodRepairCR(AnglerData data)
		{
			_rodRecovering = true;
			while(PopupGemsAdOrLeave.onScreen)
			{
				yield return null;
			}
			// The gain shown to the player is measured before any filling starts, so it reflects
			// the whole repair.
			float recoverAmount = data.rodDurability - anglerData.rodDurability;
			_rodRecoverAmount = data.rodDurability;
			Audio.PlaySound(SoundFXType.FishingRodRepairing, continueFunc: RodRepairLoop, pitchFunc: RodRepairPitch);

			FXManager.FXLabel lab = Game.CreateBuffLabel(Game.player.transform.position + rodDamageOffset, "+" + Mathf.CeilToInt(recoverAmount).ToString("0"), UIInGameLabelType.HealAP);
			lab.Label.depth = 70;

			while(anglerData.rodDurability < _rodRecoverAmount)
			{
				anglerData.rodDurability += maxRodDurability * _data.rodRepairRefillRate * Game.dt;
				anglerData.rodDurability = Mathf.Min(_rodRecoverAmount, anglerData.rodDurability);
				UpdateRodDurability();
				yield return new WaitForEndOfFrame();
			}
			Audio.PlaySound(SoundFXType.FishingRodRepaired);
			TinyAnimationClip clip = Game.player.PlayAnimation("cheer");
			yield return new WaitForSeconds(clip.TotalTime + 0.33f);
			anglerData.UpdateAnglerData(data);
			_rod_T.SetActive(true);
			_rodBroken = false;
			_rodRecovering = false;
		}
		public static void SetRodEnable(bool enable)
		{
			_rod_T.SetActive(enable);
		}
		private static float RodRepairPitch()
		{
			return Mathf.Lerp(_data.rodRepairPitchLow, _data.rodRepairPitchHigh, DurabilityPercent());
		}
		private static bool RodRepairLoop(float duration)
		{
			return anglerData.rodDurability < _rodRecoverAmount;
		}
		public static void ClearCaughtFledFish()
		{
			_caughtFish.Clear();
			_fledFish.Clear();
		}
		/// <summary>
		/// Only lures marked dirty are sent. The last argument subtracts one interval from the next
		/// refill time to get the time of the last refill.
		/// </summary>
		private static void FillFishyRequestData(FishyRequest fr)
		{
			//clean up lures
			List<LureInstance> lures = new List<LureInstance>();
			for(int i = 0; i < anglerData.lureInstances.Count; i++)
			{
				LureInstance thisGuy = anglerData.lureInstances[i];
				if(thisGuy.dirty == false)
				{
					continue;
				}
				lures.Add(thisGuy);
			}
			fr.SetFishyRequestData(_curNookDef.id, _caughtFish, _fledFish, lures, _nextRepair - DefManager.fishingDefFile.durabilityReplenishIntervalSeconds);
		}

		/// <summary>
		/// On success, this records the payment, replaces the nook data with the restocked instance
		/// and starts the summon sequence. Clearing _outtaFish here stops Tick from showing the
		/// restock prompt again.
		/// </summary>
		private static void RestockResponse(string responseJSON)
		{
			RestockNookResponse upd = JsonUtility.FromJson<RestockNookResponse>(responseJSON);
			if(upd.success)
			{
				if(upd.forGems)
				{
					PlayerManager.SetGemsFromServer(upd.gemBalance, true);
					MetricManager.Submit(MetricType.FishingReplenishGems);
				}
                else
                {
					MetricManager.Submit(MetricType.FishingReplenishAd);
				}
				Audio.PlaySound(SoundFXType.FishingFishRestocked);
				upd.AddNewFishItemInsts();
				_outtaFish = false;
				anglerData.SetNookData(upd.nookInstance);
				currentNookInstance = upd.nookInstance;
				Game.StartCR(FishGodCR());
			}
			else
			{
				fishGodCometh = false;
			}
			inServerRequest = false;
		}
		/// <summary>
		/// Plays the restock sequence. It closes any open popup and waits for popups to clear,
		/// darkens the scene, and makes the remaining fish flee. It then flashes lightning, shows
		/// the summoning figure, and spawns each fish of the new nook instance one by one, flashing
		/// in the fish's rarity colour. At the end it restores the controls and clears the flags
		/// that blocked idle.
		/// </summary>
		private static IEnumerator FishGodCR()
		{
			Vector2 fishGodPos = (Vector2)Game.player.transform.position + new Vector2(0, 3f);
			Vector2 lightning1Pos = fishGodPos + new Vector2(-0.5f, -1f);
			Vector2 lightning2Pos = fishGodPos + new Vector2(0.33f, 1.66f);
			Audio.FadeOutMusic(2f);
			ScreenHUD.instance.ShowTapToCast(false, true);
			if(PopupGemsAdOrLeave.instance != null)
			{
				PopupGemsAdOrLeave.instance.Close();
			}
			while(UI.activePopup != null)
			{
				yield return null;
			}
			_rod.SetActive(false);
			_rod.SetLineVisibility(false);
			
			Game.GlobalColorChange(_data.fishGodDarken, 2.33f);
			// Each fish that flees this way goes through FledFish with the FishGod reason, so it
			// is recorded as fled and removed from fishies before the new fish are added.
			for(int i = 0; i < fishies.Count; i++)
			{
				fishies[i].Flee(FleeingReason.FishGod);
			}
			yield return new WaitForSeconds(_data.submergeFadeTime);
			GenEffect fader = Game.CreateGenEffect(Game.mainCamera.transform.position, GenEffectType.SinglePixel);
			// A single white pixel scaled up enough to cover the screen acts as the flash overlay.
			// It starts transparent.
			fader.transform.localScale = new Vector3(10000, 10000);
			fader.Sprite_SpriteRenderer.color = Colors.WHITE_CLEAR;
			Color flash = new Color(1,1,1,0.33f);
			Color legendaryFlash = RarityExtensions.GetRarityColor(Rarity.Legendary);
			Color rareFlash = RarityExtensions.GetRarityColor(Rarity.Rare);
			legendaryFlash.a = 0.33f;
			rareFlash.a = 0.33f;
			GenEffect lightning = Game.CreateGenEffect(lightning1Pos, GenEffectType.LightningHitEffect);
			Game.StartCR(fader.Sprite_SpriteRenderer.Tint(Colors.WHITE_CLEAR, flash, 0.1f, Game.def.curves.smoothParabola));
			Audio.PlaySound(SoundFXType.AbilityMageLightning);
			yield return new WaitForSeconds(0.66f);
			lightning = Game.CreateGenEffect(lightning2Pos, GenEffectType.LightningHitEffect);
			Game.StartCR(fader.Sprite_SpriteRenderer.Tint(Colors.WHITE_CLEAR, flash, 0.1f, Game.def.curves.smoothParabola));
			Audio.PlaySound(SoundFXType.AbilityMageLightning);
			yield return new WaitForSeconds(0.33f);
			Audio.PlaySound(SoundFXType.AbilityMageLightning);
			lightning = Game.CreateGenEffect(fishGodPos, GenEffectType.LightningHitEffect);
			yield return Game.StartCR(fader.Sprite_SpriteRenderer.Tint(Colors.WHITE_CLEAR, Color.white, 0.1f));
			GenEffect fishGod = Game.CreateGenEffect(fishGodPos, GenEffectType.Fish_God);
			fishGod.Sprite_TinyAnimator.AddClip("idle", _data.fishGodIdle);
			fishGod.Sprite_TinyAnimator.AddClip("laugh", _data.fishGodLaugh);
			fishGod.Sprite_TinyAnimator.AddClip("end", _data.fishGodEnd);
			fishGod.Sprite_TinyAnimator.AddClip("startSummon", _data.fishGodStartSummon);

			yield return new WaitForSeconds(0.33f);
			yield return fader.Sprite_SpriteRenderer.Tint(Color.white, Colors.WHITE_CLEAR, 0.5f);
			yield return new WaitForSeconds(1f);
			fishGod.Sprite_TinyAnimator.PlayAnimationName("startSummon", true, 1, false, false);
			yield return new WaitForSeconds(0.33f);
			fishGod.Sprite_TinyAnimator.PlayAnimationName("laugh", true, 1, false, false);
			for(int i = 0; i < currentNookInstance.existingFish.Length; i++)
			{
				FishInstance fishInst = currentNookInstance.existingFish[i];
				Color thisFlash = flash;
				Rarity rare = fishInst.Def.ItemDef.rarity;
				if(rare == Rarity.Rare)
				{
					thisFlash = rareFlash;
				}
				else if(rare == Rarity.Legendary)
				{
					thisFlash = legendaryFlash;
				}
				Game.StartCR(fader.Sprite_SpriteRenderer.Tint(Colors.WHITE_CLEAR, thisFlash, 0.1f, Game.def.curves.smoothParabola));
				Fish newGuy = Fish.SpawnFish(fishInst);
				newGuy.SetContent(true);
				fishies.Add(newGuy);
				// The wait happens only between spawns, so for 5 fish there are 4 waits of
				// fishSummonInterval.
				if(i < currentNookInstance.existingFish.Length - 1)
				{
					yield return new WaitForSeconds(_data.fishSummonInterval);
				}
			}
			Game.GlobalColorChange(Color.white, 0.1f);
			fishGod.tinySpriteMain.Highlight(_data.fishGodHighlight, null);
			yield return new WaitForSeconds(0.1f);
			Game.StartCR(fader.Sprite_SpriteRenderer.Tint(Colors.WHITE_CLEAR, Color.white, 0.1f));
			Audio.PlaySound(SoundFXType.AbilityMageLightning);
			fishGod.Kill();
			yield return new WaitForSeconds(1f);
			yield return fader.Sprite_SpriteRenderer.Tint(Color.white, Colors.WHITE_CLEAR, 1f);
			fader.Kill();
			
			Audio.PlayMusic(MusicType.Fishing, true, -1f, true, 1f, true);
			TinyAnimationClip cheer = Game.player.PlayCheerAnimation();
			if(cheer != null)
			{
				yield return new WaitForSeconds(cheer.TotalTime);
			}
			ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.FishingRodControls | ScreenHUD.HUDElementType.FishingControl | ScreenHUD.HUDElementType.FishingHUDButtons);
			ScreenHUD.instance.SetFishControl(FishControlState.Leave);
			_rod.SetActive(true);
			fishGodCometh = false;
			_outtaFish = false;
		}
		/// <summary>
		/// Syncs the cached lure with the equipped lure. An empty lure stack is deleted from the
		/// inventory and replaced with the default lure. After that, the HUD count is refreshed and
		/// every fish rechecks its lure preference.
		/// </summary>
		public static void CheckLures()
		{
			int upgradeDefId = anglerData.equippedLureId;
			_noLureEquiped = false;
			_currentLureInst = anglerData.equippedLureInstance;
			if(_currentLureInst != null)
            {
				if(_currentLureInst.lureCount <= 0)
				{
					PlayerManager.DeleteItem(_currentLureInst.itemInst);
					upgradeDefId = DefManager.fishingDefFile.defaultLureDefId;
					_currentLureInst = anglerData.EquipLure(DefManager.fishingDefFile.defaultLureDefId);
					_currentLureDef = _currentLureInst.lureDef;
				}
                else
                {
					_currentLureDef = anglerData.equippedLureInstance.lureDef;
				}
				
			}
			UpdateLureCount();
			RecheckLurePreference();
		}
		/// <summary>
		/// Skipped until a lure def has been cached, which means CheckLures has set one.
		/// </summary>
		public static void UpdateLureCount()
		{
			if(_currentLureDef != null)
			{
				ScreenHUD.instance.SetLureIconCount(_currentLureDef.IconName(), _currentLureInst.CountString());
			}
		}
		#endregion
	}
}
