using System;

namespace CALNEVEL
{
    [Serializable]
    public class StoreItemsDataFile : BaseDataFile
    {
        public StoreItemDef[] storeItemDefs;
    }
}
