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

		// The game's statics as a new process finds them: each static field's value before any game ran, and which of the
		// collections they hold were empty.
		static Dictionary<FieldInfo, object> _startValues;
		static List<object> _emptyAtStart;

		public static void TakeStartValues()
		{
			_startValues = new Dictionary<FieldInfo, object>();
			_emptyAtStart = new List<object>();
			foreach (Type type in typeof(Game).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsLiteral)
					{
						continue;
					}
					object value = field.GetValue(null);
					_startValues[field] = value;
					if (value is System.Collections.ICollection collection && collection.Count == 0 && !(value is Array))
					{
						_emptyAtStart.Add(value);
					}
				}
			}
		}

		// The statics back as an app start finds them, whatever the last game (stopped mid-way, maybe) left in them.
		public static void ClearStatics()
		{
			foreach (KeyValuePair<FieldInfo, object> start in _startValues)
			{
				if (!start.Key.IsInitOnly && !ReferenceEquals(start.Key.GetValue(null), start.Value))
				{
					start.Key.SetValue(null, start.Value);
				}
			}
			foreach (object collection in _emptyAtStart)
			{
				collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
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
