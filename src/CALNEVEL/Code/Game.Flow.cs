using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

namespace CALNEVEL
{
	public partial class Game : Singleton<Game>
	{
		#region Constants

		private const string DISPLAY_PLAYER_ANIMATION = "FrontIdle";

		#endregion

		#region Static Variables

		public static bool inStartGameLaunchSequence;

		static float _battleTime;

		#endregion

		#region Updates

		void Update()
		{
			dt = Time.deltaTime;
			float unscaledDt = Time.unscaledDeltaTime;
			_totalTime += unscaledDt;
			DecrementTimer(ref _submitErrorTimer, unscaledDt);
			DecrementTimer(ref _submitLowMemoryTimer, unscaledDt);
			DecrementTimer(ref syncServerTime, unscaledDt);

			TickAsync(dt);
			CheckScreenSize();

			if (UI.IsInitialized)
			{
				UI.Tick(dt);
			}
			PRIDALIN.DQ2.TinyAnimator.UpdateActiveAnimators(dt);

			if (!loadComplete)
			{
				return;
			}

			if (displayPlayers != null)
			{
				for (int i = 0; i < displayPlayers.Length; i++)
				{
					displayPlayers[i].Tick();
				}
			}
			UpdateGenEffects(dt);
			UpdatePaletteAnims(dt);
			EffectManager.Tick(dt);
			if (CutSceneManager.cutSceneActiveOrSuspended)
			{
				CutSceneManager.Tick(dt);
			}

			if (focus == GameFocus.AdventureMode && player != null)
			{
				CameraController.Tick(dt);
				if (Map.currentSection != null)
				{
					Map.Tick(dt);
				}
				EnviroGenerator.TickParticles(dt);

				if (!IsPaused())
				{
					FingerAction.ProcessTouches(dt);
					player.Tick(dt);
					UpdateMonsters(dt);
					ProjectileManager.Tick(dt);
					EnemyProjectileManager.Tick(dt);
					UpdateBattleEffects(dt);
					UpdateLootDroplets(dt);
					UpdateWorldObjects(dt);
					if (currentMinigame != null)
					{
						currentMinigame.Tick(dt);
					}
					if (FishingManager.fishing)
					{
						FishingManager.Tick(dt);
					}
					if (state == GameState.Playing)
					{
						_battleTime += dt;
						currentStats.distance += player.finalVelocity * dt;
						if (InRush)
						{
							Rushes.playerRushInstance.currentRunTime += dt;
						}
						if (InDungeon)
						{
							currentDungeon.currentDungeonTime += dt;
						}
					}
				}
				UpdateBars();
			}
		}

		void CheckScreenSize()
		{
			if (loadComplete && (Screen.width != _screenWidth || Screen.height != _screenHeight))
			{
				_screenWidth = Screen.width;
				_screenHeight = Screen.height;
				screenUnitsPerWorldUnit = TT_CameraExtension.GetScreenUnitsPerWorldUnit(mainCamera);
				if (onScreenSizeChange != null)
				{
					onScreenSizeChange();
				}
			}
		}

		#endregion

		#region Display Players

		void CreateDisplayPlayersAndCameras()
		{
			displayCameras = new Camera[] { Instantiate(Def.displayCameraMonster) };
			displayPlayers = new DisplayPlayer[] { Instantiate(Def.displayPlayer) };
			for (int i = 0; i < displayCameras.Length; i++)
			{
				float x = DISPLAY_CAMERA_X_START + i * DISPLAY_CAMERA_X_OFFSET;
				displayCameras[i].transform.name = "DisplayCam" + i;
				displayCameras[i].transform.position = new Vector3(x, DISPLAY_CAMERA_Y_OFFSET, DISPLAY_CAMERA_Z_OFFSET);
				displayPlayers[i].transform.position = new Vector3(x, 0f, 0f);
				displayPlayers[i].Init();
			}
			displayCamera = displayCameras[0];
			displayPlayer = displayPlayers[0];
		}

		public static void UpdateDisplayPlayer()
		{
			if (displayPlayer != null && PlayerManager.displayData != null)
			{
				displayPlayer.SetDisplayData(PlayerManager.displayData, DISPLAY_PLAYER_ANIMATION, 1f, false, true);
			}
		}

