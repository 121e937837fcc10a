/*
 * Returns a fixed developer web address string.
 */
using UnityEngine;

namespace CALNEVEL
{
	public static class LocalSettings
	{
		public static string GetDeveloperUrl()
		{
			return "https://developer.studio.example";
		}
	}
}
