/*
 * Specific ways a guild banner can be unlocked, numbered Default 0 through Awarded 16 in declared
 * order.
 */
namespace CALNEVEL
{
    public enum GuildBannerUnlockSubTypes
    {
        /// <summary>
        /// Default is 0, the value any unassigned field holds.
        /// </summary>
        Default,
        GoldPurchase,
        GemPurchase,
        Trophies,
        Contributions,
        GoldPowerUps,
        GemPowerUps,
        ClassLevelup,
        PlotFlag,
        MonsterMastery,
        RaidCompleted,
        RaidsCompletedCount,
        GuildRank1AtTimeSpanEnd,
        MonthsMembershipInGuild,
        GuildLevelUpgrade,
        MonetaryReward,
        Awarded,
    }
}