		// the player's data from the server; the player's actor is made (and put away) first, as its gear's values depend on
		// it, and takes the current class
		public static void SetPlayerData(PlayerData playerData)
		{
			if (player == null)
			{
				player = ActorFactory.CreatePlayer(playerData.displayData);
				player.gameObject.SetActive(false);
			}
			player.playerVisual = playerData.displayData;
			PlayerManager.SetData(playerData);
			player.Init(PlayerManager.CurrentClassInst);
		}

		public static void ToggleDisplayPlayer(bool show)
		{
			displayPlayer.gameObject.SetActive(show);
			displayCamera.gameObject.SetActive(show);
			if (show)
			{
				UpdateDisplayPlayer();
			}
		}

		#endregion

		#region Start / End

		public static void InitiateGameLaunchSequence(StartGameParams startGameParams)
		{
			if (inStartGameLaunchSequence)
			{
				return;
			}
			inStartGameLaunchSequence = true;
			StartCR(GameLaunchSequenceCR(startGameParams));
		}

		static IEnumerator GameLaunchSequenceCR(StartGameParams startGameParams)
		{
			UI.ShowScreen(UISubType.ScreenHUD);
			yield return new WaitWhile(() => ScreenHUD.instance == null || UI.activeScreen != ScreenHUD.instance);
			StartGame(startGameParams);
		}

		public static void StartGame(StartGameParams startGameParams)
		{
			currentStartGameParams = startGameParams;
			currentStats = new GameStats();
			currentStats.loopCount = startGameParams.loopCount;
			_battleTime = 0f;
			quickExit = false;
			focus = GameFocus.AdventureMode;
			EffectManager.Initialize();

			if (player == null)
			{
				player = ActorFactory.CreatePlayer(PlayerManager.displayData);
			}
			player.gameObject.SetActive(true);
			player.Init(PlayerManager.CurrentClassInst);
			instance.currentGear = PlayerManager.GetAllGear();
			BattleTriggers.InitializeForBattle();
			BattleTriggers.RegisterGearEffects(instance.currentGear, player);

			CameraController.Reset();
			Map.SetMap(Def.AdventureMap, startGameParams.startNodeId);
			player.Reset();
			player.EnterNewArea(Map.CurrentArea);
			Map.currentSection.SpawnAll();
			CameraController.SnapToPlayer();
			FingerAction.StaticInitialize();

			playerCanUseInput = true;
			SetGameState(GameState.Playing);
			if (ScreenHUD.instance != null)
			{
				ScreenHUD.instance.InitiateScreenTransition(ScreenHUD.HUDScreenTransitions.LevelBegin);
				ScreenHUD.instance.NewAreaEntered(Map.CurrentArea);
			}
			if (onStartGame != null)
			{
				onStartGame();
			}
		}

		public static void EndGame(BattleSessionEndType endType, bool quick = false, UISubType screenToShow = UISubType.None, bool showBattleOver = true)
		{
			quickExit = quick;
			SetGameState(GameState.GameOver);
			playerCanUseInput = false;

			List<ILootDrop> loot = new List<ILootDrop>(currentStats.collectedLoot);
			if (endType == BattleSessionEndType.Death)
			{
				// what wasn't secured is lost
				loot.RemoveAll(l => currentStats.unsecuredLoot.Contains(l));
			}
			// the gear the server kept in the inventory is there since it was picked up; the rest waits for the loot transfer
			List<ILootDrop> unclaimed = loot.FindAll(l => l is GearInstance && !(l as GearInstance).savedToInventory || l is ChestInst);
			ScreenBattleOver.contents = new ScreenBattleOver.Content
			{
				notEnoughInvSpace = !PlayerManager.HasEnoughRoomForNewGear(unclaimed.Count),
				distance = (int)currentStats.distance,
				timeSpan = TimeSpan.FromSeconds((int)_battleTime),
				kills = currentStats.kills,
				earnedGold = currentStats.goldEarned,
				earnedGems = currentStats.gemsEarned,
				xpEarned = currentStats.xpEarned,
				// items went into the inventory when picked up; the gear and chests go in when the screen shows
				loot = loot.FindAll(l => !(l is ItemInst)),
				newLoot = loot,
				unclaimedLoot = unclaimed.ToArray()
			};

			SyncCurrrentBattleState(null);
			ClearBattle();
			pendingLootDrops.Clear();
			Map.Cleanup();
			if (currentMinigame != null)
			{
				currentMinigame.Cleanup();
				currentMinigame = null;
			}
			currentDungeon = null;
			player.RemoveStatusEffectType(StatusEffectType.PowerLevel);
			player.RefreshAttributes();
			currentBoss = null;
			nodeToWarpBackTo = null;
			gameOverInTransition = false;
			player.CleanupSuperAbility();
			player.gameObject.SetActive(false);
			focus = GameFocus.MainMenu;

			UISubType screen = screenToShow;
			if (screen == UISubType.None)
			{
				screen = alternateGameOverScreenToShow != UISubType.None ? alternateGameOverScreenToShow : (showBattleOver ? UISubType.ScreenBattleOver : UISubType.ScreenGame);
			}
			alternateGameOverScreenToShow = UISubType.None;

			if (quick)
			{
				SetGameState(GameState.Idle);
				return;
			}
			UI.ShowScreen(screen);
			if (screen != UISubType.ScreenBattleOver)
			{
				SetGameState(GameState.Idle);
			}
		}

