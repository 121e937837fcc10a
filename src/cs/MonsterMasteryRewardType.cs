/*
 * Mastery rewards from GoldUp 0 to ReduceSlowdown 9, with None at -1, outside that range.
 */
namespace CALNEVEL
{
    public enum MonsterMasteryRewardType
    {
        None = -1,
        GoldUp = 0,
        XPUp,
        DropletChanceUp,
        LootDropChanceUp,
        ATKVs,
        DEFVs,
        CritChance,
        InstantKOChance,
        SpecialLootChance,
        ReduceSlowdown
    }
}
