using System;

namespace CALNEVEL
{
    [Serializable]
    public class DashTownNodeDef
    {
        public Character resident = Character.None;
    }
}
