/*
 * Revive sources from FreeRevive 0 to GaurdianAngel 5, with NotYet 6 last.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ReviveType
    {
        FreeRevive = 0,
        AutoLife,
        WatchedAd,
        UsedItem,
        PaidGem,
        GaurdianAngel,
        NotYet
    }
}
