/*
 * Ten tiers whose values are one less than the number in their names: Tier1 is 0 and Tier10 is 9.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MonsterTier
    {
        Tier1 = 0,
        Tier2,
        Tier3,
        Tier4,
        Tier5,
        Tier6,
        Tier7,
        Tier8,
        Tier9,
        Tier10
    }
}
