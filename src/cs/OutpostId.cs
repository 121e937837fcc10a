namespace CALNEVEL
{
    /// <summary>
    /// Values are explicit, so reordering members does not renumber them.
    /// </summary>
    public enum OutpostId
    {
        // Main island
        Outpost0 = 0,

        // Main mountain
        Outpost1 = 1,
        Outpost2 = 2,

        // Copper Mine
        Outpost3 = 3,

        // Forest
        Outpost4 = 4,
        Outpost5 = 5,

        // Swamp
        Outpost6 = 6,
        Outpost7 = 7,
    }
}
