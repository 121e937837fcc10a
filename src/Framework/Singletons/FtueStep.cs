namespace CALNEVEL
{
    // WARNING: Since this enum gets serialized we should stick to appending new
    // enums to the end of the enum list to prevent users losing their progress
    public enum FtueStep
    {
        /// <summary>
        /// P0_NewPlayer is 0, the default; P1_DefeatGrunt3 is 17, so a step appended after it
        /// becomes 18.
        /// </summary>
        P0_NewPlayer,
        P0_CreatedCharacter,

        P0_EmberDialog_0_0,
        P0_EmberDialog_0_1,
        P0_EmberDialog_0_2,
        P0_FadedIn,

        P0_EmberDialog_1_0,
        P0_EmberDialog_1_1,
        P0_EmberMerged,


        P1_EmberDialog_2_0,
        P1_ElderDialog_0_0,
        P1_AcquiredSword,

        P1_FinishedBlockTut,

        P1_ReachedHills,

        P1_FinishedAttackTut,

        P1_DefeatGrunt1,
        P1_DefeatGrunt2,
        P1_DefeatGrunt3
    }
}
