/*
 * Droplet lifecycle states: Alive 0, Dying 1 and Dead 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LootDropletState
    {
        Alive = 0,
        Dying,
        Dead
    }
}
