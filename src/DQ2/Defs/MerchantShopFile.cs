using System;

namespace CALNEVEL
{
    [Serializable]
    public class MerchantShopFile : BaseDataFile
    {
        public int merchRefreshGemCostPer10Min;
        public int merchRefreshGemCostMax;
        public MerchantShopDef[] defs;
    }
}
