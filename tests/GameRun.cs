using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Runs the game for the tests as the start does: the game-server stand-in on a free port of 127.0.0.1 (in this
	// process), the GameObject holding Game, and the engine stand-in's frames; a touch is delivered as the host's `tap`.
	public static class GameRun
	{
		const float FRAME_TIME = 1f / 60f;

		static string _serverUrl;

		public static string folder;

		public static void StartServer()
		{
			if (_serverUrl != null)
			{
				return;
			}
			folder = Path.Combine(Path.GetTempPath(), "calnevel-tests-" + Guid.NewGuid().ToString("N"));
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string src = Path.Combine(RepoFolder(), "src");
			string[] args = { "--port", port.ToString(), "--state", Path.Combine(folder, "server"), "--data", Path.Combine(src, "DefFiles") };
			Thread server = new Thread(() => GameServer.Server.Main(args));
			server.IsBackground = true;
			server.Start();
			_serverUrl = "http://127.0.0.1:" + port;
			Until(() => Answers(port), 10f);
			Environment.SetEnvironmentVariable("CALNEVEL_SERVER_URL", _serverUrl);
		}

		// The repository, found from this file's path as the compiler saw it (the tests may run from any build folder).
		static string RepoFolder([CallerFilePath] string path = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), ".."));
		}

		// Listening, seen without connecting: a connection made while HttpListener.Start is still setting up crashes it
		// (its first accept then completes at once, before the listener's lock exists).
		static bool Answers(int port)
		{
			foreach (IPEndPoint endPoint in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners())
			{
				if (endPoint.Port == port)
				{
					Thread.Sleep(100);
					return true;
				}
			}
			return false;
		}

		// A fresh start of the app on the device whose storage is the named folder.
		public static void Launch(string device)
		{
			StartServer();
			EngineLoop.Reset();
			EngineLoop.dataPath = Path.Combine(RepoFolder(), "src");
			EngineLoop.persistentDataPath = Path.Combine(folder, device);
			Rules.ClearStatics();
			new GameObject("Game").AddComponent<Game>();
		}

		// The app started again on the device it ran on, until the player's sign-in has brought them to the game screen.
		public static void Relaunch()
		{
			Launch(Path.GetFileName(EngineLoop.persistentDataPath));
			Assert.True(Until(() => UI.activeScreen is ScreenGame));
		}

		// A new player on a new device (or on the one named), from the first start to the game screen: English, the
		// character created, the intro walked out of Dash Town (the lines of Ember and Mona tapped on), then the run left
		// from the options and its battle-over screen. The game's tips count as seen on the device (the start test
		// follows one), so that none leads the player away on the way back from a run.
		public static void ToGameScreen(string device = null)
		{
			Launch(device ?? "device-" + Guid.NewGuid().ToString("N"));
			Assert.True(Until(() => UI.activeScreen is ScreenLoad && Tap("BG", 1)));
			Assert.True(Until(() => UI.activeScreen is ScreenCreateChar && Tap("Create")));
			Assert.True(Until(() => Game.inTutorial && Game.state == GameState.Playing));
			Assert.True(Until(() => !Game.inTutorial || Tap("TapArea") && false, 120f));
			Assert.True(Until(() => Tap("Options")));
			Assert.True(Until(() => Tap("QuitButton")));
			Assert.True(Until(() => UI.activeScreen is ScreenGame || Tap("ContinueButton") && false));
			for (int i = 0; i < Game.localDataInstance.playerTips.Count; i++)
			{
				Game.localDataInstance.playerTips[i] = TipState.Seen;
			}
			Game.SaveLocalDataToDisk();
		}

		// Runs frames until done answers true; false if it hasn't within the seconds of real time given.
		public static bool Until(Func<bool> done, float seconds = 30f)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				EngineLoop.RunFrame(FRAME_TIME);
				Thread.Sleep(1);
			}
			return true;
		}

		public static void Frames(float seconds)
		{
			EngineLoop.RunSeconds(seconds, FRAME_TIME);
		}

		// A touch on the Nth (from 1) active object of that name that takes clicks, or (n = 0) the last to come into the scene.
		public static bool Tap(string name, int n = 0)
		{
			GameObject target = null;
			int count = 0;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				Collider2D collider = go.GetComponent<Collider2D>();
				if (go.name == name && go.activeInHierarchy && collider != null && collider.enabled && (n == 0 || ++count == n))
				{
					target = go;
					if (n > 0)
					{
						break;
					}
				}
			}
			if (target == null)
			{
				return false;
			}
			Tap(target);
			return true;
		}

		// A touch on that object with the finger on that screen point for a frame, as the host's `tap` gives it.
		public static void Tap(GameObject target, Vector3 screenPoint)
		{
			Input.SetMouse(true, screenPoint);
			UICamera.Notify(target, "OnPress", true);
			Frames(FRAME_TIME);
			Input.SetMouse(false, screenPoint);
			Tap(target);
		}

		// A touch on that object.
		public static void Tap(GameObject target)
		{
			UICamera.Notify(target, "OnPress", true);
			UICamera.Notify(target, "OnPress", false);
			UICamera.Notify(target, "OnClick", null);
		}
	}
}
