using System;

namespace CALNEVEL
{
    [Serializable]
    public class SkillTreeNodeDef
    {
        public int skillDefId;
        public int parentSkillDefId = (int)SkillDefOf.Root;
        public int parentSkillRequiredLevel;
        public int requiredLevel;
        public int totalSkillPoints;
        public int grantAbilityDefId = -1;

        [NonSerialized]
        public SkillTreeNodeDef[] childSkills;

        public int MaxLevel
        {
            get
            {
                SkillDef skillDef = DefManager.GetSkillDef((Skill)skillDefId);
                return skillDef != null ? skillDef.maxLevel : 1;
            }
        }
    }
}
