/*
 * Wraps a native Android Java class for storage paths, runtime permission requests, consent status
 * and an EU check, plus a separate Java class for local notifications. InitAndroidUtils must run
 * first, because every call except the notification methods goes through the stored class.
 * Requests store their callbacks in static fields. The Java side answers with a string that
 * HandleJavaMessage routes to a handler, which invokes the matching callback and then clears all
 * of them, so each request gets at most one answer.
 */
using UnityEngine;
using System;

public static class TinyPlugin
{

    /// <summary>
    /// Names match Android permission constants. GetPermittionStr adds a prefix, so CAMERA becomes
    /// android.permission.CAMERA.
    /// </summary>
    public enum AndroidPermission
    {
        ACCESS_COARSE_LOCATION, ACCESS_FINE_LOCATION, ADD_VOICEMAIL,
        BODY_SENSORS, CALL_PHONE, CAMERA, GET_ACCOUNTS, PROCESS_OUTGOING_CALLS, READ_CALENDAR,
        READ_CALL_LOG, READ_CONTACTS, READ_EXTERNAL_STORAGE, READ_PHONE_STATE, READ_SMS,
        RECEIVE_MMS, RECEIVE_SMS, RECEIVE_WAP_PUSH, RECORD_AUDIO, SEND_SMS, USE_SIP, 
        WRITE_CALENDAR, WRITE_CALL_LOG, WRITE_CONTACTS, WRITE_EXTERNAL_STORAGE
    }

    /// <summary>
    /// FAIL is produced from the FailedToUpdateConsentInfo message, not from a status string.
    /// </summary>
    public enum ConsentStatus
    {
        PERSONALIZED, NON_PERSONALIZED, UNKNOWN, FAIL
    }

    public const string PackageName = "zalrirel.tinylib.Plugin";
    /// <summary>
    /// Set by InitAndroidUtils. Every method that calls through it needs that to have run.
    /// </summary>
    private static AndroidJavaClass TinyPluginClass;

    /// <summary>
    /// Pending callbacks hold one slot each, so a new request replaces any callback still waiting.
    /// All four are cleared together after any reply.
    /// </summary>
    private static Action<ConsentStatus> onConsentStatusRetrieve;
    private static Action onAllowPermissionCallback;
    private static Action onDenyPermissionCallback;
    private static Action onDenyPermissionAndNeverAskAgainCallback;

    /// <summary>
    /// Notifications use this Java class, opened for each call, instead of the stored plugin class.
    /// </summary>
    private const string Android_Notif_FullClassName = "com.hippogames.simpleandroidnotifications.Controller";

    public static void InitAndroidUtils()
    {
        TinyPluginClass = new AndroidJavaClass(PackageName);

        if (TinyPluginClass == null)
        {
            Debug.LogError("[TinyPlugin] ==> TinyPlugin -> InitAndroidUtils() TinyPluginClass Was Not Found! brinorel.tinylib.Plugin");
        }
    }

    public static string GetInternalPath()
    {
        string path = TinyPluginClass.CallStatic<string>("GetInternalPath");
        return path;
    }

    public static string GetExternalPath()
    {
        string path = TinyPluginClass.CallStatic<string>("GetExternalPath");
        return path;
    }

    /// <summary>
    /// Entry point for string replies from the Java side. Messages not listed are logged and
    /// otherwise ignored.
    /// </summary>
    public static void HandleJavaMessage(string message)
    {
        Debug.Log("[TinyPlugin] HandleJavaMessage(string " + message + ")");
        switch (message)
        {
            case "OnPermissionAllow":
                TinyPlugin.OnAllowPermission();
                break;
            case "OnPermissionDeny":
                TinyPlugin.OnDenyPermission();
                break;
            case "OnPermissionDenyAndNeverAskAgain":
                TinyPlugin.OnDenyPermissionAndNeverAskAgain();
                break;
            case "ConsentStatus.PERSONALIZED":
                TinyPlugin.OnConsentStatusRetrived(ConsentStatus.PERSONALIZED);
                break;
            case "ConsentStatus.NON_PERSONALIZED":
                TinyPlugin.OnConsentStatusRetrived(ConsentStatus.NON_PERSONALIZED);
                break;
            case "ConsentStatus.UNKNOWN":
                TinyPlugin.OnConsentStatusRetrived(ConsentStatus.UNKNOWN);
                break;
            // A failed update is reported to the same consent callback, as the FAIL status.
            case "FailedToUpdateConsentInfo":
                TinyPlugin.OnConsentStatusRetrived(ConsentStatus.FAIL);
                break;
                
        }
    }


    /// <summary>
    /// Synchronous: the Java method returns the answer directly, with no callback.
    /// </summary>
    public static bool IsPermitted(AndroidPermission permission)
    {
        Debug.Log("[TinyPlugin] --Checking Permission");
        return TinyPluginClass.CallStatic<bool>("HasPermission", new object[] { TinyPlugin.GetPermittionStr(permission) });
    }

