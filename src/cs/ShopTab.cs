/*
 * Shop tabs: Gear 0 and Items 1, with Other at 3 after the entry at 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ShopTab
    {
        Gear = 0,
        Items,
        UNUSED_was_tool_mods,
        Other
    }
}
