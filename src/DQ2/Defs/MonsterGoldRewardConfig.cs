using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterGoldRewardConfig
    {
        public float randomFactor;
        public float levelMod;
    }
}
