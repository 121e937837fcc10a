using UnityEngine;

namespace CALNEVEL
{
    // ==================================================================
    // Name: GameModeChoice
    // Role: Enum assocaited with  GameModeChoiceSign
    // ==================================================================

    public enum GameModeChoice
    {
        /// <summary>
        /// Values 0 to 2 line up with GameModeChoiceSignType, so a cast maps each entry.
        /// </summary>
        MiniGame,
        Dungeon,
        Fishing
    }
}
