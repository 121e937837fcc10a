using System;

namespace CALNEVEL
{
    [Serializable]
    public class CharacterLevelDefDataFile : BaseDataFile
    {
        public CharacterLevelDef[] characterLevelDefs;

        public override void ProcessDataForDefEditor()
        {
            Array.Sort(characterLevelDefs, (a, b) => (a.level - b.level));
        }
    }
}
