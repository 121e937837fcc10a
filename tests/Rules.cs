using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using CALNEVEL;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The game's state for the rule tests, set up as Game.Init sets it up: the defs of src/DefFiles in DefManager and
	// Game.lootTableData, the local data, ServerManager talking to the game-server stand-in; NewPlayer signs a new player
	// up through PlatformManager and takes its data as ScreenCreateChar does.
	public static class Rules
	{
		// What ServerManager handed to the callbacks given to it, in order.
		public static readonly List<string> calls = new List<string>();

		static Dictionary<string, string> _defFiles;

		public static string SrcFolder([CallerFilePath] string path = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "src"));
		}

		// The def files by class name, as Game.Init reads them in the editor; a copy the caller may change.
		public static Dictionary<string, string> DefFiles()
		{
			if (_defFiles == null)
			{
				_defFiles = new Dictionary<string, string>();
				foreach (string file in Directory.GetFiles(Path.Combine(SrcFolder(), "DefFiles"), "*.json"))
				{
					_defFiles[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
				}
			}
			return new Dictionary<string, string>(_defFiles);
		}

		// The def files with one of them changed.
		public static Dictionary<string, string> DefFilesWith(string name, Action<JObject> change)
		{
			Dictionary<string, string> files = DefFiles();
			JObject json = JObject.Parse(files[name]);
			change(json);
			files[name] = json.ToString();
			return files;
		}

		public static void LoadDefs(Dictionary<string, string> files = null)
		{
			files = files ?? DefFiles();
			DefManager.LoadAllDefs(true, files);
			Game.lootTableData = JsonUtility.FromJson<LootTableData>(files[typeof(LootTableData).Name]);
			Game.lootTableData.Init();
		}

		// A fresh device running the game object, without Game.Init's boot (its coroutine is stopped at once).
		public static Game NewGame(Dictionary<string, string> defFiles = null)
		{
			GameRun.StartServer();
			EngineLoop.Reset();
			EngineLoop.dataPath = SrcFolder();
			EngineLoop.persistentDataPath = Path.Combine(GameRun.folder, "rules-" + Guid.NewGuid().ToString("N"));
			ClearStatics();
			Game game = new GameObject("Game").AddComponent<Game>();
			game.StopAllCoroutines();
			LoadDefs(defFiles);
			Game.displayPlayer = UnityEngine.Object.Instantiate(Game.Def.displayPlayer);
			Game.displayPlayer.Init();
			Game.localDataInstance = Game.LoadNotificationDataFromDisk();
			MetricManager.Init();
			calls.Clear();
			ServerManager.SetPlayerIdAndToken(0, string.Empty);
			ServerManager.Initialize(game, e => calls.Add("error " + e.message), () => calls.Add("invalidSession"),
				v => calls.Add("versionMismatch " + v), () => calls.Add("highLoad"), () => calls.Add("inMaintenance"),
				t => calls.Add("maintenanceTime " + t), t => calls.Add("newVersionTime " + t), p => calls.Add("banned " + p));
			return game;
		}

		// A new player signed up on a fresh device, as after creating the character.
		public static Player NewPlayer(Dictionary<string, string> defFiles = null)
		{
			Game game = NewGame(defFiles);
			PlatformManager.Initialize(new PlatformSaveData { guid = Guid.NewGuid().ToString(), isNew = true }, string.Empty);
			bool loggedIn = false;
			PlatformManager.Login((data, found, guid, mismatch) => loggedIn = true);
			Wait(() => loggedIn);
			PlayerData playerData = null;
			PlatformManager.CreatePlayer(new CreatePlayerData { gender = "male" }, data => playerData = data);
			Wait(() => playerData != null);
			Game.SetPlayerData(playerData);
			Game.currentStats = new GameStats();
			game.currentGear = PlayerManager.GetAllGear();
			return Game.player;
		}

		// A new player entered into battle (Player.Reset is the battle's entry point): full hp and ap, its tools ready.
		public static Player NewFighter(Dictionary<string, string> defFiles = null)
		{
			Player player = NewPlayer(defFiles);
			player.gameObject.SetActive(true);
			player.Reset();
			Game.cameraController = UnityEngine.Object.Instantiate(Game.Def.CameraController);
			Game.mainCamera = CameraController.mainCam;
			// the damage numbers and hp bars of the battle go under the HUD: its screen object, without its widgets
			GameObject hud = new GameObject("ScreenHUD");
			hud.SetActive(false);
			ScreenHUD.instance = hud.AddComponent<ScreenHUD>();
			ScreenHUD.instance.cachedTransform = hud.transform;
			return player;
		}

		public static void Wait(Func<bool> done)
		{
			Assert.True(GameRun.Until(done, 10f), "timed out");
		}

		// The statics an app start finds clear, that a game stopped mid-way may have left set.
		public static void ClearStatics()
		{
			// a request in flight when its game's objects were destroyed would hold the queue forever
			CurrentRequest.SetValue(null, null);
			Game.player = null;
			Game.currentStats = null;
			ScreenHUD.instance = null;
			QuestManager.sendingInStepComplete = QuestManager.turningInQuestItems = CmpQuestComplete.showingCmp = false;
			CmpQuestComplete.instance = null;
			CmpQuestComplete.onClose = null;
			UnityServices.StoreController = null;
			UnityServices.ExtensionProvider = null;
			// the boot waits for its own sign-in, not the last game's
			Game.playerDataNotFound = false;
			typeof(Game).GetField("_loginProcessed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			// a new process ends its first run on the screen of UISubType 0 (ScreenGame), the field's default
			Game.alternateGameOverScreenToShow = default(UISubType);
			// the pools hold objects of the scene the last game left, destroyed since
			foreach (string pool in new string[] { "componentPools", "gameObjectPools", "tinyCmpPools" })
			{
				((System.Collections.IDictionary)typeof(ObjectPooling).GetField(pool, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			}
		}

		static FieldInfo CurrentRequest
		{
			get { return typeof(ServerManager).GetField("currentRequest", BindingFlags.NonPublic | BindingFlags.Static); }
		}

		// After a test: frames until no request is left in flight, then the statics cleared, for the next test (whichever its
		// set-up) to start as the app does.
		public static void Finish()
		{
			GameRun.Until(() => CurrentRequest.GetValue(null) == null, 10f);
			ClearStatics();
		}

		// Runs frames until the server has answered everything sent so far.
		public static void Settle()
		{
			bool answered = false;
			ServerManager.SendRequest(new AuthenticatedServerRequest { function = "PlayerService.TimeSync" }, json => answered = true);
			Wait(() => answered);
		}
	}
}
