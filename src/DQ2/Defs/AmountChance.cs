using System;

namespace CALNEVEL
{
    [Serializable]
    public class AmountChance
    {
        public int amount;
        public int weight;
    }
}
