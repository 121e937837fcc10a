/*
 * Whether an equipment slot is Open, Locked or Unavailable; Open is 0.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum EquipSlotState
    {
        Open,
        Locked,
        Unavailable
    }
}
