/*
 * Reward kinds from None 0 through Chest 12. All values are implicit, so Tool stays 11 and Chest
 * 12 only while the entries before them are kept.
 */
namespace CALNEVEL
{
    public enum RewardType
    {
        None = 0,
        Gems,
        Gold,
        KeyItem,
        Item,
        XP,
        RareGear,
        RandomItem,
        GearDefId,
        ServerGearInstance,
        UNUSED_was_tool_mod,
        Tool,
        Chest
    }
}
