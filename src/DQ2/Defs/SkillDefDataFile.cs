using System;

namespace CALNEVEL
{
    [Serializable]
    public class SkillDefDataFile : BaseDataFile
    {
        public int skillPointsPerLevel;
        public int goldToResetPerSkillPoint;
        public SkillDef[] skillDefs;
    }
}
