/*
 * Gives loot items explicit ids in bands. Droplets of HP, AP, super, gold, apple, experience and
 * gems start at 1000. Gear and container droplets start at 2000, random and specific items at
 * 3000, and debris and other visual pieces at 1000000. None is 0. Because every id is explicit,
 * reordering entries never changes a value.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum LootItemTypes
    {
        None = 0,
        smDropletHP = 1000,
        smDropletAP = 1001,
        smDropletSuper = 1002,
        lgDropletHP = 1003,
        lgDropletAP = 1004,
        lgDropletSuper = 1005,
        goldDroplet = 1006,
        appleDroplet = 1007,
        smDropletEXP = 1008,
        lgDropletEXP = 1009,
        smGemDroplet = 1010,
        /// <summary>
        /// Gear rarities at 2000 to 2004 run Common, Magic, Rare, Mythic, Legendary, the same order
        /// the random items follow at 3000 to 3004.
        /// </summary>
        gearCommon = 2000,
        gearMagic = 2001,
        gearRare = 2002,
        gearMythic = 2003,
        gearLegendary = 2004,
        gearID_16 = 2005,
        gearDroplet = 2006,
        TutorialGearDroplet = 2007,
        chestDroplet = 2008,
        keyItemDroplet = 2009,
        toolDroplet = 2010,
        UNUSED_was_tool_mod_droplet = 2011,
        itemDroplet = 2012,
        fishDroplet = 2013,
        progressChestDroplet = 2014,
        randomCommonItem = 3000,
        randomMagicalItem = 3001,
        randomRareItem = 3002,
        randomMythicItem = 3003,
        randomLegendaryItem = 3004,
        itemID_0 = 3005,


        // Debris
        // Minigame
        pebble0 = 1000000,
        pebble1 = 1000001,
        pebble2 = 1000002,
        pebble3 = 1000003,

        // Monster/Prop
        target_default_debris = 1000004,
        target_duck_debris = 1000005,
        target_bat_debris = 1000006,
        target_dummy_debris = 1000007,
        target_patch_debris = 1000008,
        target_pot_debris = 1000009,
        target_queen_debris = 1000010,
        target_slimeBlue_debris = 1000011,
        target_slimeGold_debris = 1000012,
        target_arrow_debris = 1000013,
        mineCart_debris = 1000014,
        target_gold_pot_debris = 1000015,
        goblin_gate_debris = 1000016,

        // Others
        skill_star_droplet = 1000017,
        ember_droplet = 1000018,
        shield_debris = 1000019,
        queenthrone_debris = 1000020,
        shifting_pot_debris = 1000021
    }
}
