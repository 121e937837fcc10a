using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonstersGlobalDataFile : BaseDataFile
    {
        public MonsterTierValues[] tierValues;
        public MonsterXpRewardConfig xpRewardConfig;
        public MonsterGoldRewardConfig goldRewardConfig;
        public MonsterLevelModifiers[] positiveLevelModifiers;
        public MonsterLevelModifiers[] negativeLevelModifiers;
    }
}
