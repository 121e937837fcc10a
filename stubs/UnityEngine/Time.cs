// Part of the stand-in for the Unity engine: Time, the frame clock that the engine loop advances (time scale stays 1).
namespace UnityEngine
{
	public class Time
	{
		internal static double _time;
		internal static int _frameCount;
		private static float _deltaTime;

		public static float time { get { return (float)_time; } }
		public static float timeSinceLevelLoad { get { return (float)_time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float unscaledTime { get { return (float)_time; } }
		public static float unscaledDeltaTime { get { return _deltaTime; } }
		public static float realtimeSinceStartup { get { return (float)_time; } }

		internal static void Advance(float delta)
		{
			_frameCount++;
			_deltaTime = delta;
			_time += delta;
		}

		internal static void Reset()
		{
			_time = 0;
			_deltaTime = 0f;
			_frameCount = 0;
		}
	}
}
