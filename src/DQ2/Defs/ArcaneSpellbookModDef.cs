using System;

namespace CALNEVEL
{
    [Serializable]
    public class ArcaneSpellbookModDef : ToolModDef
    {
    }
}
