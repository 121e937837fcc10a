/*
 * Two rule kinds: SpecificMonsterIds 0 and OnlyBosses 1.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LootTableRuleType
    {
        SpecificMonsterIds,
        OnlyBosses
    }
}
