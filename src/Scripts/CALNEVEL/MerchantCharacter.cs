/*
 * Explicit, non-contiguous values: Default 50, Mixy 62, Moxy 63, Halmon 65.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MerchantCharacter
    {
        Default = 50,

        // Legend
        Mixy = 62,
        Moxy = 63,
        Halmon = 65
    }
}
