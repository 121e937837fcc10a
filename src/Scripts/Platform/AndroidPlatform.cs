/*
 * Connects the game to Android services. It signs the player in through Unity's Social API backed
 * by Google Play Games, sends account, login, link and purchase requests to the game server
 * through ServerManager, and opens store pages, leaderboards and achievements. Each server reply
 * arrives as JSON, is parsed with JsonUtility into a response model, and is then handed to a
 * callback. Login and account creation share state: a Login reply for an unknown player stores a
 * register token, the next CreatePlayer sends it, and the create reply clears it. Login, create
 * and purchase each keep one pending callback in a field, so a new call replaces the one still
 * waiting.
 */
using System;
using System.Runtime.CompilerServices;

namespace CALNEVEL
{
    /// <summary>
    /// PlatformManager creates this implementation when the runtime platform is Android.
    /// </summary>
    public class AndroidPlatform : IPlatform
    {
        // Leaderboard Data
        public const string ANDROID_LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
        /// <summary>
        /// Store page opened by both Rate and OpenGameURL.
        /// </summary>
        public const string ANDROID_APP_PAGE = "market://details?id=com.example.game";
        /// <summary>
        /// Developer page opened by ShowMoreGames.
        /// </summary>
        public const string ANDROID_MORE_GAMES_PAGE = "https://play.google.com/store/apps/developer?id=Example+Studio";

        #region login

        // private member veriables
        private string _registerToken = string.Empty;

        // Callbacks
        private Action<PlayerData> _registerCallback;
        /// <summary>
        /// Pending Login callback; OnLoginResponse calls it once and then sets it to null, so a
        /// later reply finds nothing to call.
        /// </summary>
        private Action<PlayerData, bool, string, bool> _loginCallback;
        /// <summary>
        /// Pending purchase callback, set only when a non-empty payload is sent and cleared after
        /// OnVerifyPurchasePayloadCallback calls it.
        /// </summary>
        private Action<PurchaseResult> _purchaseCallback;

        /// <summary>
        /// Null until a CheckForAccount or Login reply sets it; a CheckForAccount reply that finds
        /// no account sets it to empty. GetPlatformId returns it as is.
        /// </summary>
        private string _googlePlayerId;

        public PlatformType GetPlatformType()
        {
            return PlatformType.Android;
        }

        public string GetPlatformId()
        {
            return _googlePlayerId;
        }

        /// <summary>
        /// No setup happens here; sign in is done on demand in GooglePlaySignIn and
        /// LinkSocialAccount.
        /// </summary>
        public void Initialize()
        {

        }

        #endregion login

        #region createplayer

        /// <summary>
        /// Both branches go through GooglePlaySignIn, so on success the socialId argument is always
        /// replaced by the signed-in user's id.
        /// </summary>
        public void CheckForAccount(string socialId, Action<PlayerData, bool, string> callback)
        {
            if (!UnityEngine.Social.localUser.authenticated)
            {
                GooglePlaySignIn(socialId, callback);
            }
            else
            {
                // already signed in: Authenticate answers success at once, and the account is checked as after a sign in
                GooglePlaySignIn(socialId, callback);
            }
        }

