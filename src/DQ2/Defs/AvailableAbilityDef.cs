using System;

namespace CALNEVEL
{
    [Serializable]
    public class AvailableAbilityDef
    {
        public int abilityDefId;
        public bool disabled;

        public UnlockType unlockType;
        public int unlockDefId;
        public bool hideUntilUnlocked;

        public UpgradeDef upgradeData;

        [NonSerialized]
        public int displaySortUnlocked;
    }
}
