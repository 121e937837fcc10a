/*
 * Chooses one IPlatform implementation from the Unity runtime platform and routes account, login,
 * link, purchase, leaderboard and achievement calls to it. It also holds the saved platform data
 * and social id that the implementations read and update. Initialize must run first: most calls
 * use _platform without a null check, while the store, rating, leaderboard and score calls skip
 * silently when it is unset. The notification helpers take texts from localized definitions,
 * cancel any pending notification with the same id, and schedule a new one through TinyPlugin.
 */
using System;
using UnityEngine.Purchasing;

namespace CALNEVEL
{
    #region platform data

    /// <summary>
    /// guid and linked are serialized; isNew is marked NonSerialized, so Unity serialization leaves
    /// it out.
    /// </summary>
    [Serializable]
    public class PlatformSaveData
    {
        public string guid;
        public bool linked;
        [NonSerialized]
        public bool isNew;
    }

    [Serializable]
    public class CreatePlayerData
    {
        public string gender;
        public int skinColorId;
        public int hairColorId;
        public int hairStyleId;
        public int favouriteColorId;
    }

    #endregion player data

    #region purchaes

    /// <summary>
    /// JsonUtility maps keys by exact field name; VerifyReceipt reads only Payload.
    /// </summary>
    [Serializable]
    public class PurchaseReceipt
    {
        public string Store;
        public string TransacitonID;
        public string Payload;
    }

    /// <summary>
    /// What the platform verify calls hand back on success; they pass null instead when the server
    /// reports failure or the payload is empty.
    /// </summary>
    [Serializable]
    public class PurchaseResult
    {
        public bool success;
        public RewardData rewardData;
        public PurchaseData purchaseData;
    }

    #endregion purchase

    public class PlatformManager
    {
        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private static IPlatform _platform;
        /// <summary>
        /// Shared with the platform classes, which read guid and write linked.
        /// </summary>
        public static PlatformSaveData saveData;

        /// <summary>
        /// Set by Initialize and overwritten by sign-in and link replies; CheckForAccount and Login
        /// pass it to the platform.
        /// </summary>
        public static string socialId;

        /// <summary>
        /// The save data is stored before the platform is created because EditorPlatform.Initialize
        /// reads saveData.guid. For example, an Android device gets AndroidPlatform, while the
        /// editor and desktop builds fall to the default branch and get EditorPlatform.
        /// </summary>
        public static void Initialize(PlatformSaveData saveData, string socialId)
        {
            PlatformManager.saveData = saveData;
            PlatformManager.socialId = socialId;

            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    _platform = new AndroidPlatform();
                    break;
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    _platform = new IOSPlatform();
                    break;
                default:
                    _platform = new EditorPlatform();
                    break;
            }
            _platform.Initialize();
        }

        public static PlatformType GetPlatformType()
        {
            // Returns Unknown when Initialize has not run.
            return _platform != null ? _platform.GetPlatformType() : PlatformType.Unknown;
        }

        public static string GetPlatformId()
        {
            return _platform.GetPlatformId();
        }

        public static void CheckForAccount(Action<PlayerData, bool, string> callback)
        {
            _platform.CheckForAccount(socialId, callback);
        }

        public static void CreatePlayer(CreatePlayerData data, Action<PlayerData> callback)
        {
            _platform.CreatePlayer(data, callback);
        }

        public static void Login(Action<PlayerData, bool, string, bool> callback)
        {
            _platform.Login(socialId, callback);
        }

        public static bool Authenticated()
        {
            return _platform.Authenticated();
        }

        public static void LinkSocial(Action<bool> onFinished)
        {
            UnityEngine.Debug.Log("[PlatformManager] -> LinkingSocial");
            _platform.LinkSocialAccount(onFinished);
        }

        public static void UnLinkSocial(Action<bool> onFinished)
        {
            UnityEngine.Debug.Log("[PlatformManager] -> UnLinkingSocial");
            _platform.UnlinkSocialAccount(onFinished);
        }

