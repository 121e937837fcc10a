/*
 * Two request kinds: RestockNook is 0 and RepairRod is 1.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum GemsAdOrLeaveRequestType
    {
        RestockNook,
        RepairRod
    }
}
