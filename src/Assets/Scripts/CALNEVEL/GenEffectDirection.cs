/*
 * Eight directions stepping counterclockwise from Right 0 to BottomRight 7.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum GenEffectDirection
    {
        Right,
        TopRight,
        Top,
        TopLeft,
        Left,
        BottomLeft,
        Bottom,
        BottomRight
    }
}
