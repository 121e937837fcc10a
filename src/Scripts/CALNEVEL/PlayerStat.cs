/*
 * Player statistics numbered in declaration order, from TotalDistance 0 to
 * NoApAfterKoOrDungeonCompletion 23. There is no count member, so code that needs the number of
 * statistics cannot read it from this enum.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum PlayerStat
    {
        TotalDistance = 0,
        UseAbilityFieldMedicWithAllies,
        UseAbilityBerserkAtCriticalHp,
        UseAbilityBladeShot,
        UseAbilityFireWithinOneSecond,
        CompleteRaidWithAllyAsSameClass,
        UseHpPotionWhileAtFullHealth,
        DefeatEnemiesAtCriticalHp,
        UseBattleItemsWithLessThan1000Gold,
        Revives,
        DefeatBossWithoutTakingDamage,
        DodgesWhileAtCriticalHp,
        ReviveAlliesInRaid,
        UseBattleItemsAtLowHp,
        SpikeKOs,
        DefeatEnemiesWhileSuperActive,
        /// <summary>
        /// The five kill counters run consecutively from BoomerangKills at 16 to MegaHammerKills at
        /// 20.
        /// </summary>
        BoomerangKills,
        MagicBowKills,
        AncientUrnKills,
        ArcaneBookKills,
        MegaHammerKills,
        UseBattleItems,
        UseAbilities,
        NoApAfterKoOrDungeonCompletion
    }
}
