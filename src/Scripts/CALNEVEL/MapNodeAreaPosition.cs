/*
 * Node positions within an area: AreaMiddle 0, AreaStart 1, AreaEnd 2. Middle comes first.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MapNodeAreaPosition
    {
        AreaMiddle = 0,
        AreaStart,
        AreaEnd
    }
}
