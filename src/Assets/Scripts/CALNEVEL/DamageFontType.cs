using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// defines the indexes of damage fonts
    /// </summary>
    public enum DamageFontType
    {
        Normal = 1,
        PlayerTakeDamage = 3,
        HealHP = 4,
        HealAP = 5,
        Critical = 7,
        Magical = 8,
        MagicalCrit = 9,
        /// <summary>
        /// Arena has no explicit value, so it is 10, one past MagicalCrit.
        /// </summary>
        Arena
    }
}
