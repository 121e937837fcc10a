/*
 * Boots and hosts the game's global state: Awake hooks the log and low-memory handlers, sets the
 * Loading state and starts the Init coroutine. Init runs a fixed sequence of steps, each bracketed
 * by loading-screen tokens: settings, UI, server version check, audio, defs, loot tables, display
 * cameras, local data, main camera, save data and login, IAP and ads, and finally the choice of
 * first screen. Most of the other members are static fields and lazily created resources that the
 * rest of the game reads through this class. Server error callbacks are registered with
 * ServerManager during Init and turn server conditions into confirmation dialogs. Error and
 * low-memory reports go to the server only after ServerManager is initialized, and each kind is
 * rate-limited by its own timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using System.Linq;
using PRIDALIN;

namespace CALNEVEL
{
	public partial class Game : Singleton<Game>
	{
		#region Constants
		/// <summary>
		/// Tag strings that colliders and objects are compared against to tell player, weapon,
		/// projectile and enemy apart.
		/// </summary>
		public const string TAG_PLAYER_PROJECTILE = "playerProjectile";
		public const string TAG_PLAYER_WEAPON = "playerWeapon";
		public const string TAG_PLAYER = "player";
		public const string TAG_ENEMY = "enemy";

		public const string WEAPON_SLOT_FRAME = "slot_weapon";
		public const string ARMOR_SLOT_FRAME = "slot_armor";
		public const string HELMET_SLOT_FRAME = "slot_helmet";
		public const string ACCESSORY_SLOT_FRAME = "slot_relic";
		/// <summary>
		/// The ability, item and tool slots share the same frame name, so they draw identically;
		/// only the locked and capped states use distinct frames.
		/// </summary>
		public const string ABILITY_SLOT_FRAME = "slot_inv";
		public const string ITEM_SLOT_FRAME = "slot_inv";
		public const string TOOL_SLOT_FRAME = "slot_inv";
		public const string LOCKED_SLOT_FRAME = "slot_inv_locked";
		public const string UNAVAILABLE_SLOT_FRAME = "slot_inv_capped";

		/// <summary>
		/// Orthographic size the display camera uses while the loading screen is up; Init restores
		/// the previous size once loading ends.
		/// </summary>
		private const float DISPLAY_CAM_LOADING_SIZE = 0.7f;
		private const float DISPLAY_CAMERA_X_START = 350f;
		private const float DISPLAY_CAMERA_X_OFFSET = 5;
		private const float DISPLAY_CAMERA_Y_OFFSET = .383f;
		private const float DISPLAY_CAMERA_Z_OFFSET = -10;

		private const float CURTAIN_WIDTH = 3f;
		private const float CURTAIN_OPEN_TIME = 1.5f;
		private const float VANISH_LOST_GEAR_TIME = 0.15f;

		public const float A_MILLISECOND = 0.001f;
		public const float HIDE_BACKGROUND_TIMER = .7f;

		/// <summary>
		/// With 3 rows of 5 slots, one inventory page holds 15 slots.
		/// </summary>
		public const int ROWS_PER_PAGE = 3;
		public const int SLOTS_PER_ROW = 5;

		private const float ROW_COLLIDER_HEIGHT = 32f;
		private const float ROW_COLLIDER_WIDTH = 170f;
		private const float ONE_ROW_Y_POSITION = -75f;
		private const float THREE_ROW_Y_POSITION = -42;
		public const float INSTANT_SPRING_STRENGTH = 100000000F;

		/// <summary>
		/// The preload flag is false, so startup does not preload anything through it.
		/// </summary>
		private const bool PRELOAD_ON_INIT = false;
		private const bool LOAD_STARTUP_DEFS_FROM_DISK = true;

		#endregion

		#region Static Variables

		/// <summary>
		/// Static events, so subscribers stay attached until they unsubscribe, even across screen
		/// changes.
		/// </summary>
		public static event Action onScreenSizeChange;
		public static event Action onStartGame;

		/// <summary>
		/// Set to true by Init only when it routes into the intro sequence.
		/// </summary>
		public static bool inTutorial = false;

		public static GameState state;
		public static GameFocus focus;

		/// <summary>
		/// Becomes true near the end of Init, after the state is set to Idle and before the first
		/// screen is activated.
		/// </summary>
		public static bool loadComplete;

		// Graphics Related                            
		public const int PaletteWidth = 64;             
		public const int PaletteHeight = 64;            
		public const int PixelsPerUnit = 32;            
		/// <summary>
		/// Size of one pixel in world units: 1 / 32 = 0.03125.
		/// </summary>
		public const float PIXEL_SIZE = 1f / (float)PixelsPerUnit;

		// Collisions
		public const int COLLISION_HIT_COUNT = 100;
		/// <summary>
		/// A shared buffer of 100 hits for non-allocating 2D queries, created on first access;
		/// every caller reuses the same array, so results must be read before the next query
		/// overwrites them.
		/// </summary>
		static RaycastHit2D[] _genericCollisionHits;
		public static RaycastHit2D[] genericCollisionHits {
			get {
				if (_genericCollisionHits == null) {
					_genericCollisionHits = new RaycastHit2D[COLLISION_HIT_COUNT];
				}
				return _genericCollisionHits;
			}
		}

		/// <summary>
		/// Same lazy, shared pattern as the raycast buffer, but for overlap queries that return
		/// colliders.
		/// </summary>
		static Collider2D[] _genericCollisions;
		public static Collider2D[] genericCollisions {
			get {
				if (_genericCollisions == null) {
					_genericCollisions = new Collider2D[COLLISION_HIT_COUNT];
				}
				return _genericCollisions;
			}
		}

		/// <summary>
		/// Single-bit layer masks built in Init with 1 &lt;&lt; layer index; for example, a layer
		/// at index 8 gives a mask of 256.
		/// </summary>
		public static int DefaultCollisionMask;
		public static int PlayerCollisionMask;
		public static int MonsterCollisionMask;

		// Story // Warp
		public static MapNodeDef lastNodeBeforeNewArea;
		public static MapNodeDef nodeToWarpBackTo;

		public static bool startedMinigameFromScreen;

		// MainCam
		public static CameraController cameraController;
		public static Camera mainCamera;

		// Screen Size Test
		public static float screenUnitsPerWorldUnit;

		/// <summary>
		/// Static cache of inventory pages queued for refresh.
		/// </summary>
		static List<CmpPage<CmpInventoryRow>> _pagesToRefresh;


		public static Camera displayCamera;
		public static DisplayPlayer displayPlayer;

		/// <summary>
		/// Arrays of display cameras and players, alongside the single displayCamera and
		/// displayPlayer that Init shrinks and then restores during loading.
		/// </summary>
		public static Camera[] displayCameras;
		public static DisplayPlayer[] displayPlayers;

		// GameData
		public static Player player;
		/// <summary>
		/// Backing field for Def; Init also assigns it directly from Resources.
		/// </summary>
		public static GameDef def;

        /// <summary>
        /// Created on first read of DisplayCameraMonster and kept for the life of the process.
        /// </summary>
        private static Camera _displayCameraMonster;

		/// <summary>
		/// Backing flag for autoModeEnabled; the setter writes it without initializing autoMode.
		/// </summary>
		static bool _autoModeEnabled;
		public static AutoModeDef autoMode;

		public static EmberprintBonusDefs emberBonuses;
		public static BonusEventsDataFile bonusEvents;

		public static LootTableData lootTableData;

		public static GameStats currentStats;
		public static StartGameParams currentStartGameParams;

		public static bool gameIsRaid;
		public static BossHandler currentBoss;

		public static DisplayAttrib[] displayAttribs;

		#endregion

		#region Properties

		/// <summary>
		/// Loads GameDef from Resources the first time it is read while the field is still null.
		/// After Init has run, it returns the instance Init loaded.
		/// </summary>
		public static GameDef Def
		{
			get
			{
				if (def == null)
				{
					def = LoadRes<GameDef>("GameDef");
				}
				return def;
			}
		}

        #region Display Cameras

        /// <summary>
        /// Instantiates the monster display camera from the def on first access, places it at (300,
        /// 1.67, -10) and names it so it can be found in the hierarchy; later reads return the same
        /// instance.
        /// </summary>
        public static Camera DisplayCameraMonster
        {
            get
            {
                if (_displayCameraMonster == null)
                {
                    _displayCameraMonster = Instantiate(Def.displayCameraMonster);
                    _displayCameraMonster.transform.position = new Vector3(300, 1.67f, DISPLAY_CAMERA_Z_OFFSET);
                    _displayCameraMonster.transform.name = "DisplayCamMonster";
                }

                return _displayCameraMonster;
            }
        }
        #endregion

        #region AutoMode Stuff

        /// <summary>
        /// The first read fetches AutoModeDef from Def and initializes it with the current player,
        /// so player should already be set by then. The flag itself only changes through the
        /// setter.
        /// </summary>
        public static bool autoModeEnabled
		{
			get
			{
				if (autoMode == null)
				{
					autoMode = Def.AutoModeDef;
				    autoMode.Init(player);
				}
				return _autoModeEnabled;
			}

			set
			{
				_autoModeEnabled = value;
			}
		}

		#endregion

		#region Game Settings

		/// <summary>
		/// Read-only accessor; listeners of onGlobalColorChange are notified separately from this
		/// getter.
		/// </summary>
		public static Color GlobalColor {
			get {
				return _globalColor;
			}
		}
		public static event Action<Color> onGlobalColorChange;

		#endregion


		#region Type of game running, in response to GameState

		/// <summary>
		/// True exactly while a minigame or dungeon object is assigned; clearing the field is what
		/// ends the mode.
		/// </summary>
		public static bool InMinigame
		{
			get
			{
				return currentMinigame != null;
			}
		}

		public static bool InDungeon
		{
			get
			{
				return currentDungeon != null;
			}
		}

		/// <summary>
		/// All three must hold: an active rush, a player rush instance, and a current area of type
		/// Rush. A null currentArea makes it false rather than throwing.
		/// </summary>
		public static bool InRush
		{
			get
			{
				return Rushes.ActiveRush() != null && Rushes.playerRushInstance != null && (player.currentArea != null && player.currentArea.areaType == MapAreaType.Rush);
			}
		}
		#endregion

		/// <summary>
		/// Converts the current mouse position to world space; the z component is dropped by the
		/// implicit Vector3-to-Vector2 conversion.
		/// </summary>
		public static Vector2 WorldClickPos {
			get { 
				return CameraController.mainCam.ScreenToWorldPoint (Input.mousePosition);
			}
		}
		#endregion
	
		#region Debug

		/// <summary>
		/// The getter always returns false, and the setter stores false whatever value it is given.
		/// </summary>
		public static bool DebugOptionsActive {
			get {
				return false;
			}

			set {
				_debugOptionsActive = false;
			}
		}
		
		public static bool DebugMode {
			get {
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Scales by the factor Init measures from the main camera; for example, 2 world units at
		/// 32 screen units per world unit gives 64. Before Init sets the factor it is 0, so the
		/// result is 0.
		/// </summary>
		public static float WorldToScreenDistance(float WorldDistance)
		{
			var ScreenDistance = WorldDistance * screenUnitsPerWorldUnit;
			return ScreenDistance;
		}

		/// <summary>
		/// Gets the sorting layer name from the dictionary based on the index sent in
		/// </summary>
		/// <param name="layerToGet"> The int layer name to get from the name dictionary </param>
		public static string GetSortingLayerName(DQ2SortingLayers layerToGet)
		{
			// On the first call, fills the cache with enum values 0 through 6 mapped to their
			// ToString names; any value outside that range has no entry, and the indexer throws
			// KeyNotFoundException.
			if (_sortingLayers.Count == 0)
			{
				for (int i = 0; i < 7; ++i)
				{
					DQ2SortingLayers key = (DQ2SortingLayers)i;

					_sortingLayers.Add(key, key.ToString());
				}
			}

			return _sortingLayers[layerToGet];
		}


		/// <summary>
		/// Registered with ServerManager in Init; forwards the Unix start time to the top info bar.
		/// </summary>
		void SetNewVersionTimeCallback(int newVersionStartUnixTime)
        {
			CmpTopInfo.SetNewVersionStartTime(newVersionStartUnixTime);
        }

		void SetMaintenanceModeTimeCallback(int maintenanceStartUnixTime)
		{
			CmpTopInfo.SetMaintenanceModeStartTime(maintenanceStartUnixTime);
		}

		/// <summary>
		/// Substitutes the player id into the {PLAYER_ID} token of the localized body. With
		/// closeOnConfirm false, the dialog stays open after the contact button opens the email
		/// support flow.
		/// </summary>
		void BannedCallback(int playerId)
		{
			var okRequest = new OkRequest
			{
				title = TEXT("ui_server_banned_title"),
				body = TEXT("ui_server_banned_body").Replace("{PLAYER_ID}", playerId.ToString()),
				closeOnConfirm = false,
				confirmCallBack = () => { PopupOptions.EmailSupport(); },
				yesText = TEXT("ui_common_contact")
			};

			UI.ShowConfirmation(okRequest);
		}

		/// <summary>
		/// Maintenance, high-load and invalid-session callbacks show a plain error dialog with
		/// localized title and body and take no further action.
		/// </summary>
		void InMaintenanceModeCallback()
		{
			var errorRequest = new ErrorRequest
			{
				title = LocalizationManager.GetText("ui_server_maintenance_mode_title"),
				body = LocalizationManager.GetText("ui_server_maintenance_mode_body")
			};

			UI.ShowConfirmation(errorRequest);
		}

		void HighLoadCallback()
		{
			var errorRequest = new ErrorRequest
			{
				title = LocalizationManager.GetText("ui_server_error_title"),
				body = LocalizationManager.GetText("ui_server_high_load_message")
			};

			UI.ShowConfirmation(errorRequest);
		}

		/// <summary>
		/// The dialog stays open after confirm, and confirm opens the game's store URL. The
		/// currentVersion argument is not used in the text.
		/// </summary>
		void VersionMismatchCallback(string currentVersion)
		{
			string versionMismatchText = LocalizationManager.GetText("ui_server_version_mismatch");
			var okRequest = new OkRequest
			{
				title = LocalizationManager.GetText("ui_server_error_title"),
				body = versionMismatchText,
				closeOnConfirm = false,
				confirmCallBack = () => { PlatformManager.OpenGameURL(); },
				yesText = TEXT("ui_common_update")
			};

			UI.ShowConfirmation(okRequest);
		}

		void InvalidSessionCallback()
		{
			var errorRequest = new ErrorRequest
			{
				title = LocalizationManager.GetText("ui_server_error_title"),
				body = LocalizationManager.GetText("ui_invalid_session_body")
			};
			UI.ShowConfirmation(errorRequest);
		}

		/// <summary>
		/// When localizedMessage is set, the server message is treated as a localization key;
		/// otherwise it is shown verbatim.
		/// </summary>
		void ServerErrorCallback(SpecialCaseServerResponse error)
		{
			string errorMessage = error.message;
			if (error.localizedMessage)
			{
				errorMessage = LocalizationManager.GetText(error.message);
			}
			var okRequest = new OkRequest
			{
				title = LocalizationManager.GetText("ui_server_error_title"),
				body = errorMessage,
				yesText = LocalizationManager.GetText("ui_common_okay")
			};
			UI.ShowConfirmation(okRequest);
		}

		/// <summary>
		/// Receives every Unity log message once Awake subscribes it. It reports exceptions,
		/// asserts, and errors that do not begin with ATTENTION_PREFIX, while warnings and plain
		/// logs are ignored.
		/// </summary>
		public void HandleLog(string logString, string stackTrace, LogType type)
		{
			bool shouldSubmitError = false;
			if (type == LogType.Exception)
			{
				shouldSubmitError = true;
			}
			else if (type == LogType.Assert)
			{
				shouldSubmitError = true;
			}
			else if (type == LogType.Error && !logString.StartsWith(ATTENTION_PREFIX))
			{
				shouldSubmitError = true;
			}

			if (shouldSubmitError)
			{
				// A report goes out only when the timer is at or below zero, but every qualifying
				// message re-arms it to 0.5. Errors arriving in a steady burst therefore produce
				// one report for the whole burst.
				if (_submitErrorTimer <= 0)
				{
					SubmitError(logString, stackTrace, null);
				}
				_submitErrorTimer = 0.5f; // limit the amount of calls
			}
		}

		/// <summary>
		/// Does nothing before ServerManager is initialized, and in that case the callback is never
		/// invoked. Otherwise it sends a LogError request with userInfo such as
		/// "Guid:abc\nDevice:X\nOS:Y". The guid is empty when no platform save data exists.
		/// </summary>
		public static void SubmitError(string logString, string stackTrace, Action callback)
		{
			if (ServerManager.IsInitialized)
			{
				string guid = PlatformManager.saveData != null ? PlatformManager.saveData.guid : string.Empty;
				string deviceModel = SystemInfo.deviceModel;
				string os = SystemInfo.operatingSystem;
				string userInfo = string.Format("Guid:{0}\nDevice:{1}\nOS:{2}", guid, deviceModel, os);
				var request = new LogErrorRequest
				{
					function = "PlayerService.LogError",
					pId = PlayerManager.PlayerId,
					platform = PlatformManager.GetPlatformType().ToString(),
					logMessage = logString,
					stackTrace = stackTrace,
					userInfo = userInfo
				};
				ServerManager.SendRequest(request, (jsonData) => {
					callback.SafeInvoke();
				});
			}
		}

		/// <summary>
		/// Subscribed to Application.lowMemory in Awake. A report is sent only when the server is
		/// up and the timer is at or below zero, after which the timer is set to 30.
		/// </summary>
		public static void HandleLowMemory()
		{
			if (ServerManager.IsInitialized && _submitLowMemoryTimer <= 0)
			{
				_submitLowMemoryTimer = 30;
				string guid = PlatformManager.saveData != null ? PlatformManager.saveData.guid : string.Empty;
				int pId = PlayerManager.PlayerId;
				float appRunningDuration = _totalTime;
				string appVersion = BuildVersion.VersionString;
				// Screen names are empty strings when no screen, subscreen or popup is active. The
				// inner screen is reported only while the active screen is ScreenGame.
				string currentScreen = UI.hasActiveScreen ? UI.activeScreen.subType.ToString() : string.Empty;
				string innerScreen = (UI.hasActiveScreen && UI.activeScreen.subType == UISubType.ScreenGame) ? ScreenGame.selectedInnerScreenType.ToString() : string.Empty;
				string subScreen = UI.hasActiveSubScreen ? UI.activeSubscreen.subType.ToString() : string.Empty;
				string currentPopup = UI.hasActivePopup ? UI.activePopup.subType.ToString() : string.Empty;
				string deviceModel = SystemInfo.deviceModel;
				string os = SystemInfo.operatingSystem;
				int memorySize = SystemInfo.systemMemorySize;
				string gameState = state.ToString();
				// Without current stats, the battle, area and node ids are reported as -1.
				long battleId = currentStats != null ? currentStats.battleId : -1;
				int areaId = (currentStats != null && currentStats.sessionStats != null) ? currentStats.sessionStats.areaId : -1;
				int nodeId = (currentStats != null && currentStats.sessionStats != null) ? currentStats.sessionStats.nodeId : -1;
				var request = new LowMemoryWarningRequest
				{
					function = "PlayerService.LogMemoryWarning",
					guid = guid,
					pId = pId,
					clientVersion = appVersion,
					appRunningDuration = appRunningDuration,
					deviceModel = deviceModel,
					os = os,
					memorySize = memorySize,
					currentScreen = currentScreen,
					currentInnerScreen = innerScreen,
					currentSubscreen = subScreen,
					currentPopup = currentPopup,
					gameState = gameState,
					battleId = battleId,
					areaId = areaId,
					nodeId = nodeId
				};
				ServerManager.SendRequest(request);
			}
		}

		public const long NOTIFICATION_CLASS_MODIFIER = 1000000L;
		/// <summary>
		/// Errors whose message starts with this prefix are excluded from automatic server
		/// reporting by HandleLog.
		/// </summary>
		public const string ATTENTION_PREFIX = "[ATN]";

		private float _submitErrorTimer;
		private static float _submitLowMemoryTimer;

		#region Monobehaviours

		/// <summary>
		/// Sets the singleton instance before anything else so that Init and the callbacks can
		/// reach it. It then hooks error reporting, keeps the screen awake, caps the frame rate at
		/// 60, initializes platform plugins, enters the Loading state and starts the boot
		/// coroutine.
		/// </summary>
		void Awake()
		{
			instance = this;

			// Error reporting
			Application.logMessageReceived += HandleLog;
			Application.lowMemory += HandleLowMemory;

			// Dont turn screen off
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.targetFrameRate = 60;

			TinyPlugin.InitAndroidUtils();
			TinyGPS.Initialize();

			SetGameState (GameState.Loading);
			StartCoroutine (Init());
		}

		/// <summary>
		/// Gaining focus re-initializes local notifications. Losing focus saves local data to disk
		/// and schedules closing notifications, and if a game is in progress outside the editor it
		/// opens the options popup.
		/// </summary>
		void OnApplicationFocus(bool hasFocus)
		{
			if (hasFocus)
			{
				LocalNotificationManager.Init();
			}
			else
			{
                SaveLocalDataToDisk();
                LocalNotificationManager.SetClosingNotifications();

                if (state == GameState.Playing && !Application.isEditor)
				{
					UI.ShowPopup(UISubType.PopupOptions);
				}
			}

			// Sync Server Time
			if (hasFocus && syncServerTime <= 0 && PlayerManager.PlayerId > 0) // No need to check if Server Manager is initialized if PlayerID is > 0 ! 
			{
				// Re-arms the sync gate to 60 so that repeated focus changes do not each send a
				// time sync request; the response body is ignored.
				syncServerTime = 60;
				var request = new AuthenticatedServerRequest();
				request.function = "PlayerService.TimeSync";
				ServerManager.SendRequest(request, (string json) => { });
			}
		}
	
		// Save Data
		static string GetSaveFileLocation()
		{
			return GetSaveLocation() + "/save.dat";
		}

		/// <summary>
		/// A fresh GUID plus isNew = true; isNew is what makes Init attempt social authentication
		/// for a first launch.
		/// </summary>
		PlatformSaveData CreateDefaultSaveData() {
			var data = new PlatformSaveData();
			data.guid = Guid.NewGuid().ToString();
			data.isNew = true;
			return data;
		}

		public static void SavePlatformData(PlatformSaveData data)
		{
			SaveDataFile<PlatformSaveData>(GetSaveFileLocation(), data, true);
		}

		/// <summary>
		/// The boot coroutine. Each stage sets a loading token and reports ItemLoaded when done,
		/// and the stages must stay in order because later ones read what earlier ones set: UI
		/// needs def, display cameras need defs, and login needs save data.
		/// </summary>
		IEnumerator Init () 
		{
            // initial setup
            MemoryCleanup();

			focus = GameFocus.MainMenu;

			// NameToLayer returns the layer index, and the shift turns it into a one-bit mask.
			DefaultCollisionMask = 1 << LayerMask.NameToLayer("Default");
			PlayerCollisionMask = 1 << LayerMask.NameToLayer("Player");
			MonsterCollisionMask = 1 << LayerMask.NameToLayer("Monster");

			BenchIt.IsManualLog = true;
			BenchIt.TagPrefix = string.Empty;

            // start loading
            gameSettings = LoadGameSettingsDataFromDisk();
            gameSettings.InitializeSettings();
			ObjectPooling.Initialize();

			def = LoadRes<GameDef> ("GameDef");
			GameInput.SetSwipeThresholds (false);

			UI.Init(def.uiSettings);
			UI.ShowScreen(UISubType.ScreenLoad);
			yield return new WaitWhile(() => ScreenLoad.instance == null);

            var screenLoad = ScreenLoad.instance;
			screenLoad.StartLoading (12);

            // language
            if (!gameSettings.initialLanguageSet)
            {
                screenLoad.ShowLoadingContent(false);
                screenLoad.DetectLanguage();
                yield return new WaitWhile(() => screenLoad.languageSelected == false);
            }
			else
            {
                screenLoad.ShowLoadingContent(true);
                screenLoad.LanguageSelectorContainer_T.Hide();
            }

            // now continue loading
			MemoryCleanup();

			//****************************
			// Server Version check

			screenLoad.SetLoadingToken("ui_loading_server_check");

			ServerManager.Initialize(this, ServerErrorCallback, InvalidSessionCallback, VersionMismatchCallback, HighLoadCallback, InMaintenanceModeCallback, SetMaintenanceModeTimeCallback, SetNewVersionTimeCallback, BannedCallback);
			bool isOnValidVersion = false;
			// Repeats until the server reports success. A transport error shows a retry dialog and
			// waits for the click before sending again, while a reply with success false loops
			// again without a dialog.
			while (!isOnValidVersion)
			{
				bool checkingVersion = true;
				bool errorResponse = false;
				string errorString = string.Empty;
				var request = new VersionCheckRequest();
				ServerManager.SendRequest(request, (jsonData) =>
				{
					var versionResponse = JsonUtility.FromJson<VersionCheckResponse>(jsonData);

					isOnValidVersion = versionResponse.success;
					checkingVersion = false;
				}, (errorMessage) =>
				{
					errorString = errorMessage;
					errorResponse = true;
					checkingVersion = false;
				});

				yield return new WaitWhile(() => checkingVersion);

				if (errorResponse)
				{
					bool retryClicked = false;
					var okRequest = new OkRequest
					{
						title = TEXT ("ui_common_error"),
						body = TEXT ("ui_server_check_connection"),
						yesText = TEXT ("ui_confirmation_retry"),
						confirmCallBack = () => { retryClicked = true; },
					};
					UI.ShowConfirmation(okRequest);
					yield return new WaitWhile(() => !retryClicked);
				}
			}

			screenLoad.ItemLoaded ();

			//****************************
			// Audio

			screenLoad.SetLoadingToken("ui_loading_initial_1");

			Audio.Init(gameObject);

			// Fixed order of attributes used wherever display attributes are listed.
			displayAttribs = new DisplayAttrib[] { DisplayAttrib.ATK, DisplayAttrib.DPS, DisplayAttrib.STR, DisplayAttrib.DEX, DisplayAttrib.INT, DisplayAttrib.DEF, DisplayAttrib.MDEF, DisplayAttrib.AGI, DisplayAttrib.RES, DisplayAttrib.LUCK };

			screenLoad.ItemLoaded ();

			// Defs
			Dictionary<string, string> defsByFilename = null;

			screenLoad.SetLoadingToken("ui_loading_defs");

			// In the editor, defs come from every .json file in the def folder, keyed by file name
			// without extension. Builds download data.tar from the versioned server URL and retry
			// through a dialog until the request completes without an error.
			if (Application.isEditor)
			{
				defsByFilename = new Dictionary<string, string>();
				var folderLocation = GetDefFolderLocation();
				foreach (var file in Directory.GetFiles(folderLocation))
				{
					if (file.EndsWith(".json"))
					{
						var className = Path.GetFileNameWithoutExtension(file);
						var json = File.ReadAllText(file);
						defsByFilename[className] = json;
					}
				}
			}
			else
			{
				// web request occurring on separate thread
				var url = string.Format("{0}/data.tar", ServerManager.versionedUrl);
				bool defsDownloaded = false;
				while (!defsDownloaded)
				{
					var defDataRequest = new WWW(url);
					yield return new WaitWhile(() => defDataRequest.isDone == false);
					if (string.IsNullOrEmpty(defDataRequest.error))
					{
						defsByFilename = ReadDataZipFile(defDataRequest.bytes);
						defsDownloaded = true;
					}
					else
					{
						bool retryClicked = false;
						var okRequest = new OkRequest
						{
							title = TEXT ("ui_common_error"),
							body = TEXT ("ui_server_check_connection"),
							yesText = TEXT ("ui_confirmation_retry"),
							confirmCallBack = () => { retryClicked = true; },
						};
						UI.ShowConfirmation(okRequest);
						yield return new WaitWhile(() => !retryClicked);
					}
				}
			}
			DefManager.LoadAllDefs(defsByFilename: defsByFilename);
			screenLoad.ItemLoaded ();

			screenLoad.SetLoadingToken("ui_loading_tables");
			// The loot table JSON is looked up by the type name LootTableData, so the defs must
			// contain an entry with that exact key, or the indexer throws.
			var lootTableDataJson = defsByFilename[typeof(LootTableData).Name];
			lootTableData = JsonUtility.FromJson<LootTableData>(lootTableDataJson);

            lootTableData.Init();
            screenLoad.ItemLoaded ();

			// load display players and cameras
			CreateDisplayPlayersAndCameras();

			// The display camera's size is remembered here and set back after EndLoading.
			float previousOrthgraphicSize = displayCamera.orthographicSize;
			displayCamera.orthographicSize = DISPLAY_CAM_LOADING_SIZE;

			screenLoad.SetLoadingToken("ui_loading_local_data");
			// Local data is loaded before TipManager because the tips are taken from it.
			localDataInstance = LoadNotificationDataFromDisk();
			TipManager.Init(localDataInstance.playerTips);

			MetricManager.Init();

			screenLoad.ItemLoaded ();

			screenLoad.SetLoadingToken("ui_loading_camera");

			// Setup camera, sound and background colors
			cameraController = Instantiate(Def.CameraController);
			CameraController.camTransform.name = "MainCam";

			mainCamera = CameraController.mainCam;
			Audio.listeningSource_T = mainCamera.transform;

			mainCamera.backgroundColor = new Color( 31f/255f, 20f/255f, 25f/255f);

			// Measured after the main camera exists; WorldToScreenDistance depends on this value.
			screenUnitsPerWorldUnit = TT_CameraExtension.GetScreenUnitsPerWorldUnit(mainCamera);

			screenLoad.ItemLoaded ();

			// Make game objects
			screenLoad.SetLoadingToken("ui_loading_game_objects");
			def.AsyncLoadDefs();

			screenLoad.ItemLoaded ();

			// Create caches

			TilemapCache.Init();

			MemoryCleanup();
			
			screenLoad.SetLoadingToken("ui_loading_social_auth");
			{
				PlatformSaveData data;
				{
					var saveFileLocation = GetSaveFileLocation();
					// A missing file or an empty guid gets replaced by default save data, and the
					// result is written back at once so the guid persists even if boot stops
					// later.
					data = LoadDataFile<PlatformSaveData>(saveFileLocation, isSerializable: true);
					if (data == null || string.IsNullOrEmpty(data.guid))
					{
						// the file was deleted, or is missing guid
						// create a basic data element and save it
						data = CreateDefaultSaveData();
					}
					SavePlatformData(data);

					string socialId = string.Empty;

					// social auth
					if (data.isNew || data.linked)
					{
						bool authFinished = false;
						Social.localUser.Authenticate((success) =>
							{
								authFinished = true;
								if (success)
								{
									var user = Social.localUser;
									socialId = user.id;
								}
							});

						yield return new WaitWhile(() => authFinished == false);
					}

					PlatformManager.Initialize(data, socialId);
				}
				// Saved again after PlatformManager has been initialized with the data.
				SavePlatformData(data);

				// play maker login
				PlatformManager.Login(ProcessPlayerData);
				
				// Blocks until the _loginProcessed flag becomes true.
				yield return new WaitWhile(() => _loginProcessed == false);
			}

			screenLoad.ItemLoaded ();

			ScreenLoad.instance.SetPlayerIdLabel();

			screenLoad.SetLoadingToken("ui_loading_iap");

			{
				var iapInitialized = false;
				var errorMessage = string.Empty;
				// Each of the three outcomes (success, failure callback, or a thrown exception)
				// releases the wait. A failure is reported through SubmitError, and loading
				// continues without IAP.
				try
				{
					UnityServices.Init((UnityServices.PurchaseSucceededEvent)TinyIAP.HandlePurchaseSucceded, (UnityServices.PurchaseFailedEvent)TinyIAP.HandlePurchaseFailed, () =>
					{
						iapInitialized = true;
					}, (error) =>
					{
						errorMessage = "[IAP] Failed to initialize IAP, error type: " + error;
						iapInitialized = true;
					});
				}
				catch (Exception e)
				{
					errorMessage = "[IAP] Exception: " + e.ToString();
					iapInitialized = true;
				}

				yield return new WaitWhile(() => iapInitialized == false);

				if (string.IsNullOrEmpty(errorMessage) == false)
				{
					SubmitError(errorMessage, string.Empty, null);
				}
			}

			screenLoad.ItemLoaded();

			screenLoad.SetLoadingToken("ui_loading_ads");
			AdManager.Initialize(transform, DefManager.globalPlayerDataFile.adNetworks);
			screenLoad.ItemLoaded();

			// FTUE!
			bool ftueNotComplete = (!playerDataNotFound && !PlayerManager.areaData.HasVisitedArea(5));

            // Screen preload
            screenLoad.SetLoadingToken("ui_loading_main_screen");
			// Preloads the same screen that the branch after EndLoading will activate, so the two
			// if-chains must stay in step.
			if (playerDataNotFound)
			{
				MetricManager.SubmitFtue(FtueStep.P0_NewPlayer);

				UI.PreLoadScreen(UISubType.ScreenCreateChar);
			}
			else if (ftueNotComplete)
			{
				UI.PreLoadScreen(UISubType.ScreenHUD);
			}
			else
			{
				UI.PreLoadScreen(UISubType.ScreenGame);
			}
            screenLoad.ItemLoaded ();

			screenLoad.SetLoadingToken("ui_loading_complete");

            // Records the screen size at the end of loading.
            _screenWidth = Screen.width;
            _screenHeight = Screen.height;

			SetGameState(GameState.Idle);

			loadComplete = true;

			LocalNotificationManager.Init();
			screenLoad.EndLoading ();

			displayCamera.orthographicSize = previousOrthgraphicSize;

			// A new player goes to character creation, an unfinished FTUE plays the intro with a
			// black cover sprite, and everyone else goes to the game screen.
			if (playerDataNotFound)
            {
				UI.SetActiveScreen(ScreenCreateChar.instance);
			}
			else if (ftueNotComplete)
			{
				// fade a black sprite for this one because it's pretty jarring at the beginning of the tutorial
				var fadeBlackSprite = CreateGenEffect(mainCamera.transform.position, GenEffectType.SinglePixel);
				// A single-pixel effect scaled by 10000 covers the whole view in black and is
				// removed after HIDE_BACKGROUND_TIMER (0.7).
				fadeBlackSprite.transform.localScale = new Vector3(10000, 10000);
				fadeBlackSprite.Sprite_SpriteRenderer.color = Color.black;
				fadeBlackSprite.curDeathTime = Game.HIDE_BACKGROUND_TIMER;

				inTutorial = true;
				StartCR(LoadIntoIntroCR());
			}
			else
			{
				UI.SetActiveScreen(ScreenGame.instance);
			}
            MemoryCleanup();
        }

		#endregion

		#region Resources

		/// <summary>
		/// Starts a Resources async load and queues it. TickAsync fires onLoaded with the asset
		/// once the load is done and then drops the request.
		/// </summary>
		public static AsyncResRequest LoadResAsync(string path, Action<UnityEngine.Object> onLoaded = null)
		{
			var request = new AsyncResRequest();
			request.value = Resources.LoadAsync(path);
			request.startTime = Time.unscaledTime;
			request.onLoaded = onLoaded;
			asyncResRequests.Add(request);
			
			return request;
		}
		
		private static void TickAsync(float dt)
		{
			var i = 0;
			// The index advances only when nothing is removed, so RemoveAt does not skip the
			// element that shifts into slot i.
			while (i < asyncResRequests.Count)
			{
				var request = asyncResRequests[i];
				
				if (request.value.isDone)
				{
					TT_DelegateExtension.SafeInvoke(request.onLoaded, request.value.asset);
					asyncResRequests.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}

        public static void UnloadRes(UnityEngine.Object Resource)
        {
            // Unity's object truthiness is false for both null and destroyed objects, so those
            // calls do nothing.
            if (Resource)
                Resources.UnloadAsset(Resource);
        }

        public static void DestroyIt(UnityEngine.Object It)
        {
            if (It)
                Destroy(It);
        }

        public static T InstPrefab<T>(T Prefab, Vector3 Position, Quaternion Rotation) where T : UnityEngine.Object
        {
            var C = Instantiate(Prefab, Position, Rotation);
            return C;
        }

        /// <summary>
        /// Spawns at the origin with no rotation, then parents the instance only when a parent is
        /// given.
        /// </summary>
        public static GameObject InstPrefab(GameObject Prefab, Transform Parent)
        {
            var C = InstPrefab(Prefab, Vector3.zero, Quaternion.identity);
            if (Parent)
            {
                C.transform.SetParentAndReset(Parent);
            }
            return C;
        }

        /// <summary>
        /// Resources.Load returns null when nothing of type T exists at the path.
        /// </summary>
        public static T LoadRes<T>(string path) where T : UnityEngine.Object
        {
            T Result = null;
            Result = Resources.Load<T>(path);
            return Result;
        }

        public static T[] LoadResAll<T>(string path) where T : UnityEngine.Object
        {
            var Result = Resources.LoadAll<T>(path);
            return Result;
        }

		#endregion

		#region General

		/// <summary>
		/// Read by Init to route a player without player data to character creation and to log the
		/// new-player FTUE metric.
		/// </summary>
		public static bool playerDataNotFound;
		static bool _loginProcessed = false;

		#endregion

		#region Statistics

        static float _statSubmitTimer;
		static bool _retrySubmitStats;
		static bool _statsSubmittedSuccesfully;
		
		#endregion

		#region GameOver

		public static bool gameOverInTransition;

		#endregion

		#region Minigames

		/// <summary>
		/// Its null state drives InMinigame.
		/// </summary>
		public static IMiniGame currentMinigame;

		#endregion

		#region Dungeons

		/// <summary>
		/// Its null state drives InDungeon.
		/// </summary>
		public static Dungeon currentDungeon;

		#endregion

		public static bool quickExit;

		#region Alternate Game Over Screens
		
		public static UISubType alternateGameOverScreenToShow = UISubType.None;

		#endregion

		#region Updates
		public static float dt;
		#endregion

		/// <summary>
		/// this is for immediate save data operations
		/// </summary>
		public static LocalData localDataInstance;

        /// <summary>
        /// Loaded from disk at the start of Init, before any other setting is read.
        /// </summary>
        public static GameSettingsData gameSettings;

		public List<GearInstance> currentGear;

        /// <summary>
        /// Screen dimensions captured when Init finishes loading.
        /// </summary>
        int _screenWidth;
        int _screenHeight;
	}
}
