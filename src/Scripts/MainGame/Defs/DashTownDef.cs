using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "DashTownDef", menuName = "DQ2/Defs/DashTownDef")]
    public class DashTownDef : TinyData
    {
        public List<DashTownNodeDef> nodes = new List<DashTownNodeDef>();
    }
}
