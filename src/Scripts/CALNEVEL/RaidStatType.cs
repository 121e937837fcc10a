/*
 * Raid stats from Trophies 0 to LootFound 5. Count is 6.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum RaidStatType
    {
        Trophies = 0,
        Completions,
        MonstersKills,
        Distance,
        Gold,
        LootFound,
        Count
    }
}
