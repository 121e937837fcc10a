/*
 * Path directions: Straight 0, Right 1, Left 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MapPathType
    {
        Straight = 0,
        Right,
        Left
    }
}
