/*
 * Two chest kinds: Mystery 0 and SuperMystery 1.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MysteryChestType
    {
        Mystery = 0,
        SuperMystery
    }
}
