/*
 * Serves as the platform for every runtime other than Android and iPhone, as chosen by
 * PlatformManager. It identifies the player by the guid in the saved platform data, copied in
 * Initialize, and sends create, login and purchase requests to the editor service on the server.
 * CheckForAccount always reports no account and Authenticated always returns true. Store, rating
 * and leaderboard calls show fixed dialogs or open a page, and score, achievement and link calls
 * do nothing. The serializable classes at the top are the JSON shapes of the requests sent and the
 * replies parsed.
 */
using System;
using System.Runtime.CompilerServices;

namespace CALNEVEL
{
    /// <summary>
    /// Login request keyed only by the saved guid.
    /// </summary>
    [System.Serializable]
    public class EditorLoadPlayerRequest : BaseServerRequest
    {
        public string guid;
    }

    /// <summary>
    /// notFound makes OnLoadPlayerCallback pass null instead of playerData.
    /// </summary>
    [System.Serializable]
    public class EditorLoadPlayerResponse : BaseServerResponse
    {
        public bool notFound;
        public PlayerData playerData;
    }

    /// <summary>
    /// Create request that carries the guid in place of the register token the device platforms
    /// send.
    /// </summary>
    [System.Serializable]
    public class EditorCreateAccountRequest : BaseServerRequest
    {
        public string guid;
        public string gender;
        public int skinColorId;
        public int hairColorId;
        public int hairStyleId;
        public int favouriteColorId;
    }

    /// <summary>
    /// alreadyExists turns the create result into null.
    /// </summary>
    [System.Serializable]
    public class EditorCreateAccountResponse : BaseServerResponse
    {
        public bool alreadyExists;
        public PlayerData playerData;
    }

    /// <summary>
    /// The only request here derived from AuthenticatedServerRequest; it sends just the product id.
    /// </summary>
    [System.Serializable]
    public class EditorVerifyPurchaseRequest : AuthenticatedServerRequest
    {
        public string productId;
    }

    /// <summary>
    /// purchaseResult is used only when success is true.
    /// </summary>
    [System.Serializable]
    public class EditorVerifyPurchaseResponse : BaseServerResponse
    {
        public bool success;
        public PurchaseResult purchaseResult;
    }

    public class EditorPlatform : IPlatform
    {
        // Callbacks
        private Action<PlayerData> _registerCallback;
        private Action<PlayerData, bool, string, bool> _loginCallback;

        /// <summary>
        /// Copied from saveData in Initialize and used in every request and as the platform id, so
        /// Initialize must run before CreatePlayer or Login.
        /// </summary>
        private string _guid;

        public PlatformType GetPlatformType()
        {
            return PlatformType.Editor;
        }

        public string GetPlatformId()
        {
            return _guid;
        }

        public void Initialize()
        {
            _guid = PlatformManager.saveData.guid;
        }

        public bool Authenticated()
        {
            return true;
        }

        #region login / createplayer

        /// <summary>
        /// Answers (null, false, empty) synchronously without contacting the server; socialId is
        /// ignored.
        /// </summary>
        public void CheckForAccount(string socialId, Action<PlayerData, bool, string> callback)
        {
            // in editor just return null
            callback.SafeInvoke(null, false, string.Empty);
        }

        /// <summary>
        /// Creates the account for the stored guid; no register token is involved.
        /// </summary>
        public void CreatePlayer(CreatePlayerData data, Action<PlayerData> callback)
        {
            _registerCallback = callback;

            EditorCreateAccountRequest request = new EditorCreateAccountRequest
            {
                function = "EditorPlatformService.CreatePlayer",
                guid = _guid,
                gender = data.gender,
                skinColorId = data.skinColorId,
                hairColorId = data.hairColorId,
                hairStyleId = data.hairStyleId,
                favouriteColorId = data.favouriteColorId
            };
            ServerManager.SendRequest(request, CreateAccountResponseCallback);
        }

