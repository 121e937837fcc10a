/*
 * Guild ranks ordered Leader 0 to Member 3.
 */
namespace CALNEVEL
{
    public enum GuildRank
    {
        Leader,
        Commander,
        Captain,
        Member
    }
}
