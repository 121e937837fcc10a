/*
 * Platforms: Editor 0, Android 1, IOS 2, with Unknown 3 last.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum PlatformType
    {
        Editor = 0,
        Android,
        IOS,
        Unknown
    }
}
