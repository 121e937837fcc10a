using System;

namespace CALNEVEL
{
    [Serializable]
    public class AncientUrnModDef : ToolModDef
    {
    }
}
