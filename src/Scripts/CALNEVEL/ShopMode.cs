/*
 * Buy is 0 and Sell is 1. Shop is an alias of Buy, so both equal 0.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ShopMode
    {
        Buy = 0,
        Sell,
        Shop = Buy
    }
}