		// the player has fallen: the revive offer, then the game over unless revived
		public static void StartGameOverTransition()
		{
			if (gameOverInTransition)
			{
				return;
			}
			StartCR(GameOverTransitionCR());
		}

		static IEnumerator GameOverTransitionCR()
		{
			gameOverInTransition = true;
			playerCanUseInput = false;
			SetGameState(GameState.GameOver);
			SpawnLootDroplets();

			ScreenHUD hud = ScreenHUD.instance;
			yield return hud.ShowReviveUICR();
			while (hud.showingReviveUI)
			{
				hud.UpdateSkipTimer();
				hud.UpdateAdReviveTimer();
				hud.UpdatePhoenixPlumeReviveTimer();
				yield return null;
			}
			yield return hud.HideReviveUICR();

			if (hud.revived)
			{
				hud.CleanUpUnclaimedGearDroplets();
				playerCanUseInput = true;
				gameOverInTransition = false;
			}
			else
			{
				yield return hud.KillUnclaimedGearDroplets();
				hud.CleanUpUnclaimedGearDroplets();
				yield return hud.CircleWipeHalfCR(null);
				EndGame(BattleSessionEndType.Death);
			}
		}

		public static IEnumerator VoluntaryExitCR(bool showAd)
		{
			SetGameState(GameState.Quitting);
			playerCanUseInput = false;
			// what the stop on the road shows (the outpost's blessings) goes with the run
			if (UI.activeSubscreen != null)
			{
				UI.activeSubscreen.Close();
			}
			if (ScreenHUD.instance != null)
			{
				ScreenHUD.instance.CleanUpUnclaimedGearDroplets();
				yield return ScreenHUD.instance.CircleWipeHalfCR(null);
			}
			EndGame(BattleSessionEndType.Quit);
			if (showAd && PlayerManager.GetTotalDollarsSpent() < DefManager.globalPlayerDataFile.adInterNotShowCost)
			{
				AdManager.ShowInterstitial();
			}
		}

		public static void StartCredits()
		{
			SetGameState(GameState.CreditsRoll);
			focus = GameFocus.Credits;
			UI.ShowScreen(UISubType.ScreenCreditRoll);
		}

		#endregion

		#region Warping

		public static void WarpToNode(MapNodeDef node, bool playerWalks = true, bool playerActs = true, bool skipSpawning = false)
		{
			ClearBattle();
			CameraController.Reset();
			Map.SetMap(Map.CurrentMap, node.id);
			player.onSection = Map.currentSection;
			player.distanceOnSection = 0f;
			player.currentLane = LanePosition.CenterLane;
			player.transform.position = Map.currentSection.GetEntryPointWorldPos(LanePosition.CenterLane);
			if (player.currentArea == null || player.currentArea.id != node.areaId)
			{
				player.EnterNewArea(Map.CurrentArea);
			}
			if (!skipSpawning)
			{
				Map.currentSection.SpawnAll();
			}
			CameraController.SnapToPlayer();

			if (playerWalks)
			{
				player.ContinueWalking();
			}
			else
			{
				player.StopWalking(0f);
			}
			playerCanUseInput = playerActs;
		}

