/*
 * Character creation states: Idle 0, CreatingAccount 1, CheckingPlatformLogin 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ScreenCreateCharState
    {
        Idle = 0,
        CreatingAccount,
        CheckingPlatformLogin
    }
}
