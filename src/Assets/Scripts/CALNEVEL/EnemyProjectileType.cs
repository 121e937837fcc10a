/*
 * Enemy projectile kinds, numbered from 0 in declared order, so inserting a member shifts the
 * number of every later one and any stored number then maps to a different projectile.
 */
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// Defines possible projectile types from enemy attacks
    /// </summary>
    public enum EnemyProjectileType
    {
        /// <summary>
        /// None is 0, the value a field of this type holds before assignment.
        /// </summary>
        None,
        avianPsionProjectile,
        raiderDart,
        SlimeSpit,
        SpiderWeb,
        ShamanBlast,
        Spark,
        Javelin,
        SonicBoom,
        ArboldArrow,
        BowlingBomb,
        Parasite,
        AxeBoomerang,
        ZuFeather,
        ZaruFireball,
        ZaruFlameWave,
        ZaruCondemn,
        RangerArrow,
        WraithBall,
        GemWave,
        Mage_SonicBoom,
        SleepProjectile,
        BasiliskShot,
        AntaresShot,
        CactusSpike,
        PhantomBall,
        BasiliskTailSwipe,
        BookProjectileBasic,
        BookProjectileSpecial,
        MommabasiliskProjectile,
        BileProjectile
    }
}
