namespace CALNEVEL
{
    public enum GameFocus
    {
        MainMenu,
        AdventureMode,
        Credits,
        TownNode
    }
}
