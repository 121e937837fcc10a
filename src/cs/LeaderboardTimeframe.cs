/*
 * Timeframes: None 0, Overall 1, Weekly 2, Tournament 3.
 */
namespace CALNEVEL
{
    public enum LeaderboardTimeframe
    {
        None = 0,
        Overall,
        Weekly,
        Tournament
    }
}
