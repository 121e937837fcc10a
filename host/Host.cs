// The start: what the engine, the device and the first scene do. It creates the GameObject holding Game (as Unity
// loading the first scene would) and runs the engine stand-in's frames, 60 a second, until Application.Quit or for
// the seconds given on the command line. The player's touches come as lines on standard input, handled between frames:
//   tap NAME    a finger down on the middle of the active object of that name on the screen, lifted a frame later;
//               the touch is delivered as NGUI's UICamera delivers one; while a popup or sub screen stands, only its
//               own objects are on the screen to tap (and to list)
//   tap NAME N  the same on the Nth (from 1, in the order `list` prints) of several objects of that name
//   keys TEXT   TEXT typed into the selected input field
//   back        the phone's back button pressed and let go (KeyCode.Escape, down during the next frame)
//   list        the names of the active objects on the screen that take clicks, then (after "world:") the names of
//               the world's objects drawn on the screen (not their parts) and where (X Y)
//   text [PART] the texts the screen shows: each active, visible label on the screen (whose name holds PART, if given)
//               and its text
//   touch X Y [SECONDS]            a finger down on that screen point (pixels from the bottom left of 1080x1920),
//                                  held for the seconds given (0.1 if none), then lifted
//   touch NAME [SECONDS]           the same on the point where the active world object of that name is drawn
//   swipe X1 Y1 X2 Y2 [SECONDS]    a finger down on the first point, moved to the second over the seconds given (0.5 if
//                                  none), then lifted
// While the finger is down, the lines after it wait.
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

	// The finger on the screen: where it went down, where it is lifted, the frames it stays down and those gone by.
	static Vector3 _fingerFrom;
	static Vector3 _fingerTo;
	static int _fingerFrames;
	static int _fingerFrame = -1;
	// The object a tap went down on, touched when the finger is lifted.
	static GameObject _tapped;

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
			if (_fingerFrame >= 0)
			{
				MoveFinger();
			}
			while (_fingerFrame < 0 && _lines.TryDequeue(out line))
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
		else if (command == "back")
		{
			Input.PressKey(KeyCode.Escape);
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
			Console.WriteLine("world:");
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				Vector3 point;
				if (go.transform.parent == null && DrawnAt(go, out point))
				{
					Console.WriteLine(go.name + " " + (int)point.x + " " + (int)point.y);
				}
			}
		}
		else if (command == "text")
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				UILabel l = go.GetComponent<UILabel>();
				if (l != null && go.activeInHierarchy && l.alpha > 0f && !string.IsNullOrEmpty(l.text) && ScreensShown(go)
					&& (argument.Length == 0 || go.name.Contains(argument)))
				{
					Console.WriteLine("  " + go.name + ": " + l.text.Replace("\n", " | "));
				}
			}
		}
		else if (command == "touch" || command == "swipe")
		{
			Touch(command, argument);
		}
		else if (command.Length > 0)
		{
			Console.WriteLine("commands: tap NAME, keys TEXT, back, list, text [PART], touch X Y [SECONDS], touch NAME [SECONDS], swipe X1 Y1 X2 Y2 [SECONDS]");
		}
	}

	// The finger goes down on the first point; MoveFinger moves it on, frame by frame, and lifts it.
	static void Touch(string command, string argument)
	{
		string[] words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int points = command == "swipe" ? 4 : 2;
		float[] numbers = new float[points + 1];
		int count = 0;
		while (count < words.Length && count <= points && float.TryParse(words[count], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[count]))
		{
			count++;
		}
		if (command == "touch" && count == 0 && words.Length > 0)
		{
			// a name, and maybe the seconds after it; the last such object to come into the scene, the one drawn on top
			string name = argument;
			int last = argument.LastIndexOf(' ');
			count = 2;
			if (last > 0 && float.TryParse(argument.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[2]))
			{
				name = argument.Substring(0, last);
				count = 3;
			}
			bool found = false;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				Vector3 point;
				if (go.name == name && DrawnAt(go, out point))
				{
					numbers[0] = point.x;
					numbers[1] = point.y;
					found = true;
				}
			}
			if (!found)
			{
				Console.WriteLine("touch: no active world object " + name + " is drawn on the screen");
				return;
			}
		}
		else if (count < points || count != words.Length)
		{
			Console.WriteLine("usage: touch X Y [SECONDS], touch NAME [SECONDS], swipe X1 Y1 X2 Y2 [SECONDS]");
			return;
		}
		_fingerFrom = new Vector3(numbers[0], numbers[1], 0f);
		_fingerTo = points == 4 ? new Vector3(numbers[2], numbers[3], 0f) : _fingerFrom;
		float seconds = count > points ? numbers[points] : points == 4 ? 0.5f : 0.1f;
		_fingerFrames = Math.Max(1, (int)Math.Round(seconds / FRAME_TIME));
		_fingerFrame = 0;
		Input.SetMouse(true, _fingerFrom);
	}

	static void MoveFinger()
	{
		_fingerFrame++;
		if (_fingerFrame < _fingerFrames)
		{
			Input.SetMouse(true, Vector3.Lerp(_fingerFrom, _fingerTo, (float)_fingerFrame / (_fingerFrames - 1)));
		}
		else
		{
			Input.SetMouse(false, _fingerTo);
			_fingerFrame = -1;
			if (_tapped != null)
			{
				UICamera.Notify(_tapped, "OnPress", false);
				UICamera.Notify(_tapped, "OnClick", null);
				_tapped = null;
			}
		}
	}

	// Where an active world object (not of the UI) is drawn on the screen, if it is: the middle of its sprite, or of its
	// children's.
	static bool DrawnAt(GameObject go, out Vector3 point)
	{
		point = Vector3.zero;
		Camera camera = CameraController.mainCam;
		SpriteRenderer sprite = go.transform.GetComponentInChildren<SpriteRenderer>();
		if (camera == null || !go.activeInHierarchy || go.layer == LayerMask.NameToLayer("UI") || sprite == null)
		{
			return false;
		}
		point = ScreenPoint(camera, sprite.bounds.center);
		return OnScreen(point);
	}

	// The finger goes down on the middle of the Nth such object on the screen, or (n = 0) of the last to come into the
	// scene, the one drawn on top; lifted in the next frame, it delivers the touch as NGUI's UICamera would.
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
		Vector3 point;
		if (target == null || !ShownAt(target, out point))
		{
			Console.WriteLine("tap: no active object " + name + " on the screen takes clicks"
				+ (Top() != null ? " in " + Top().name + ", which covers the screen" : ""));
			return;
		}
		_fingerFrom = point;
		_fingerTo = point;
		_fingerFrames = 1;
		_fingerFrame = 0;
		_tapped = target;
		Input.SetMouse(true, point);
		UICamera.Notify(target, "OnPress", true);
	}

	// Where an object is on the screen, if it is: the middle of its collider. One of the UI is on the screen when the
	// screens holding it are.
	static bool ShownAt(GameObject go, out Vector3 point)
	{
		Transform root = go.transform;
		while (root.parent != null)
		{
			root = root.parent;
		}
		bool ui = UI.uiRoot != null && root == UI.uiRoot.transform;
		Camera camera = ui ? UI.camera : CameraController.mainCam;
		point = Vector3.zero;
		if (camera == null)
		{
			return false;
		}
		point = ScreenPoint(camera, go.GetComponent<Collider2D>().bounds.center);
		return ui ? ScreensShown(go) : OnScreen(point);
	}

	// Whether the screens holding an object of the UI (ScreenGame's inner screens among them) have their middles on
	// the screen, not moved off or hidden away. Their parts are laid out without the art's sizes, so a part's own middle
	// may fall outside; not a part of the top bar, laid out by its anchors at the screen's top, whose own middle counts:
	// the shop's shortcuts are slid up off the screen but on the shop page. As NGUI's UICamera, none is shown whose own
	// alpha, or a parent widget's or panel's, is 0 (a faded side page).
	static bool ScreensShown(GameObject go)
	{
		for (Transform t = go.transform; t != null && UI.camera != null; t = t.parent)
		{
			UIRect rect = t.GetComponent<UIRect>();
			if (rect != null && rect.alpha < 0.001f)
			{
				return false;
			}
			if ((t.GetComponent<UIBase>() != null || t.GetComponent<UIInnerScreen>() != null) && !OnScreen(ScreenPoint(UI.camera, t.position))
				|| t.GetComponent<CmpTopInfo>() != null && !OnScreen(ScreenPoint(UI.camera, go.transform.position)))
			{
				return false;
			}
		}
		return true;
	}

	static Vector3 ScreenPoint(Camera camera, Vector3 position)
	{
		Vector3 viewport = camera.WorldToViewportPoint(position);
		return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
	}

	static bool OnScreen(Vector3 point)
	{
		return point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height;
	}

	// The popup or sub screen standing, if one does: it covers the screen under it, and the UI gives it the focus.
	static UIBase Top()
	{
		return UI.activePopup != null ? UI.activePopup : UI.activeSubscreen;
	}

	// An active object on the screen, not under a popup or sub screen, with an enabled collider and a script that handles
	// OnClick.
	public static bool TakesClicks(GameObject go)
	{
		Collider2D collider = go.GetComponent<Collider2D>();
		Vector3 point;
		if (!go.activeInHierarchy || collider == null || !collider.enabled || !ShownAt(go, out point)
			|| Top() != null && !go.transform.IsChildOf(Top().transform))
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