        /// <summary>
        /// Trims the receipt, parses it as a PurchaseReceipt and sends only its Payload to the
        /// platform. A null receipt, or one that is empty after trimming, is logged, and the
        /// callback is not called.
        /// </summary>
        public static void VerifyReceipt(string identifier, string receipt, Action<PurchaseResult> callback)
        {
            if (receipt != null)
            {
                receipt = receipt.Trim();
            }
            if (!string.IsNullOrEmpty(receipt))
            {
                UnityEngine.Debug.Log("[PlatformManager] -> receipt '" + receipt + "'");
                PurchaseReceipt r = UnityEngine.JsonUtility.FromJson<PurchaseReceipt>(receipt);
                UnityEngine.Debug.Log(r.Payload);
                _platform.VerifyPurchasePayload(identifier, r.Payload, callback);
            }
            else
            {
                UnityEngine.Debug.Log("[PlatformManager] -> receipt is null or empty");
            }
        }

        public static void ShowMoreGames()
        {
            if (_platform != null)
            {
                _platform.ShowMoreGames();
            }
        }

        public static void Rate()
        {
            if (_platform != null)
            {
                _platform.Rate();
            }
        }

        public static void OpenGameURL()
        {
            if (_platform != null)
            {
                _platform.OpenGameURL();
            }
        }

        public static void ShowLeaderboard()
        {
            if (_platform != null)
            {
                _platform.ShowLeaderboard();
            }
        }

        public static void PostDistanceRanScore(int distanceRan)
        {
            if (_platform != null)
            {
                _platform.PostDistanceRanScore(distanceRan);
            }
        }

        public static void SubmitAchProgress(string achId, float normalizedProgress)
        {
            _platform.SubmitAchProgress(achId, normalizedProgress);
        }

        #region local notifications

        /// <summary>
        /// Returns early when notifications are off or no definition exists for the type. The type
        /// also serves as the device notification id, so an earlier notification of the same type
        /// is cancelled before the new one is scheduled.
        /// </summary>
        public static void QueueLocalNotification(int secondsLeft, int type, params LocalizationSubStringToken[] tokens)
        {
            if (Game.gameSettings.noNotifications)
            {
                return;
            }

            LocalNotificationDef def = LocalNotificationDefs.GetNotificationForType(type);
            if (def == null)
            {
                return;
            }

            string message = def.LocalizedMessage;
            string title = def.LocalizedTitle;

            // Each token is applied in array order to both the title and the message.
            for (int i = 0; i < tokens.Length; i++)
            {
                title = tokens[i].Replace(title);
                message = tokens[i].Replace(message);
            }

            CancelLocalNotification(type);

            ScheduleDeviceNotification(title, message, type, secondsLeft);
        }

        /// <summary>
        /// Takes the title and message from the special offer definition, and the id from the
        /// definition registered for type 5.
        /// </summary>
        public static void QueueSpecialNotification(int seconds, SpecialOfferNotificationDef def, params LocalizationSubStringToken[] tokens)
        {
            if (Game.gameSettings.noNotifications)
            {
                return;
            }
            // queue in device
            LocalNotificationDef nd = LocalNotificationDefs.GetNotificationForType(5);
            if (nd == null)
            {
                return;
            }


            CancelLocalNotification(5);

            ScheduleDeviceNotification(def.LocalizedTitle, def.LocalizedMessage, (int)nd.type, seconds);
        }

        /// <summary>
        /// Uses the item's own notifId as the device id. The noNotifications check happens only
        /// inside the cancel, so scheduling still goes ahead when notifications are off.
        /// </summary>
        public static void QueueNewsNotification(PersistentNewsNotif persistentNotif)
        {
            CancelLocalNotification(persistentNotif.notifId);

            ScheduleDeviceNotification(persistentNotif.Title, persistentNotif.Body, persistentNotif.notifId, persistentNotif.SecondsRemaining());
        }

        /// <summary>
        /// Nothing is scheduled when secondsLeft is zero or negative. Icon resources are passed by
        /// name.
        /// </summary>
        public static void ScheduleDeviceNotification(string title, string body, int type, int secondsLeft)
        {
            if (secondsLeft > 0)
            {
                TinyPlugin.Android_Notif_Schedule(type, secondsLeft, title, body, "notify_icon_small", "notify_icon_big_0");
            }
        }

        /// <summary>
        /// Does nothing when notifications are turned off in the game settings.
        /// </summary>
        public static void CancelLocalNotification(int type)
        {
            if (Game.gameSettings.noNotifications)
            {
                return;
            }
            TinyPlugin.Android_Notif_Cancel(type);
        }

        #endregion local notifications
    }
}
