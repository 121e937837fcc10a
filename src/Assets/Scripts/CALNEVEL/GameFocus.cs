/*
 * Menu and Login share MainMenu's value 0, so all three compare equal.
 */
namespace CALNEVEL
{
    public enum GameFocus
    {
        MainMenu,
        AdventureMode,
        Credits,
        TownNode,
        Menu = MainMenu,
        Login = MainMenu
    }
}
