/*
 * Item subtypes from Throw 0 to Consumable 8. None is -1 and Count is 9.
 */
namespace CALNEVEL
{
    public enum ItemSubtype
    {
        None = -1,
        Throw,
        Potion,
        Special,
        Upgrade,
        AbilityBook,
        RaidKey,
        Fish,
        Lure,
        Consumable,
        Count
    }
}
