using System;

namespace CALNEVEL
{
    [Serializable]
    public class CharacterClassDefDataFile : BaseDataFile
    {
        public CharacterClassDef[] characterClassDefs;
    }
}
