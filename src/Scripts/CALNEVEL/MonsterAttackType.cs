/*
 * Monster attack kinds: Melee 0, Ranged 1 and Ability 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MonsterAttackType
    {
        Melee,
        Ranged,
        Ability
    }
}
