/*
 * Summon kinds: None 0 and ReaperSummon 1.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MonsterSummon
    {
        None = 0,
        ReaperSummon
    }
}
