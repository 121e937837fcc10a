using System;

namespace CALNEVEL
{
    [Serializable]
    public class ClassAbilitiesDef
    {
        public CharacterClass classDefId;
        public AvailableAbilityDef[] availableAbilities;

        public void Initialize()
        {
            for (int i = 0; i < availableAbilities.Length; i++)
            {
                availableAbilities[i].upgradeData.Init();
            }
        }
    }
}
