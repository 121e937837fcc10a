/*
 * Obstacle kinds numbered in declaration order, from Spikes at 0 to ThickSoledSpike at 33. Every
 * value is implicit, so inserting an entry in the middle shifts the value of every entry after it.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ObstacleType
    {
        Spikes = 0,
        Stalagmites,
        Bramble,
        BogBubbles,
        GoblinTrap,
        HoleSmall,
        HoleMed,
        HoleLarge,
        RockSmall,
        RockMed,
        RockLarge,
        ForgottenArrows,
        ForgottenSpikes,
        ForgottenCrusher,
        /// <summary>
        /// ForgottenRockslide_Left is 14 and ForgottenRockslide_Right is 18, so the two sides do
        /// not sit next to each other.
        /// </summary>
        ForgottenRockslide_Left,
        ForgottenArrows_Auto,
        ForgottenSpikes_Auto,
        ForgottenCrusher_Auto,
        ForgottenRockslide_Right,
        ZaruFlame,
        ZaruSpike,
        ZaruGeyser,
        ZaruBoneTunnel,
        HeartRoot,
        ForgottenArrows_AutoRight,
        SpiderWeb,
        Sand_Whirlpool,
        Sand_WhirlpoolRuined,
        Sand_WhirlpoolDark,
        InvisibleBlocker,
        Quake,
        WildThorn,
        BilePuddle,
        ThickSoledSpike
}
}
