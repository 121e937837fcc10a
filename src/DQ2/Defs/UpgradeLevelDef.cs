using System;

namespace CALNEVEL
{
    [Serializable]
    public class UpgradeLevelDef
    {
        public int level;
        public int requiredPlayerLevel;
        public CurrencyType currencyType = CurrencyType.Gold;
        public int cost;
        public ItemIdCountPair[] materials;
    }
}
