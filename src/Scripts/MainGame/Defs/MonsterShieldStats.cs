using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterShieldStats
    {
        public float blockChance;

        public float hpBase;
        public float hpGrowth;
        public float defBase;
        public float defGrowth;
        public float mDefBase;
        public float mDefGrowth;
    }
}
