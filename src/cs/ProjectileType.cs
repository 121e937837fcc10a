/*
 * Projectile kinds numbered in declaration order, from Fireball1 at 0 to WildThorns at 57, with
 * None at -1. Every value is implicit, so inserting an entry shifts all later values and raises
 * Count.
 */
namespace CALNEVEL
{
    public enum ProjectileType
    {
        None = -1,
        Fireball1,
        Fireball2,
        Fireball3,
        Fireball4,
        Slash,
        VirtueStrike,
        ShadowStrike,
        BladeShot,
        ShadowKnive,
        MagicJavelin,
        MagicBowArrow,
        Boomerang,
        ArcaneSpellbook,
        AncientUrn,
        FlameWave,
        WeaponSpecialSword,
        WeaponSpecialAxe,
        WeaponSpecialStaff,
        WeaponSpecialDagger,
        MegaHammerDebrisHit,
        FuryAxe,
        BoomerangHeavy,
        BoomerangSharp,
        BoomerangLightning,
        MagicBowFireArrows,
        MagicBowPoisonArrows,
        MagicBowExplosiveArrows,
        ArcaneSpellbookIceOrb,
        ArcaneSpellbookmagicSpear,
        ArcaneSpellbookStorm,
        AncientUrnFireSpirits,
        AncientUrnGhostlyArmor,
        AncientUrnVengefulSpirits,
        EtheralAxe,

        // Enemy Projectiles
        DarkFireball1,
        /// <summary>
        /// The enemy fireballs take 34 to 37, directly after EtheralAxe at 33.
        /// </summary>
        DarkFireball2,
        DarkFireball3,
        DarkFireball4,

        /// <summary>
        /// The four supers occupy 38 to 41.
        /// </summary>
        Excalibur, // Warrior Super
        Soulkeeper, // Mage Super
        RavenClaw, // Rogue Super
        AdventurerSuper,

        MagicOrbs, // Mage new ability for class change
        VengefulSpirit,
        ThrowingKnife,
        Shuriken,
        Dart,
        PoisonDart,
        /// <summary>
        /// The small weapon specials at 48 to 51 keep the same Sword, Axe, Staff, Dagger order as
        /// the full-size ones at 15 to 18.
        /// </summary>
        WeaponSpecialSword_Small,
        WeaponSpecialAxe_Small,
        WeaponSpecialStaff_Small,
        WeaponSpecialDagger_Small,
        TrueAttack,
        LavaBall, // Titan Golem
        Doom, // Goblin Queen
        BomboldBomb, // Bombold
        GryphonFeathers, // Gryphon
        WildThorns, // Bile spit

        /// <summary>
        /// Count is 58, the number of entries after None.
        /// </summary>
        Count
    }
}
