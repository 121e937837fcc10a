/*
 * Eight rarity values, from Basic 0 to Common 7. Normal 6 and Common 7 come after Other.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MonsterRarity
    {
        Basic = 0,
        Elite,
        Rare,
        Unique,
        Boss,
        Other,
        Normal,
        Common
    }
}
