/*
 * Super animations: None 0, WarriorAttack 1, WarriorAttack2 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum PlayerSuperAnimations
    {
        None = 0,
        WarriorAttack,
        WarriorAttack2
    }
}
