using UnityEngine;

namespace CALNEVEL
{
	public static class FFLogger
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}

		public static void LogError(string message)
		{
			Debug.LogError(message);
		}
	}
}
