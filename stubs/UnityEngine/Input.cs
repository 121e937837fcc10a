// Part of the stand-in for the Unity engine: Input and Touch. There is no input device: nothing is pressed or touched
// unless the host or a test moves the mouse with SetMouse (not Unity API), as a finger on the screen would, or
// presses a key with PressKey (not Unity API), as the phone's back button (KeyCode.Escape) would.
namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Input
	{
		private static bool _held;
		private static int _changedFrame = -1;
		private static Vector3 _position;
		private static KeyCode _key;
		private static int _keyFrame = -1;

		public static Vector3 mousePosition { get { return _position; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }

		public static bool GetKey(KeyCode key)
		{
			return GetKeyDown(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return key == _key && _keyFrame == Time._frameCount;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && _held;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _held && _changedFrame == Time._frameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && !_held && _changedFrame == Time._frameCount;
		}

		// Not Unity API: the left button pressed (held) or lifted at a screen position (pixels); a press or a lift is seen
		// by GetMouseButtonDown/Up during the next frame only.
		public static void SetMouse(bool held, Vector3 position)
		{
			if (held != _held)
			{
				_held = held;
				_changedFrame = Time._frameCount + 1;
			}
			_position = position;
		}

		// Not Unity API: a key pressed and let go; it is seen held and down during the next frame only.
		public static void PressKey(KeyCode key)
		{
			_key = key;
			_keyFrame = Time._frameCount + 1;
		}

		internal static void Reset()
		{
			_keyFrame = -1;
			_held = false;
			_changedFrame = -1;
			_position = Vector3.zero;
		}
	}
}
