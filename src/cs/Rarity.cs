/*
 * Rarities from Basic 0 to Legendary 4. None is -1 and Count is 5.
 */
namespace CALNEVEL
{
    public enum Rarity
    {
        None = -1,
        Basic,
        Magical,
        Rare,
        Mythic,
        Legendary,

        Count
    }
}
