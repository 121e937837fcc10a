/*
 * Damage kinds numbered Physical 0 to Bleed 9; None is explicitly -1.
 */
namespace CALNEVEL
{
    public enum DamageType
    {
        Physical,
        Magical,
        Light,
        Dark,
        Fire,
        Ice,
        Lightning,
        Earth,
        Poison,
        Bleed,
        None = -1
    }
}