		public static void WarpToArea(MapAreaDef area)
		{
			WarpToNode(Map.CurrentMap.GetMapNode(area.startingNodeId));
		}

		// puts the player on the node component (of the current section) with that id; its world position
		public static Vector3 JumpToComponentOnNode(MapNodeDef node, int componentId)
		{
			Vector3 position = player.transform.position;
			node.RunFuncOnLists<NodeComponent>(cmp =>
			{
				if (cmp.globalId == componentId)
				{
					position = cmp.WorldPos;
				}
			});
			player.distanceOnSection = player.onSection.DistOnPathFromWorldPos(position, LanePosition.CenterLane);
			player.Tick(0f);
			CameraController.SnapToPlayer();
			return position;
		}

		// the game mode of this split can't be played: the road goes on along the continue path
		public static void SkipCurrentDungeon(GameModeChoiceNC nodeComponent)
		{
			Map.SwapInNodeSectionOfType(nodeComponent.continuePathType);
			player.ContinueWalking();
		}

		#endregion

		#region Minigames

		public static void StartMinigame(IMiniGame miniGame, bool instantStart = false)
		{
			MinigameDef miniGameDef = currentStats.currentMiniGameDef;
			if (!SanityCheck(miniGameDef != null, "Starting a minigame with no minigame def set"))
			{
				return;
			}
			PlayerManager.StartMinigame(miniGameDef.id, success =>
			{
				if (success)
				{
					currentMinigame = miniGame;
					playerCanUseInput = false;
					StartCR(miniGame.Init(miniGameDef, player.onSection, player, instantStart), () =>
					{
						miniGame.ShowUI();
						DelayedFunction(miniGame.CurtainsHaveOpened, CURTAIN_OPEN_TIME);
					});
				}
				else
				{
					// refused: the entrance tells the player when the next free play comes; they may pay or walk on
					playerCanUseInput = true;
					UI.ShowMiniEntrance(new UIMiniEntranceRequest());
				}
			});
		}

		public static void EndMinigame(int miniGameId, int score)
		{
			PlayerManager.EndMinigame(miniGameId, score, success =>
			{
				if (currentMinigame != null)
				{
					currentMinigame.Cleanup();
					currentMinigame = null;
				}
				player.state = PlayerState.Alive;
				StartCR(ScreenHUD.instance.CircleWipeFullCR(() =>
				{
					if (nodeToWarpBackTo != null && state != GameState.Quitting)
					{
						WarpToNode(nodeToWarpBackTo);
						nodeToWarpBackTo = null;
						ScreenHUD.instance.InitiateScreenTransition(ScreenHUD.HUDScreenTransitions.LevelBegin);
					}
					else
					{
						EndGame(state == GameState.Quitting ? BattleSessionEndType.Quit : BattleSessionEndType.Unknown);
					}
				}));
			});
		}

		#endregion

		#region Cutscenes and Tutorial

		public static void PrepareForCutscene()
		{
			playerCanUseInput = false;
			SetGameState(GameState.Cutscene);
		}

		public static void ReturnFromCutscene()
		{
			SetGameState(focus == GameFocus.AdventureMode ? GameState.Playing : GameState.Idle);
		}

		// the first start: straight into the adventure at the start of the map (the HUD is preloaded unless the player was just made)
		public static IEnumerator LoadIntoIntroCR()
		{
			UI.SetActiveScreen(ScreenHUD.instance != null ? ScreenHUD.instance : UI.PreLoadScreen(UISubType.ScreenHUD));
			yield return null;
			MapNodesDef map = Def.AdventureMap;
			StartGame(new StartGameParams(StartGameType.Adventure, map.GetMapArea(map.startingAreaId).startingNodeId, 0, StartGameEntryPoint.Main));
		}

		// Ember meets the player and joins them
		public static IEnumerator TutorialEmberCR()
		{
			playerCanUseInput = false;
			GenEffect ember = CreateGenEffect(player.HeadPos, GenEffectType.NPC_Ember);
			yield return UI.ShowDialogPopupCR(Character.Ember, TEXTNS("tutorial_ember"));
			yield return EmberMergeCR(ember);
			player.ContinueWalking();
			playerCanUseInput = true;
		}

