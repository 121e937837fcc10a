using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// enum for the types of info available on a stump.
    /// </summary>
    public enum GameModeChoiceSignType
    {
        /// <summary>
        /// Values line up with GameModeChoice: Minigame 0, Dungeon 1, Fishing 2.
        /// </summary>
        Minigame,
        Dungeon,
        Fishing
    }
}
