/*
 * Dungeon ids with fixed, non-consecutive values 7, 15 and 20.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum DungeonId
    {
        GoblinFortress = 7,
        ForestTemple = 15,
        DoomCastle = 20
    }
}
