/*
 * Local notification kinds from ChestUnlocked 0 to FreeRushAvailable 11, with Count at 12. News
 * sits outside that range at 10000, so counting from 0 up to Count never reaches it.
 */
namespace CALNEVEL
{
    public enum LocalNotificationType
    {
        ChestUnlocked = 0,
        XPBlessingReady,
        MinigameReady,
        DungeonReady,
        MissYou,
        SpecialOffer,
        ChestForgotten,
        FreeChestReady,
        ForgeReady,
        ProgressChestsAvailable,
        NotCompletedAllProgressChests,
        FreeRushAvailable,
        Count,

        News = 10000
    }
}
