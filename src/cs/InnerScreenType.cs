using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// These are the screens that show up when the main HUD's hamburger menu is clicked
    /// </summary>
    public enum InnerScreenType
    {
        InnerScreenInventory,
        InnerScreenPlayer,
        InnerScreenBattle,
        InnerScreenBook,
        InnerScreenShop,
        InnerScreenDungeons,
        InnerScreenMiniGames,
        /// <summary>
        /// COUNT is 7, the number of inner screens; keep it last.
        /// </summary>
        COUNT
    }
}
