using System;

namespace CALNEVEL
{
    [Serializable]
    public class UICmpPrefabs
    {
        public CmpTopInfo cmpTopInfo;
    }
}
