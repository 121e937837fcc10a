/*
 * Key item categories 0 to 3. COUNT and NumCategoriesIncludingForOrdering both equal 4, and None
 * is -1.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum KeyItemCategory
    {
        Uncategorized,
        Wallet,
        FishingRod,
        InvExpansion,
        COUNT,
        None = -1,
        NumCategoriesIncludingForOrdering = COUNT
    }
}
