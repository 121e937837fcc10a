using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterAbilityData
    {
        public float apCostPerUse;
        public float abilityAttackRate;

        public float rangeMin;
        public float rangeMax;
        public float rangeWidth;
        public bool usePlayerLane;

        public float damageMult = 1f;
        public DamageType damageType = DamageType.Physical;

        public float valueBase;
        public float valueGrowth;
    }
}
