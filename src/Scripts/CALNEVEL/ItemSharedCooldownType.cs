/*
 * Shared cooldown groups from HPPotion 0 to Throw 7. None is -1 and Count equals 8, the number of
 * groups.
 */
namespace CALNEVEL
{
    public enum ItemSharedCooldownType
    {
        None = -1,
        HPPotion,
        APPotion,
        Bomb,
        AltThrow,
        AltPotion,
        Special,
        Core,
        Throw,
        Count
    }
}
