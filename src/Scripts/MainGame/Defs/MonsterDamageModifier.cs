using System;

namespace CALNEVEL
{
    // amount is the fraction added to the damage of that type taken: -1 immune, below 0 strong, above 0 weak
    [Serializable]
    public class MonsterDamageModifier
    {
        public DamageType damageType;
        public float amount;
    }
}
