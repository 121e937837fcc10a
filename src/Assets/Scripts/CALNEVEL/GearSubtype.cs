/*
 * Subtypes carry explicit values 0 to 15, making Count 16; the three helmet weights follow at 17,
 * 18 and 19, beyond Count.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum GearSubtype
    {
        Sword = 0,
        Staff = 1,
        Axe = 2,
        Dagger = 3,
        Spear = 4,
        Rod = 5,
        LightArmor = 6,
        MediumArmor = 7,
        HeavyArmor = 8,
        Hair = 9,
        Helmet = 10,
        Accessory = 11,
        Unarmed = 12,
        GenericWeapon = 13,
        GenericArmour = 14,
        GenericHelmet = 15,

        Count,
        LightHelmet,
        MediumHelmet,
        HeavyHelmet
    }
}