    /// <summary>
    /// Results arrive later through HandleJavaMessage. A callback left null is skipped when its
    /// reply arrives. Title and reason are passed to the Java side along with the permission
    /// string.
    /// </summary>
    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null, Action onDenyAndNeverAskAgain = null, string title = "Requesting Permission", string reason = "Reason")
    {
        onAllowPermissionCallback = onAllow;
        onDenyPermissionCallback = onDeny;
        onDenyPermissionAndNeverAskAgainCallback = onDenyAndNeverAskAgain;

        TinyPluginClass.CallStatic("RequestPermission", new object[] { TinyPlugin.GetPermittionStr(permission), title, reason });
    }

    private static string GetPermittionStr(AndroidPermission permittion)
    {
        return "android.permission." + permittion.ToString();
    }

    private static void OnAllowPermission()
    {
        if (onAllowPermissionCallback != null)
        {
            onAllowPermissionCallback();
        }
        // Runs after the callback, so callbacks set during it, for example by a new
        // RequestPermission call, are cleared as well.
        TinyPlugin.ResetAllCallBacks();
    }

    private static void OnDenyPermission()
    {
        if (onDenyPermissionCallback != null)
        {
            onDenyPermissionCallback();
        }

        TinyPlugin.ResetAllCallBacks();
    }

    private static void OnDenyPermissionAndNeverAskAgain()
    {
        if (onDenyPermissionAndNeverAskAgainCallback != null)
        {
            onDenyPermissionAndNeverAskAgainCallback();
        }

        TinyPlugin.ResetAllCallBacks();
    }

    private static void OnConsentStatusRetrived(ConsentStatus status)
    {
        if (onConsentStatusRetrieve != null)
        {
            onConsentStatusRetrieve(status);
        }
        // Also clears any pending permission callbacks, since both kinds share ResetAllCallBacks.
        TinyPlugin.ResetAllCallBacks();
    }

    private static void ResetAllCallBacks()
    {
        TinyPlugin.onConsentStatusRetrieve = null;
        TinyPlugin.onAllowPermissionCallback = null;
        TinyPlugin.onDenyPermissionCallback = null;
        TinyPlugin.onDenyPermissionAndNeverAskAgainCallback = null;
    }

    public static bool UserIsEU()
    {
        Debug.Log("[TinyPlugin] --Checking If User is Eu");
        return TinyPluginClass.CallStatic<bool>("UserIsEU");
    }

    /// <summary>
    /// The callback is stored before the Java call, and the status arrives later through
    /// HandleJavaMessage.
    /// </summary>
    public static void GetConsentInformation(Action<ConsentStatus> onRetrieveStatus, string adMobAppId, string privacyURL)
    {
        TinyPlugin.onConsentStatusRetrieve = onRetrieveStatus;
        TinyPluginClass.CallStatic("GetConsentInformation", new object[] { adMobAppId, privacyURL });
    }

    #region Notifications
    /// <summary>
    /// Schedules a local notification after a delay. Message is sent twice to the Java call, sound,
    /// vibration and the large icon resource are switched on as 1, and the color is white.
    /// </summary>
    public static void Android_Notif_Schedule(int Id, float DelayInSeconds, string Title, string Message, string SmallIcon = "icon", string LargeIcon = "app_icon")
    {
        // create notification controller class
        using (var notificationController = new AndroidJavaClass(Android_Notif_FullClassName))
        {
            // set parameters
            var playSound = true;
            var vibrate = true;
            var useLargeIconResource = true;
            string TinyPackageName = TinyPlugin.PackageName;
            // The cast binds before the multiplication, so only whole seconds count: 2.7 becomes
            // 2000 ms.
            long delayInMilliseconds = (long)DelayInSeconds * 1000;

            // call static function on notification controller
            notificationController.CallStatic("SetNotification",
                                              Id,
                                              delayInMilliseconds,
                                              Title,
                                              Message,
                                              Message,
                                              playSound ? 1 : 0,
                                              vibrate ? 1 : 0,
                                              useLargeIconResource ? 1 : 0,
                                              LargeIcon,
                                              SmallIcon,
                                              TinyPlugin.ColotToInt(Color.white), TinyPackageName);
        }
    }

    public static void Android_Notif_Cancel(int id)
    {
        // create notification controller class
        using (var notificationController = new AndroidJavaClass(Android_Notif_FullClassName))
        {
            // call static function on notification controller
            notificationController.CallStatic("CancelNotification", id);
        }
    }

    public static void Android_Notif_Clear()
    {
        // create notification controller class
        using (var notificationController = new AndroidJavaClass(Android_Notif_FullClassName))
        {
            // call static function on notification controller
            notificationController.CallStatic("CancelAllNotifications");
        }
    }

    /// <summary>
    /// Packs the color into 0xRRGGBB and drops alpha. White gives 0xFFFFFF, which is 16777215, and
    /// pure red gives 0xFF0000.
    /// </summary>
    public static int ColotToInt(Color C)
    { 
        // To RGB | rr | gg | bb |
        var c32 = (Color32)C;
        // Color32 holds each channel as a byte from 0 to 255, so the shifts place red in bits 16
        // to 23, green in 8 to 15 and blue in 0 to 7.
        int colortoint = (c32.r << 16) + (c32.g << 8) + (c32.b << 0);
        return colortoint;
    }
    #endregion
}
