/*
 * Holds a path prefix constant. Its trailing slash lets a name be appended directly.
 */
using UnityEngine;

namespace CALNEVEL
{
    public static class ResourcePaths
	{
		public const string ANIMATIONS_REFS = "Animations/";
	}
}
