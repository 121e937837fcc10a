/*
 * Guild statuses, Invite 0 through Closed 3, with Count 4.
 */
namespace CALNEVEL
{
    public enum GuildStatus
    {
        Invite,
        Open,
        Apply,
        Closed,
        Count
    }
}
