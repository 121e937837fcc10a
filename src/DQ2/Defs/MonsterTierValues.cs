using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterTierValues
    {
        public MonsterTier tier;
        public float baseXp;
        public float baseGold;
        public float goldChance;
        public float rollChance;
        public float lootDropInc;
    }
}
