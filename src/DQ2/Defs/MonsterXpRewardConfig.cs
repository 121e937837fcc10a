using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterXpRewardConfig
    {
        public float levelMod;
        public float levelPlusBonus;
        public float levelPlusBonusMax;
        public float levelMinusBonus;
        public float levelMinusBonusMax;
    }
}
