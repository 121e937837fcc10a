/*
 * Has a single member, None, whose value is 0.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MapPathTriggerType
    {
        None
    }
}
