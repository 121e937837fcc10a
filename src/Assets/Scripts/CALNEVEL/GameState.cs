/*
 * Game states numbered Loading 0 through ViewingTownNode 8 in declared order.
 */
namespace CALNEVEL
{
    public enum GameState
    {
        Loading = 0,
        Idle,
        Playing,
        Paused,
        GameOver,
        CreditsRoll,
        Cutscene,
        Quitting,
        ViewingTownNode
    }
}
