using UnityEngine;

namespace CALNEVEL
{
	public static class DebugLogger
	{
		public static void DebugAssert(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed");
			}
		}
	}
}
