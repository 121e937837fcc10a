/*
 * Key item types in declaration order, from RenownStone at 0 to Fishing at 20, with None at -1.
 * There is no count member, and the trailing comma after Fishing is legal C#.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum KeyItemTypes
    {
        None = -1,
        RenownStone,
        SmallPouch,
        MediumPouch,
        LargePouch,
        GiantPouch,
        MerchantPouch,
        TrunkKey,
        AdmissionTicket,
        DungeonKey,
        GuildBadge,
        /// <summary>
        /// The five rod entries run consecutively from WoodenRod at 10 to CrystalRod at 14.
        /// </summary>
        WoodenRod,
        IronRod,
        SilverRod,
        GoldRod,
        CrystalRod,
        VirtuousSignet,
        MonsterGuide,
        MageMark,
        FightersCrest,
        ShadowTalisman,
        Fishing,
    }
}
