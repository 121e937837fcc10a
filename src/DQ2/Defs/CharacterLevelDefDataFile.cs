using System;

namespace CALNEVEL
{
    [Serializable]
    public class CharacterLevelDefDataFile : BaseDataFile
    {
        public CharacterLevelDef[] characterLevelDefs;
    }
}
