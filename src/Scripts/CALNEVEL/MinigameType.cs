/*
 * Minigame kinds: Archery 0, ChooseChest 1, MinecartMadness 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MinigameType
    {
        Archery = 0,
        ChooseChest,
        MinecartMadness
    }
}
