/*
 * Three lanes: Left 0, Center 1, Right 2. Count equals 3.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LanePosition
    {
        LeftLane,
        CenterLane,
        RightLane,
        Count
    }
}
