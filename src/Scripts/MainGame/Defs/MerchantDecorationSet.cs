using System;

namespace CALNEVEL
{
    [Serializable]
    public class MerchantDecorationSet
    {
        public int id;
        public MerchantDecoration[] decorations;
    }
}
