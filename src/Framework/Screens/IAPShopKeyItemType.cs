/*
 * Expansion key items: WalletExpansion 0, InventoryExpansion 1 and GoldExpansion 2.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum IAPShopKeyItemType
    {
        WalletExpansion,
        InventoryExpansion,
        GoldExpansion
    }
}
