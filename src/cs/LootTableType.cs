using UnityEngine;

namespace CALNEVEL
{
    public enum LootTableType
    {
        /** 
         * Drops from monsters based on monster ID.
         */
        Monster,

        MonsterGear,
        MonsterItem,
        MonsterDroplet,

        /** 
         * Drops by Area.  Applies only if monster loot drop is null.
         */
        Area,

        /// <summary>
        /// Removing NOT_USED would shift MonsterTierRandomGearDrop from 6 to 5.
        /// </summary>
        NOT_USED,

        /**
         * Loot based on monster tier and rarity.
         */
        MonsterTierRandomGearDrop
    }
}
