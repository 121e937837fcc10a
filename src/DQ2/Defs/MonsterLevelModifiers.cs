using System;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterLevelModifiers
    {
        public int levelDifference;
        public float enemyDamageMultiplier;
        public float playerDamageReductionMultiplier;
        public float slowdownMultiplier;
        public float slowdownTickMultiplier;
        public float lootDropMultiplier;
    }
}
