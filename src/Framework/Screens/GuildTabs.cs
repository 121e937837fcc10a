/*
 * Guild screen tabs, Raid 0 through Chat 4 in declared order.
 */
namespace CALNEVEL
{
    public enum GuildTabs
    {
        Raid,
        GuildHall,
        PowerUps,
        Members,
        Chat
    }
}
