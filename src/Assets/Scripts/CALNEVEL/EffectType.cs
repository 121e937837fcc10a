using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// When adding a new type of effect, try not to reorder enum values, since that will affect
    /// serialization of existing action pickers
    /// </summary>
    public enum EffectType
    {
        None,
        Thrust,
        ThrustBg,
        FieldMedic,
        FieldMedicBg,
        Enchant,
        EnchantBg,
        /// <summary>
        /// UNUSED_6 is 7; removing any UNUSED_ entry would shift every value after it.
        /// </summary>
        UNUSED_6,
        Rearm,
        RearmBg,
        VirtueStrike,
        Slash,
        SlashBg,
        BombExplosion,
        MegaBombExplosion,
        guard,
        guard_loop,
        guard_disappear,
        WalkPuff,
        death_skull,
        death_burst,
        death_poof,
        heal,
        ap_gain,
        MagicBombExplosion,
        bomb_barrage,
        shadow_veil,
        gut_shot,
        poison_tipped,
        pierce_strike_character,
        pierce_strike_hit,
        shadow_touch,
        eviscerate,
        shadow_strike,

        undead_skeleton_knight_shield_break,
        SuperBurstFg,
        SuperBurstBg,

        HealPlusFg,
        HealPlusBg,

        UNUSED_1,
        UNUSED_2,
        UNUSED_3,
        UNUSED_4,
        UNUSED_5,

        LevelUpFG,
        LevelUpBG,
        LevelUpText,

        /// <summary>
        /// Count is 47, one past LevelUpText; new effects go just above it so existing values stay
        /// put.
        /// </summary>
        Count
    }
}
