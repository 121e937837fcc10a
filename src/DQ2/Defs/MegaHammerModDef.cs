using System;

namespace CALNEVEL
{
    [Serializable]
    public class MegaHammerModDef : ToolModDef
    {
    }
}
