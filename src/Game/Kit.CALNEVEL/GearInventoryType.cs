/*
 * Gear inventory kinds numbered Inventory 0 through BattleUnclaimed 4.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum GearInventoryType
    {
        Inventory,
        Claimed,
        Reward,
        RewardsUnclaimed,
        BattleUnclaimed
    };
}
