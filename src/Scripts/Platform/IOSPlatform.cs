/*
 * Connects the game to Game Center on iPhone through Unity's Social API, and to the iOS service on
 * the game server. CheckForAccount signs in if needed, writes the Game Center id to
 * PlatformManager.socialId and asks the server for a matching account. Login sends the saved guid
 * with that id, and a reply for an unknown player leaves a register token that the next
 * CreatePlayer sends and its reply clears. The token, the Game Center id and all pending callbacks
 * are static, so every IOSPlatform instance shares them. The serializable classes first are the
 * request and reply shapes parsed with JsonUtility.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CALNEVEL
{
    #region iOS models!

    [Serializable]
    public class IOSCheckForAccountRequest : BaseServerRequest
    {
        public string gameCenterId;
    }

    /// <summary>
    /// success gates the whole reply, and foundAccount decides whether playerData and gameCenterId
    /// are used.
    /// </summary>
    [Serializable]
    public class IOSCheckForAccountResponse : BaseServerResponse
    {
        public bool success;
        public bool foundAccount;
        public PlayerData playerData;
        public string guid;
        public string gameCenterId;
    }

    [Serializable]
    public class IOSPlatformLoginRequest : BaseServerRequest
    {
        public string guid;
        public string gameCenterId;
    }

    /// <summary>
    /// notFound together with token drives account creation, and platformAccountFound, guid and
    /// mismatch go straight to the login callback.
    /// </summary>
    [Serializable]
    public class IOSPlatformLoginResponse : BaseServerResponse
    {
        public bool notFound;
        public string token;
        public PlayerData playerData;
        public string gameCenterId;
        public bool platformAccountFound;
        public string guid;
        public bool linked;
        public bool mismatch;
    }

    /// <summary>
    /// Carries both the Game Center id and the register token from earlier replies.
    /// </summary>
    [Serializable]
    public class IOSCreateAccountRequest : BaseServerRequest
    {
        public string gameCenterId;
        public string registerToken;
        public string gender;
        public int skinColorId;
        public int hairColorId;
        public int hairStyleId;
        public int favouriteColorId;
    }

    [Serializable]
    public class IOSCreateAccountResponse : BaseServerResponse
    {
        public bool alreadyExists;
        public PlayerData playerData;
    }

    /// <summary>
    /// pId is PlayerManager.PlayerId, and payload is the receipt payload string unchanged.
    /// </summary>
    [Serializable]
    public class IOSVerifyPurchasePayloadRequest : BaseServerRequest
    {
        public int pId;
        public string payload;
    }

    [Serializable]
    public class IOSVerifyPurchasePayloadRespnse : BaseServerResponse
    {
        public bool success;
        public PurchaseResult purchaseResult;
    }

    [Serializable]
    public class IOSPurchasePayload
    {
        public string payload;
    }
    #endregion iOS models!

    public class IOSPlatform : IPlatform
    {
        // Leaderboard Data
        public const string iOS_LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
        public const string iOS_APP_PAGE = "itms-apps://itunes.apple.com/us/app/dash-quest-heroes/idYOUR_APP_ID";
        public const string iOS_MORE_GAMES_PAGE = "https://itunes.apple.com/ca/developer/example-studio/idYOUR_DEVELOPER_ID";

        /// <summary>
        /// Set by OnIOSLoginCallback for an unknown player and cleared by the create reply and by
        /// every login reply that finds a player.
        /// </summary>
        private static string _registerToken = string.Empty;
        /// <summary>
        /// Set by the CheckForAccount reply (empty when no account is found) and by every login
        /// reply; CreatePlayer sends it and GetPlatformId returns it.
        /// </summary>
        private static string _gameCenterId = string.Empty;

        // Callbacks
        private static Action<PlayerData> _registerCallback;
        private static Action<PlayerData, bool, string, bool> _loginCallback;
        private static Action<PurchaseResult> _purchaseCallback;
        /// <summary>
        /// Held in a field because the reply handler in SendCheckForAccountRequest calls it. It is
        /// not cleared after use.
        /// </summary>
        private static Action<PlayerData, bool, string> _checkForAccountCallback;

        public PlatformType GetPlatformType()
        {
            return PlatformType.IOS;
        }

        public string GetPlatformId()
        {
            return _gameCenterId;
        }

        public void Initialize()
        {

        }

        #region login / createplayer

        /// <summary>
        /// A user who is already signed in skips Authenticate. A failed sign in shows the error
        /// dialog, and the callback is not called.
        /// </summary>
        public void CheckForAccount(string socialId, Action<PlayerData, bool, string> callback)
        {
            if (!UnityEngine.Social.localUser.authenticated)
            {
                UnityEngine.Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        PlatformManager.socialId = UnityEngine.Social.localUser.id;
                        // The parameter is overwritten so the request carries the authenticated
                        // id.
                        socialId = PlatformManager.socialId;

                        _checkForAccountCallback = callback;

                        SendCheckForAccountRequest(socialId);
                    }
                    else
                    {
                        OkRequest request = new OkRequest { title = LocalizationManager.GetText("ui_common_error"), body = LocalizationManager.GetText("ui_account_failed_to_login_body") };
                        UI.ShowConfirmation(request);
                    }
                });
            }
            else
            {
                PlatformManager.socialId = UnityEngine.Social.localUser.id;
                _checkForAccountCallback = callback;
                SendCheckForAccountRequest(PlatformManager.socialId);
            }
        }

        /// <summary>
        /// A reply with success false shows an error dialog instead of calling the callback.
        /// </summary>
        private void SendCheckForAccountRequest(string socialId)
        {
            IOSCheckForAccountRequest request = new IOSCheckForAccountRequest
            {
                function = "IOSPlatformService.CheckForAccount",
                gameCenterId = socialId
            };
            ServerManager.SendRequest(request, (string jsonData) =>
            {
                IOSCheckForAccountResponse r = UnityEngine.JsonUtility.FromJson<IOSCheckForAccountResponse>(jsonData);
                if (r.success == true)
                {
                    PlayerData playerData = r.foundAccount ? r.playerData : null;
                    // With no account found, the stored id becomes empty, so a later CreatePlayer
                    // sends an empty id unless a login reply sets one.
                    _gameCenterId = r.foundAccount ? r.gameCenterId : string.Empty;
                    _checkForAccountCallback.SafeInvoke(playerData, r.foundAccount, r.guid);
                }
                else
                {
                    OkRequest errorRequest = new OkRequest { title = LocalizationManager.GetText("ui_common_error"), body = LocalizationManager.GetText("ui_account_failed_to_login_body") };
                    UI.ShowConfirmation(errorRequest);
                }
            });
        }

        /// <summary>
        /// Sends the Game Center id and register token stored from earlier replies, along with the
        /// character choices.
        /// </summary>
        public void CreatePlayer(CreatePlayerData data, Action<PlayerData> callback)
        {
            _registerCallback = callback;

            IOSCreateAccountRequest request = new IOSCreateAccountRequest
            {
                function = "IOSPlatformService.CreatePlayer",
                gameCenterId = _gameCenterId,
                registerToken = _registerToken,
                gender = data.gender,
                skinColorId = data.skinColorId,
                hairColorId = data.hairColorId,
                hairStyleId = data.hairStyleId,
                favouriteColorId = data.favouriteColorId
            };
            ServerManager.SendRequest(request, CreateAccountResponseCallback);
        }

        /// <summary>
        /// A reply with alreadyExists set gives null. The token is cleared in every case, and the
        /// callback is called once and then dropped.
        /// </summary>
        private void CreateAccountResponseCallback(string responseJSON)
        {
            IOSCreateAccountResponse r = UnityEngine.JsonUtility.FromJson<IOSCreateAccountResponse>(responseJSON);

            PlayerData playerData = r.alreadyExists ? null : r.playerData;
            _registerToken = string.Empty;

            if (_registerCallback != null)
            {
                _registerCallback(playerData);
                _registerCallback = null;
            }
        }

        /// <summary>
        /// Sends the saved guid and the given Game Center id; OnIOSLoginCallback handles the reply.
        /// </summary>
        public void Login(string socialId, Action<PlayerData, bool, string, bool> callback)
        {
            _loginCallback = callback;

            IOSPlatformLoginRequest request = new IOSPlatformLoginRequest
            {
                function = "IOSPlatformService.Login",
                guid = PlatformManager.saveData.guid,
                gameCenterId = socialId
            };

            ServerManager.SendRequest(request, OnIOSLoginCallback);
        }

        /// <summary>
        /// Static, like the fields it writes. When notFound is set, the player data is null and the
        /// token is kept for CreatePlayer. The reply's Game Center id replaces the stored one in
        /// every case. linked is copied into saveData, in memory only, when the player is unknown
        /// and a token came back.
        /// </summary>
        private static void OnIOSLoginCallback(string jsonData)
        {
            IOSPlatformLoginResponse response = UnityEngine.JsonUtility.FromJson<IOSPlatformLoginResponse>(jsonData);

            PlayerData playerData = response.notFound ? null : response.playerData;
            _registerToken = response.notFound ? response.token : string.Empty;
            _gameCenterId = response.gameCenterId;

            if (response.notFound && !_registerToken.IsNullOrEmpty())
            {
                PlatformManager.saveData.linked = response.linked;
            }

            if (_loginCallback != null)
            {
                _loginCallback(playerData, response.platformAccountFound, response.guid, response.mismatch);
                _loginCallback = null;
            }
        }

        #endregion login / createplayer

        #region purchases

        /// <summary>
        /// The payload string goes to the server unchanged, with no inner JSON parsing. A null or
        /// empty payload answers null at once without a server call.
        /// </summary>
        public void VerifyPurchasePayload(string identifier, string purchasePayload, Action<PurchaseResult> callback)
        {
            if (!string.IsNullOrEmpty(purchasePayload))
            {
                _purchaseCallback = callback;

                IOSVerifyPurchasePayloadRequest request = new IOSVerifyPurchasePayloadRequest()
                {
                    function = "IOSPlatformService.VerifyPurchasePayload",
                    pId = PlayerManager.PlayerId,
                    payload = purchasePayload
                };

                ServerManager.SendRequest(request, OnVerifyPurchasePayloadCallback);
            }
            else
            {
                Debug.Log("[IOSPlatform] -> purchasePayloadJson is null or empty");
                if (callback != null)
                {
                    callback(null);
                }
            }
        }

        /// <summary>
        /// Passes purchaseResult only when success is true, then clears the stored callback.
        /// </summary>
        private void OnVerifyPurchasePayloadCallback(string jsonData)
        {
            IOSVerifyPurchasePayloadRespnse response = UnityEngine.JsonUtility.FromJson<IOSVerifyPurchasePayloadRespnse>(jsonData);

            PurchaseResult purchaseResult = response.success ? response.purchaseResult : null;

            if (_purchaseCallback != null)
            {
                _purchaseCallback(purchaseResult);
                _purchaseCallback = null;
            }
        }

        #endregion purchases

        #region more

        public void ShowMoreGames()
        {
            UnityEngine.Application.OpenURL(iOS_MORE_GAMES_PAGE);
        }

        /// <summary>
        /// Rate does nothing on this platform.
        /// </summary>
        public void Rate()
        {
            // nothing
        }

        public void OpenGameURL()
        {
            UnityEngine.Application.OpenURL(iOS_APP_PAGE);
        }

        #endregion more

        #region Leaderboard

        /// <summary>
        /// Opens the active platform's default leaderboard view rather than the one named by the id
        /// constant that score posts use.
        /// </summary>
        public void ShowLeaderboard()
        {
            UnityEngine.Social.ShowLeaderboardUI();
        }

        public void PostDistanceRanScore(int distanceRan)
        {
            // The distance is reported unchanged as the score, and the result is ignored.
            UnityEngine.Social.ReportScore(distanceRan, iOS_LEADERBOARD_ID, (bool success) =>
            {
            });
        }

        #endregion Leaderboard

        #region Achievements

        /// <summary>
        /// Empty ids are skipped. Progress is scaled by 100 into a percentage; for example, 0.4
        /// becomes 40.
        /// </summary>
        public void SubmitAchProgress(string achId, float normalizedProgress)
        {
            if (!achId.IsNullOrEmpty())
            {
                float adjustedProgress = normalizedProgress * 100.0f;
                UnityEngine.Social.ReportProgress(achId, adjustedProgress, (bool success) =>
                {
                });
            }
        }

        #endregion Achievements

        public bool Authenticated()
        {
            return UnityEngine.Social.localUser.authenticated;
        }

        #region link

        // not supporting on ios since we use game center
        public void LinkSocialAccount(Action<bool> onFinished)
        {
        }

        /// <summary>
        /// Like LinkSocialAccount, this does nothing and never calls onFinished.
        /// </summary>
        public void UnlinkSocialAccount(Action<bool> onFinished)
        {
        }

        #endregion link
    }
}
