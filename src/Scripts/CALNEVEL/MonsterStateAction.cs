/*
 * Monster actions: None 0, then Idle and the combat actions at 1 to 4, then peaceful actions from
 * Sleep 5 to Wake 13.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MonsterStateAction
    {
        None = 0,
        Idle,
        MeleeAtk,
        RangedAtk,
        Ability,
        
        // Peaceful
        Sleep,
        Work,
        Surprised,
        Happy,
        Converse,
        RunAway,
        Wander,
        FunIdle,
        Wake
    }
}
