/*
 * Transfer modes: Battle 0 and Rewards 1.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LootTransferMode
    {
        Battle,
        Rewards
    }
}
