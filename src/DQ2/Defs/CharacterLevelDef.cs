using System;

namespace CALNEVEL
{
    [Serializable]
    public class CharacterLevelDef
    {
        public int level;
        public int xp;
    }
}
