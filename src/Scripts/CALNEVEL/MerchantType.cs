/*
 * Eight merchant ids whose values match their name suffixes: MerchantDefID0 is 0, on through
 * MerchantDefID7 at 7.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MerchantType
    {
        MerchantDefID0,
        MerchantDefID1,
        MerchantDefID2,
        MerchantDefID3,
        MerchantDefID4,
        MerchantDefID5,
        MerchantDefID6,
        MerchantDefID7
    }
}
