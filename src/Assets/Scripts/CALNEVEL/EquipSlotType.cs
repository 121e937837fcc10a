/*
 * Slot kinds run Weapon 0 to Tool 6 after None -1, so Count is 7.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum EquipSlotType
    {
        None = -1,
        Weapon,
        Armor,
        Helmet,
        Accessory,
        Item,
        Ability,
        Tool,

        Count
    }
}
