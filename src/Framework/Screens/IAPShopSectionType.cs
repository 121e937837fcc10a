/*
 * Shop sections numbered Bundles 0 through Expansions 9 in declared order.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum IAPShopSectionType
    {
        Bundles,
        Items,
        Gear,
        GemBundles,
        GoldBundles,
        Chests,
        SocialMedia,
        Blessings,
        SpecialGear,
        Expansions
    }
}