        /// <summary>
        /// Authenticates, then asks the server whether an account is tied to the user's id. On a
        /// successful reply the callback gets the player data only when foundAccount is true, plus
        /// the reply's guid. A failed sign in or a reply with success false gives (null, false,
        /// empty), so callers see both failures as no account.
        /// </summary>
        public void GooglePlaySignIn(string socialId, Action<PlayerData, bool, string> callback)
        {
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    // Stored in the shared PlatformManager.socialId so that later Login and unlink
                    // calls use the authenticated id.
                    PlatformManager.socialId = UnityEngine.Social.localUser.id;
                    // The parameter is overwritten so the request below carries the authenticated
                    // id rather than the one passed in.
                    socialId = PlatformManager.socialId;

                    AndroidCheckForAccountRequest request = new AndroidCheckForAccountRequest
                    {
                        function = "AndroidPlatformService.CheckForAccount",
                        googlePlayerId = socialId
                    };
                    ServerManager.SendRequest(request, (string jsonData) =>
                    {
                        AndroidCheckForAccountResponse r = UnityEngine.JsonUtility.FromJson<AndroidCheckForAccountResponse>(jsonData);
                        if (r.success == true)
                        {
                            // When no account is found, the player data is null and the platform
                            // id is empty, not values left over from the reply.
                            PlayerData playerData = r.foundAccount ? r.playerData : null;
                            _googlePlayerId = r.foundAccount ? r.googlePlayerId : string.Empty;
                            callback.SafeInvoke(playerData, r.foundAccount, r.guid);
                        }
                        else
                        {
                            callback.SafeInvoke(null, false, string.Empty);
                        }
                    });
                }
                else
                {
                    // A failed sign in shows a localized error dialog before the callback reports
                    // no account.
                    OkRequest request = new OkRequest { title = LocalizationManager.GetText("ui_common_error"), body = LocalizationManager.GetText("ui_account_failed_to_login_body") };
                    UI.ShowConfirmation(request);

                    callback.SafeInvoke(null, false, string.Empty);
                }
            });
        }

        /// <summary>
        /// Sends the character choices together with the register token from the last Login reply
        /// that found no player. If no such reply has come, the token is empty.
        /// </summary>
        public void CreatePlayer(CreatePlayerData data, Action<PlayerData> callback)
        {
            _registerCallback = callback;

            // use unity web request
            AndroidCreateAccountRequest request = new AndroidCreateAccountRequest
            {
                function = "AndroidPlatformService.CreatePlayer",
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
        /// A reply with alreadyExists set gives null, so the caller sees no new player. The token
        /// is cleared in every case, so another Login must supply a new one before the next create.
        /// </summary>
        private void CreateAccountResponseCallback(string responseJSON)
        {
            AndroidCreateAccountResponse r = UnityEngine.JsonUtility.FromJson<AndroidCreateAccountResponse>(responseJSON);

            PlayerData playerData = r.alreadyExists ? null : r.playerData;

            _registerToken = string.Empty;

            if (_registerCallback != null)
            {
                _registerCallback(playerData);
                // Cleared after use so that a repeated reply does nothing.
                _registerCallback = null;
            }
        }

        /// <summary>
        /// Sends the saved device guid with the given social id; OnLoginResponse handles the reply.
        /// </summary>
        public void Login(string socialId, Action<PlayerData, bool, string, bool> callback)
        {
            _loginCallback = callback;

            AndroidPlatformLoginRequest request = new AndroidPlatformLoginRequest
            {
                function = "AndroidPlatformService.Login",
                guid = PlatformManager.saveData.guid,
                googlePlayerId = socialId
            };

            ServerManager.SendRequest(request, OnLoginResponse);
        }

        /// <summary>
        /// Signs in, then asks the server to tie the Play Games id to the saved guid (link = true).
        /// On success that id becomes PlatformManager.socialId, and linked = true is saved through
        /// Game.SavePlatformData. onFinished receives the server's success flag, or false after a
        /// failed sign in.
        /// </summary>
        public void LinkSocialAccount(Action<bool> onFinished)
        {
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    AndroidPlatformLinkSocialRequest request = new AndroidPlatformLinkSocialRequest
                    {
                        function = "AndroidPlatformService.LinkSocial",
                        link = true,
                        guid = PlatformManager.saveData.guid,
                        googlePlayerId = UnityEngine.Social.localUser.id
                    };

                    // The static inRequest flag is raised before the call and lowered in the reply
                    // handler, before the success check.
                    AndroidPlatformLinkSocialRequest.inRequest = true;

                    ServerManager.SendRequest(request, (string json) =>
                    {
                        AndroidPlatformLinkSocialResponse r = UnityEngine.JsonUtility.FromJson<AndroidPlatformLinkSocialResponse>(json);
                        // Logs the raw reply for both success and failure.
                        UnityEngine.Debug.Log("[PlatformManager] -> LinkSocialAccount JSON: " + json);
                        AndroidPlatformLinkSocialRequest.inRequest = false;
                        if (r.success == true)
                        {
                            PlatformManager.socialId = UnityEngine.Social.localUser.id;
                            PlatformManager.saveData.linked = true;
                            Game.SavePlatformData(PlatformManager.saveData);
                        }
                        onFinished.SafeInvoke(r.success);
                    });
                }
                else
                {
                    OkRequest request = new OkRequest { title = LocalizationManager.GetText("ui_common_error"), body = LocalizationManager.GetText("ui_account_failed_to_login_body") };
                    UI.ShowConfirmation(request);
                    onFinished.SafeInvoke(false);
                }
            });
        }

        /// <summary>
        /// Acts only while authenticated. It signs out of Play Games, then asks the server to drop
        /// the link (link = false) for the stored social id. On success socialId is emptied and
        /// linked = false is saved. When not authenticated, no request is sent and onFinished is
        /// not called.
        /// </summary>
        public void UnlinkSocialAccount(Action<bool> onFinished)
        {
            if (this.Authenticated())
            {
                // Sign out happens before the server answers, so the local session ends even if
                // the server reports failure.
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                AndroidPlatformLinkSocialRequest request = new AndroidPlatformLinkSocialRequest
                {
                    function = "AndroidPlatformService.LinkSocial",
                    link = false,
                    guid = PlatformManager.saveData.guid,
                    googlePlayerId = PlatformManager.socialId
                };

                AndroidPlatformLinkSocialRequest.inRequest = true;

                ServerManager.SendRequest(request, (string json) =>
                {
                    AndroidPlatformLinkSocialResponse r = UnityEngine.JsonUtility.FromJson<AndroidPlatformLinkSocialResponse>(json);
                    UnityEngine.Debug.Log("[PlatformManager] -> UnlinkSocialAccount JSON: " + json);
                    AndroidPlatformLinkSocialRequest.inRequest = false;
                    if (r.success == true)
                    {
                        PlatformManager.socialId = string.Empty;
                        PlatformManager.saveData.linked = false;
                        Game.SavePlatformData(PlatformManager.saveData);
                    }
                    onFinished.SafeInvoke(r.success);
                });
            }
        }

        /// <summary>
        /// When notFound is set, the player data is null and the reply's token is kept for
        /// CreatePlayer; otherwise the token is cleared. The callback receives (playerData,
        /// platformAccountFound, guid, mismatch) straight from the reply.
        /// </summary>
        private void OnLoginResponse(string jsonData)
        {
            AndroidPlatformLoginResponse response = UnityEngine.JsonUtility.FromJson<AndroidPlatformLoginResponse>(jsonData);

            PlayerData playerData = response.notFound ? null : response.playerData;
            _registerToken = response.notFound ? response.token : string.Empty;
            // Taken from the reply whether or not a player was found.
            _googlePlayerId = response.googlePlayerId;

            // The linked flag is copied only for an unknown player who got a register token. It
            // changes in memory only, because nothing is saved here.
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

        #endregion createplayer

        #region purchases

        /// <summary>
        /// The payload string is itself JSON holding json and signature fields; both are sent to
        /// the server along with the player id. A null or empty payload answers null at once
        /// without a server call, and a null callback is skipped.
        /// </summary>
        public void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback)
        {
            if (!string.IsNullOrEmpty(purchasePayloadJson))
            {
                _purchaseCallback = callback;

                AndroidPurchasePayload purchasePayload = UnityEngine.JsonUtility.FromJson<AndroidPurchasePayload>(purchasePayloadJson);

                UnityEngine.Debug.Log("[AndroidPlatform] -> purchasePayload.json: " + purchasePayload.json);
                UnityEngine.Debug.Log("[AndroidPlatform] -> purchasePayload.signature: " + purchasePayload.signature);

                AndroidVerifyPurchasePayloadRequest request = new AndroidVerifyPurchasePayloadRequest
                {
                    function = "AndroidPlatformService.VerifyPurchasePayload",
                    pId = PlayerManager.PlayerId,
                    json = purchasePayload.json,
                    signature = purchasePayload.signature
                };

                ServerManager.SendRequest(request, OnVerifyPurchasePayloadCallback);
            }
            else
            {
                UnityEngine.Debug.Log("[AndroidPlatform] -> purchasePayloadJson is null or empty");
                if (callback != null)
                {
                    callback(null);
                }
            }
        }

        /// <summary>
        /// Passes purchaseResult only when success is true and null otherwise, then clears the
        /// stored callback.
        /// </summary>
        private void OnVerifyPurchasePayloadCallback(string jsonData)
        {
            AndroidVerifyPurchasePayloadRespnse response = UnityEngine.JsonUtility.FromJson<AndroidVerifyPurchasePayloadRespnse>(jsonData);

            PurchaseResult purchaseResult = response.success ? response.purchaseResult : null;

            UnityEngine.Debug.Log("[AndroidPlatform] -> r.success " + response.success);
            if (response.success)
            {
                UnityEngine.Debug.Log("[AndroidPlatform] -> has purchase result");
            }
            else
            {
                UnityEngine.Debug.Log("[AndroidPlatform] -> no purchase result");
            }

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
            UnityEngine.Application.OpenURL(ANDROID_MORE_GAMES_PAGE);
        }

        public void Rate()
        {
            // go to app store to review
            UnityEngine.Application.OpenURL(ANDROID_APP_PAGE);
        }

        public void OpenGameURL()
        {
            UnityEngine.Application.OpenURL(ANDROID_APP_PAGE);
        }

        #endregion more

        #region Leaderboard

        /// <summary>
        /// Requires the active Social platform to be a PlayGamesPlatform; the cast throws an
        /// exception otherwise. This opens the one leaderboard by its id.
        /// </summary>
        public void ShowLeaderboard()
        {
            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).ShowLeaderboardUI(ANDROID_LEADERBOARD_ID);
        }

        /// <summary>
        /// The distance is reported unchanged as the score, and the result of the report is
        /// ignored.
        /// </summary>
        public void PostDistanceRanScore(int distanceRan)
        {
            UnityEngine.Social.ReportScore(distanceRan, ANDROID_LEADERBOARD_ID, (bool success) =>
            {
            });
        }

        #endregion Leaderboard

        #region Achievements

        /// <summary>
        /// Empty ids are skipped. Progress is multiplied by 100 to give the percentage
        /// Social.ReportProgress takes; for example, 0.25 becomes 25.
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

        /// <summary>
        /// Reflects the Social API sign-in state, which Authenticate updates.
        /// </summary>
        public bool Authenticated()
        {
            return UnityEngine.Social.localUser.authenticated;
        }
    }
}
