/*
 * Nine loot drop categories, Currency 0 through Fish 8, in declaration order.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LootDropType
    {
        Currency,
        Xp,
        Gear,
        Item,
        KeyItem,
        Chest,
        ToolMod,
        Tool,
        Fish
    }
}
