using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterRangeAttackData
    {
        public EnemyProjectileType projectileType;
        public float apCostPerUse;
        public float rangedAttackRate;
        public bool randomizeAttackRate;

        public float rangeMin;
        public float rangeMax;

        public float damageBase;
        public float damageGrowth;
        public DamageType damageType = DamageType.Physical;
    }
}
