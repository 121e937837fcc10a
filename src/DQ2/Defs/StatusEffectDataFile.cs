using System;

namespace CALNEVEL
{
    [Serializable]
    public class StatusEffectDataFile : BaseDataFile
    {
        public StatusEffectDef[] statusEffectDefs;
    }
}
