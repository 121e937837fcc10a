/*
 * Conditions for unlocking a guild icon, from purchases to raid, trophy and membership goals,
 * numbered Default 0 through Other 16.
 */
namespace CALNEVEL
{
    public enum GuildIconUnlockTypes
    {
        /// <summary>
        /// Default is 0, the value any unassigned field holds.
        /// </summary>
        Default,
        GoldPurchase,
        GemPurchase,
        TrophiesDuringTime,
        UniqueMemberContributions,
        GuildExistenceInYears,
        AccruedPowerupUse,
        SpecificRaidCompletedCount,
        AnyRaidsCompletedCount,
        CompleteRaidsInSeason,
        GuildRank1AtTimeSpanEnd,
        CompleteRaidDuringEvent,
        MembersMonsterKillsDuringRaid,
        MembersGoldCollectedDuringRaid,
        GuildLevelUpgrade,
        TrophyCount,
        Other,
    }
}
