using UnityEngine;

namespace CALNEVEL
{
	public static class TTDebug
	{
		public static void LogError(string message)
		{
			Debug.LogError(message);
		}
	}
}
