using System;

namespace CALNEVEL
{
    [Serializable]
    public class RydianTradeDef
    {
        public int id;
        public int sortOrder;
        public int requiredVisitedAreaId = -1;

        public int itemId;
        public int itemCount;

        public CurrencyType currencyType = CurrencyType.Gold;
        public int cost;

        public RewardDef reward;
    }
}
