using System;

namespace CALNEVEL
{
    [Serializable]
    public class AbilityDefDataFile : BaseDataFile
    {
        public int maxAbilityLevel;

        public AbilityDef[] abilityDefs;
        public ClassAbilitiesDef[] classAbilities;
    }
}
