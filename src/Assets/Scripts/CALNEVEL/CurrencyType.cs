/*
 * Currencies start at Gold 0 after None -1, so Count equals 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum CurrencyType
    {
        None = -1,
        Gold = 0,
        Gem = 1,

        Count
    }

}
