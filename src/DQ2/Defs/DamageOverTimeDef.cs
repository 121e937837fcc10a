using System;

namespace CALNEVEL
{
    [Serializable]
    public class DamageOverTimeDef
    {
        public DamageType damageType = DamageType.Physical;
        public float damageBase;
        public float damageGrowth;
    }
}
