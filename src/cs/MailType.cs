/*
 * Mail kinds: General 0, Admin 1 and GuildInvite 2.
 */
namespace CALNEVEL
{
    public enum MailType
    {
        General = 0,
        Admin,
        GuildInvite
    }
}
