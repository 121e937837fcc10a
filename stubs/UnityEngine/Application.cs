// Part of the stand-in for the Unity engine: Application, Screen and SystemInfo, the facts about the running player.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public delegate void LowMemoryCallback();

		public static event LogCallback logMessageReceived;

		// The stand-in never runs short of memory, so nothing raises it.
		public static event LowMemoryCallback lowMemory;

		// The device the stand-in plays, EngineLoop.platform (a phone unless set otherwise); the editors take the game's editor code paths.
		public static RuntimePlatform platform { get { return EngineLoop.platform; } }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		public static bool isPlaying { get { return true; } }
		public static string identifier { get { return "com.dradalio.dq2"; } }
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				string path = EngineLoop.persistentDataPath;
				if (string.IsNullOrEmpty(path))
				{
					string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					path = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, identifier);
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath
		{
			get
			{
				if (!string.IsNullOrEmpty(EngineLoop.dataPath))
				{
					return EngineLoop.dataPath;
				}
				return FindSourceFolder(Directory.GetCurrentDirectory()) ?? FindSourceFolder(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
			}
		}

		private static string FindSourceFolder(string start)
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string src = Path.Combine(dir.FullName, "src");
				if (Directory.Exists(src) && Directory.Exists(Path.Combine(dir.FullName, "stubs")))
				{
					return src;
				}
			}
			return null;
		}

		// Nothing opens a browser here: the request is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineLoop.quitRequested = true;
		}

		internal static void OnLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}
	}

	public sealed class Screen
	{
		// A portrait phone screen.
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return Environment.MachineName; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}
}