        /// <summary>
        /// A reply with alreadyExists set gives null player data to the stored callback.
        /// </summary>
        private void CreateAccountResponseCallback(string responseJSON)
        {
            EditorCreateAccountResponse r = UnityEngine.JsonUtility.FromJson<EditorCreateAccountResponse>(responseJSON);
            PlayerData playerData = r.alreadyExists ? null : r.playerData;

            if (_registerCallback != null)
            {
                _registerCallback(playerData);
            }
        }

        /// <summary>
        /// Signs in with the Social API only when needed, then loads the player by guid; socialId
        /// is not sent. If sign in fails, no request is made and the callback is not called.
        /// </summary>
        public void Login(string socialId, Action<PlayerData, bool, string, bool> callback)
        {
            _loginCallback = callback;

            if (!UnityEngine.Social.localUser.authenticated)
            {
                UnityEngine.Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        //  load using device id stored in local storage
                        EditorLogin();
                    }
                });
            }
            else
            {
                EditorLogin();
            }
        }

        private void EditorLogin()
        {
            EditorLoadPlayerRequest request = new EditorLoadPlayerRequest
            {
                function = "EditorPlatformService.Login",
                guid = _guid
            };

            ServerManager.SendRequest(request, OnLoadPlayerCallback);
        }

        /// <summary>
        /// The callback always receives false for platformAccountFound, an empty guid and false for
        /// mismatch, so only the player data varies.
        /// </summary>
        private void OnLoadPlayerCallback(string jsonData)
        {
            EditorLoadPlayerResponse response = UnityEngine.JsonUtility.FromJson<EditorLoadPlayerResponse>(jsonData);

            PlayerData playerData = response.notFound ? null : response.playerData;

            if (_loginCallback != null)
            {
                _loginCallback(playerData, false, string.Empty, false);
            }
        }

        #endregion login / createplayer

        #region purchases

        /// <summary>
        /// Verifies by product id alone; the payload argument is not sent. The reply's
        /// purchaseResult is passed on only when success is true. The callback is captured in the
        /// lambda, so overlapping purchases each get their own reply.
        /// </summary>
        public void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback)
        {
            EditorVerifyPurchaseRequest request = new EditorVerifyPurchaseRequest()
            {
                function = "EditorPlatformService.VerifyPurchasePayload",
                productId = identifier
            };

            ServerManager.SendRequest(request, (string jsonData) =>
            {
                EditorVerifyPurchaseResponse r = UnityEngine.JsonUtility.FromJson<EditorVerifyPurchaseResponse>(jsonData);
                PurchaseResult purchaseResult = r.success ? r.purchaseResult : null;
                callback.SafeInvoke(purchaseResult);
            });
        }

        #endregion purchases

        #region more

        public void ShowMoreGames()
        {
            UnityEngine.Application.OpenURL("http://studio.example/our-games");
        }

        /// <summary>
        /// Rate shows an informational dialog instead of opening a store page.
        /// </summary>
        public void Rate()
        {
            OkRequest rateRequest = new OkRequest { title = "No Rating Service", body = "There is no rating service available. Please try again later." };
            UI.ShowConfirmation(rateRequest);
        }

        /// <summary>
        /// Shows an informational dialog instead of opening a store page.
        /// </summary>
        public void OpenGameURL()
        {
            OkRequest rateRequest = new OkRequest { title = "No Game URL", body = "There is no Game URL available. Please try again later." };
            UI.ShowConfirmation(rateRequest);
        }

        #endregion more

        #region Leaderboard

        public void ShowLeaderboard()
        {
            // Show dialog to tell player no leaderboards are available yet
            OkRequest request = new OkRequest { title = "No Leaderboard", body = "The Leaderboards are currently unavailable. Please try again later." };
            UI.ShowConfirmation(request);
        }

        /// <summary>
        /// Score posting, achievement progress and both link methods are empty, so the link methods
        /// never call onFinished.
        /// </summary>
        public void PostDistanceRanScore(int distanceRan)
        {
        }

        #endregion Leaderboard

        #region Achievements

        public void SubmitAchProgress(string achId, float normalizedProgress)
        {
        }

        #endregion Achievements

        #region Link

        public void LinkSocialAccount(Action<bool> onFinished)
        {
        }

        public void UnlinkSocialAccount(Action<bool> onFinished)
        {
        }

        #endregion Link
    }
}
