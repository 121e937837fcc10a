/*
 * Item categories from Battle 0 to Quest 4. None is -1 and Count is 5.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ItemType
    {
        None = -1,
        Battle,
        Material,
        Consumable,
        Key,
        Quest,
        Count
    }
}
