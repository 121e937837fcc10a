/*
 * Measures a gear perk unlock can track, from Xp 0 through AbilitiesUsed 9.
 */
namespace CALNEVEL
{
    public enum GearPerkUnlockTypes
    {
        Xp,
        EnemyDefeats,
        EnemiesDefeatsWithWeaponSuper,
        EliteEnemyDefeats,
        BossEnemyDefeats,
        CriticalHits,
        Distance,
        Blocks,
        BattleItemsUsed,
        AbilitiesUsed
    }
}
