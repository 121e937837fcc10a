using System;

namespace CALNEVEL
{
    [Serializable]
    public class ItemDefDataFile : BaseDataFile
    {
        public ItemDef[] itemDefs;
    }
}
