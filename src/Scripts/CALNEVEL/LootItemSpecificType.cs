/*
 * Loot item kinds numbered 0 to 4 in declaration order, Tool 0 through Item 4.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LootItemSpecificType
    {
        Tool,
        KeyItem,
        UNUSED_was_tool_mods,
        Gear,
        Item
    }
}
