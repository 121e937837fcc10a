using System;
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// Per-platform backend for login, account linking, purchases, leaderboards and achievements;
    /// most results arrive through callbacks rather than return values.
    /// </summary>
    public interface IPlatform
    {
        #region public methods
        PlatformType GetPlatformType();

        string GetPlatformId();

        void Initialize();

        bool Authenticated();

        /// <summary>
        /// CreatePlayer returns void, so the resulting PlayerData is only available inside the
        /// callback.
        /// </summary>
        void CreatePlayer(CreatePlayerData data, Action<PlayerData> callback);

        void Login(string socialId, Action<PlayerData, bool, string, bool> callback);

        /// <summary>Close the SocialPlatform on this device before authenticating a new one.</summary>
        void LinkSocialAccount(Action<bool> onFinished);

        /// <summary>Close the SocialPlatform on this device before using it to authenticate under a different player account.</summary>
        void UnlinkSocialAccount(Action<bool> onFinished);

        void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback);

        void ShowMoreGames();

        void Rate();

        void ShowLeaderboard();

        void PostDistanceRanScore(int distanceRan);

        void SubmitAchProgress(string achId, float normalizedProgress);

        void CheckForAccount(String socialId, Action<PlayerData, bool, string> callback);

        void OpenGameURL();
        #endregion
    }
}
