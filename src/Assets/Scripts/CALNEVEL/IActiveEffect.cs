/*
 * Contract for an active effect to supply its icon, name, description and remaining time as text,
 * and report expiry.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface IActiveEffect
    {
        UIAtlas GetActiveEffectUIAtlas();
        string GetActiveEffectIconName();
        string GetActiveEffectName();
        string GetActiveEffectDesc();
        string GetActiveEffectTimeLeft();
        bool IsActiveEffectExpired();
    }
}