		public static IEnumerator TutorialMonaEncounterCR()
		{
			playerCanUseInput = false;
			yield return UI.ShowDialogPopupCR(Character.Mona, TEXTNS("tutorial_mona"));
			player.ContinueWalking();
			playerCanUseInput = true;
		}

		// in the tutorial the player can't die: Ember brings them back
		public static IEnumerator ShowTutorialDeathSequenceCR()
		{
			playerCanUseInput = false;
			yield return UI.ShowDialogPopupCR(Character.Ember, TEXTNS("tutorial_death"));
			yield return player.EmberReviveCR(player.GetMaxHP());
			playerCanUseInput = true;
		}

		#endregion

		#region Server

		public static void HandleRewards(RewardData rewardData, Action showNewItemPopup = null, Action destroyNewItem = null, Action showNewGearPopup = null,
			Action showNewRavenPopup = null, bool showLevelUpEffect = false, UITinyAnimClip clipOverride = null)
		{
			if (rewardData == null || rewardData.IsEmpty())
			{
				showNewGearPopup.SafeInvoke();
				showNewRavenPopup.SafeInvoke();
				return;
			}

			PlayerManager.SetGoldAndGemsFromServer(PlayerManager.Gold + rewardData.gold, PlayerManager.Gems + rewardData.gems, false);
			if (rewardData.items != null)
			{
				for (int i = 0; i < rewardData.items.Length; i++)
				{
					PlayerManager.AddItems(rewardData.items[i], true);
				}
			}
			if (rewardData.gear != null)
			{
				for (int i = 0; i < rewardData.gear.Length; i++)
				{
					rewardData.gear[i].Initialize();
					PlayerManager.AddGearInstance(rewardData.gear[i]);
				}
			}
			if (rewardData.xp > 0)
			{
				PlayerManager.CurrentClassInst.AddXp(rewardData.xp, Vector3.zero, -1, false, false);
			}

			UI.ShowBonusFoundPopup(rewardData, showNewItemPopup, destroyNewItem, () =>
			{
				showNewGearPopup.SafeInvoke();
				showNewRavenPopup.SafeInvoke();
			}, clipOverride, showLevelUpEffect);
		}

		// tells the server where the run stands: the class's level and xp, the gold carried and the items used up
		public static void SyncCurrrentBattleState(Action onSynced)
		{
			CharacterClassInst classInst = PlayerManager.CurrentClassInst;
			var request = new SyncBattleStateRequest
			{
				function = "BattleService.SyncBattleState",
				battleId = currentStats != null ? currentStats.battleId : -1,
				classDefId = (int)classInst.classDefId,
				level = classInst.level,
				xp = classInst.currentXp,
				gold = PlayerManager.Gold,
				usedItems = player != null ? player.GetAndClearUsedItems() : new ItemIdCountPair[0],
				visitedAreaIds = PlayerManager.areaData.visitedAreaIds,
				monsterStats = PlayerManager.monsterMastery.GetMonsterStats(),
				distance = currentStats != null ? (int)currentStats.distance : 0
			};
			ServerManager.SendRequest(request, (json) => onSynced.SafeInvoke());
		}

		public static void PurchaseGearInventoryRow(int rowIndex, List<CmpPage<CmpInventoryRow>> pages)
		{
			var request = new PurchaseGearInventoryRowRequest
			{
				function = "PlayerService.PurchaseGearInventoryRow",
				rowIndex = rowIndex
			};
			ServerManager.SendRequest(request, (json) =>
			{
				var response = JsonUtility.FromJson<PurchaseGearInventoryRowResponse>(json);
				if (response.success)
				{
					PlayerManager.SetGoldAndGemsFromServer(response.gold, response.gems);
					PlayerManager.SetGearInventoryRowCount(response.gearInventoryRows);
					for (int i = 0; i < pages.Count; i++)
					{
						for (int r = 0; r < pages[i].rows.Count; r++)
						{
							pages[i].rows[r].Refresh();
						}
					}
				}
			});
		}

		#endregion
	}
}
