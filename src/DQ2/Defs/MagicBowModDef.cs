using System;

namespace CALNEVEL
{
    [Serializable]
    public class MagicBowModDef : ToolModDef
    {
    }
}
