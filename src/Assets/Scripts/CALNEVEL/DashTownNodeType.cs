/*
 * Town node kinds count from DebugStore 0 after None -1, making Count 6.
 */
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
