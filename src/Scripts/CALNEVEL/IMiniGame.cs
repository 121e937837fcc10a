/*
 * Declares a minigame's lifecycle. Init is a coroutine that takes the definition, map section,
 * player and an instant-start flag. Tick takes a frame delta, and Quit returns a bool.
 */
using System.Collections;

namespace CALNEVEL
{
    public interface IMiniGame
    {
        #region public methods
        IEnumerator Init(MinigameDef miniGameDef, MapSection minigameSection, Player player, bool instantStart);

        void Cleanup();

        void Restart();

        bool Quit();

        void Tick(float dt);

        void ShowUI();

        bool FadeCielingOut();

        void CurtainsHaveOpened();

        bool RequiresSceneCleanup();
        #endregion
    }
}
