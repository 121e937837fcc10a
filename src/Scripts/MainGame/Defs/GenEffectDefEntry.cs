using System;

namespace CALNEVEL
{
    [Serializable]
    public class GenEffectDefEntry
    {
        public GenEffectType type;
        public GenEffectDef def;
    }
}
