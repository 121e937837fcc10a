using System;

namespace CALNEVEL
{
    [Serializable]
    public class SkillDef
    {
        public int id;
        public int maxLevel = 1;
        public int costPerLevel = 1;
        public CharacterAttributeDef[] attributes;

        public string LocalizedName { get { return LocalizationManager.GetText("skill_name_" + id); } }
        public string Sprite { get { return "skill_icon_" + id; } }
    }
}
