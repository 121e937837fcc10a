using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// A SCOPE OF data available on the equipment
    /// </summary>
    public enum GearType
    {
        Helmet = 0,
        Armor,
        Weapon,
        Accessory,

        /// <summary>
        /// Helmet is 0, so a default GearType is Helmet; Count is 4.
        /// </summary>
        Count
    }
}
