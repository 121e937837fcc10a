/*
 * Area kinds: Normal 0, Dungeon 1, Minigame 2, Fishing 3, Rush 4, Overworld 5.
 */
namespace CALNEVEL
{
    public enum MapAreaType
    {
        Normal = 0,
        Dungeon,
        Minigame,
        Fishing,
        Rush,
        Overworld
    }
}
