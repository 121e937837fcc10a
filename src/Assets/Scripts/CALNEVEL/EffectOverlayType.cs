/*
 * Overlay placement for effects, numbered None 0 through SwordOverlay 3.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum EffectOverlayType
    {
        None,
        Fg,
        Bg,
        SwordOverlay
    }
}
