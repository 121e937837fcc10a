using System;

namespace CALNEVEL
{
    [Serializable]
    public class BoomerangModDef : ToolModDef
    {
        public float cooldownReductionPercent;
    }
}
