/*
 * Merchant item kinds from Gear 0 through NONE 4. NONE is the last value, not -1.
 */
namespace CALNEVEL
{
    public enum MerchantItemType
    {
        Gear = 0,
        Item,
        UNUSED_was_tool_mod,
        KeyItem,
        NONE
    }
}
