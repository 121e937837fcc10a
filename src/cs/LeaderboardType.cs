/*
 * Leaderboard kinds: Minigame 0, Dungeon 1, Fishing 2, Distance 3, Exp 4.
 */
namespace CALNEVEL
{
    public enum LeaderboardType
    {
        Minigame = 0,
        Dungeon,
        Fishing,
        Distance,
        Exp
    }
}
