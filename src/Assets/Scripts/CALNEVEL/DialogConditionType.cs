using UnityEngine;

namespace CALNEVEL
{
    // ==================================================================
    // Role: Types of dialog conditions.
    // ==================================================================

    /// <summary>
    /// enum of condition types for dialog items
    /// </summary>
    public enum DialogConditionType
    {
        /// <summary>
        /// Values are implicit, MonsterKills being 0; adding a type anywhere but the end shifts
        /// every later value.
        /// </summary>
        MonsterKills,
        KilledByMonster,
        TraveledToNode,
        QuestComplete,
        QuestStep,
        KeyItem,
        HasTool,
        PlayerLevel,
        PlayerClass,
        HasTurnInItems,
        DialogueSeen
    }
}
