// The start: what the engine, the device and the first scene do. It creates the GameObject holding Game (as Unity
// loading the first scene would) and runs the engine stand-in's frames, 60 a second, until Application.Quit or for
// the seconds given on the command line. The player's touches come as lines on standard input, handled between frames:
//   tap NAME    a touch on the active object of that name, delivered as NGUI's UICamera delivers one
//   tap NAME N  the same on the Nth (from 1, in the order `list` prints) of several objects of that name
//   keys TEXT   TEXT typed into the selected input field
//   list        the names of the active objects that take clicks
// CALNEVEL_DEVICE_DATA, if set, is the device's storage folder (Application.persistentDataPath).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using CALNEVEL;
using UnityEngine;

public static class Host
{
	const float FRAME_TIME = 1f / 60f;

	static readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();

	public static void Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
		string deviceData = Environment.GetEnvironmentVariable("CALNEVEL_DEVICE_DATA");
		if (!string.IsNullOrEmpty(deviceData))
		{
			EngineLoop.persistentDataPath = deviceData;
		}

		Thread reader = new Thread(ReadLines);
		reader.IsBackground = true;
		reader.Start();

		new GameObject("Game").AddComponent<Game>();

		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		while (!EngineLoop.quitRequested && frames * (double)FRAME_TIME < seconds)
		{
			string line;
			while (_lines.TryDequeue(out line))
			{
				Handle(line.Trim());
			}
			EngineLoop.RunFrame(FRAME_TIME);
			frames++;
			long wait = (long)(frames * (double)FRAME_TIME * 1000) - clock.ElapsedMilliseconds;
			if (wait > 0)
			{
				Thread.Sleep((int)wait);
			}
		}
	}

	static void ReadLines()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			_lines.Enqueue(line);
		}
	}

	static void Handle(string line)
	{
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		if (command == "tap")
		{
			int n;
			int last = argument.LastIndexOf(' ');
			if (last > 0 && int.TryParse(argument.Substring(last + 1), out n))
			{
				Tap(argument.Substring(0, last), n);
			}
			else
			{
				Tap(argument, 0);
			}
		}
		else if (command == "keys")
		{
			if (UIInput.selection != null)
			{
				UIInput.selection.value += argument;
			}
			else
			{
				Console.WriteLine("keys: no input field is selected");
			}
		}
		else if (command == "list")
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (TakesClicks(go))
				{
					Console.WriteLine(go.name);
				}
			}
		}
		else if (command.Length > 0)
		{
			Console.WriteLine("commands: tap NAME, keys TEXT, list");
		}
	}

	// The touch lands on the Nth such object, or (n = 0) on the last to come into the scene, the one drawn on top.
	static void Tap(string name, int n)
	{
		GameObject target = null;
		int count = 0;
		foreach (GameObject go in EngineLoop.SceneObjects())
		{
			if (go.name == name && TakesClicks(go) && (n == 0 || ++count == n))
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
			Console.WriteLine("tap: no active object " + name + " takes clicks");
			return;
		}
		UICamera.Notify(target, "OnPress", true);
		UICamera.Notify(target, "OnPress", false);
		UICamera.Notify(target, "OnClick", null);
	}

	// An active object with an enabled collider and a script that handles OnClick.
	static bool TakesClicks(GameObject go)
	{
		Collider2D collider = go.GetComponent<Collider2D>();
		if (!go.activeInHierarchy || collider == null || !collider.enabled)
		{
			return false;
		}
		foreach (MonoBehaviour mb in go.transform.GetComponents<MonoBehaviour>())
		{
			for (Type t = mb.GetType(); mb.enabled && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
				{
					return true;
				}
			}
		}
		return false;
	}
}
