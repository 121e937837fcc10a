/*
 * Obstacle sizes numbered from zero: Small 0, Medium 1, Large 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ObstacleSize
    {
        Small = 0,
        Medium,
        Large
    }
}
