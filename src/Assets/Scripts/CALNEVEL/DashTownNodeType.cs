using TT.Aether;
using TT.Data;
using UnityEngine;

namespace CALNEVEL
{
    public enum DashTownNodeType
    {
        None = -1,
        DebugStore,
        Merchant,
        Alchemy,
        GotoNode,
        Blacksmith,
        StartGameAtNode,

        Count
    }
}
