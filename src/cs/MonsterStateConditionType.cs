/*
 * Condition types. Values 0 to 7 cover monster and player measurements and random chance.
 * PlayerMadeNoise then jumps to 10000, and the rest count on from there.
 */
namespace CALNEVEL
{
    public enum MonsterStateConditionType
    {
        None = 0,
        MonsterAp,
        MonsterApPerc,
        MonsterHealthPerc,
        EMPTY,
        
        // Player
        PlayerHealthPerc,
        PlayerDistance,
        RandomChance,
        PlayerMadeNoise = 10000,
        PlayerVisible,
        PlayerAlive,
        
        // Computed
        InMeleeRange,
        AttackReady,
        CanUseAbility,
        CanRangeAttack
    }
}
