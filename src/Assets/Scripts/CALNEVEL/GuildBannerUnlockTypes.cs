/*
 * Banner unlock groups, Trophies 0 through Others 4, with Count 5.
 */
namespace CALNEVEL
{
    public enum GuildBannerUnlockTypes
    {
        Trophies,
        Contributions,
        Powerups,
        Raids,
        Others,
        Count
    }
}
