using System;

namespace CALNEVEL
{
    [Serializable]
    public class SkillTreeDefDataFile : BaseDataFile
    {
        public SkillTreeDef[] skillTreeDefs;
    }
}
