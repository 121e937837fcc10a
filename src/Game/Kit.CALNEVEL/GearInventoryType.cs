using TT.Data;
using UnityEngine;

namespace CALNEVEL
{
    public enum GearInventoryType
    {
        Inventory,
        Claimed,
        Reward
    };
}
