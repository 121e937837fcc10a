/*
 * Four orbiting armor kinds, numbered 0 through 3 in declaration order.
 */
namespace CALNEVEL
{
    public enum OrbitingArmorType
    {
        FrostArmor = 0,
        RadianceArmor,
        BladeArmor,
        FireArmor
    }
}
