/*
 * Guild event kinds, RaidComplete 0 through GemPowerupPurchased 4.
 */
namespace CALNEVEL
{
    public enum GuildEventType
    {
        RaidComplete,

        OmniBonusActivated,
        OmniBonusLevelUp,
        AirshipUpgrade,
        GemPowerupPurchased
    }
}
