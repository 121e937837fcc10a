/*
 * Inventory slot groups. None is -1, so Gear starts at 0 and Materialsbar is 6.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum InvSlotsType
    {
        None = -1,
        Gear,
        Items,
        Abilities,
        Tools,
        ToolMod,
        Other,
        Materialsbar
    }
}
