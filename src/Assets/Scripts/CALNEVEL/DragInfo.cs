/*
 * Holds one drag's elapsed time, distance and 2D direction together.
 */
using UnityEngine;

namespace CALNEVEL
{
    public struct DragInfo
    {
        public float time;
        public float dist;
        public Vector2 dir;
    }
}
