using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace CALNEVEL
{
    public static class ServerManager
    {
        #region -------- Ping --------
        public const float SERVER_SYNC_TIME
            = 60;

        #endregion //-------- Ping --------

        #region -------- Requests --------

        /// <summary>
        /// This is per-session for every user. This also helps determine if there any requests going through currently.
        /// 
        /// This number is incremented for every request sent.
        /// </summary>
        private static int currentRequestId;

        /// <summary>
        /// Saving the current request we're handling so we can send the callback to whoever wanted the response.
        /// </summary>
        private static BaseServerRequest currentRequest;

        /// <summary>
        /// Requests waiting to be processed.
        /// </summary>
        private static Queue<BaseServerRequest> queuedRequests;

        /// <summary>
        /// The request currently being made.
        /// </summary>
        private static WWW currentWWW;

        #endregion //-------- Requests --------

        #region -------- Player --------

        /// <summary>
        /// Id for the player, and stores for the authToken.
        /// </summary>
        private static int playerId;

        /// <summary>
        /// Internal representation of who the authToken belongs to.
        /// </summary>
        private static string authToken = string.Empty;

        #endregion

        /// <summary>
        /// The MonoBehaviour parent needed to load.
        /// </summary>
        private static MonoBehaviour parent;

        /// <summary>
        /// The base URL to the Server Management.
        /// </summary>
        public static string baseUrl;

        /// <summary>
        /// The URL with the Server Management's version number attached to it.
        /// </summary>
        public static string versionedUrl;

        /// <summary>
        /// The URL used to make requests to services.
        /// </summary>
        private static string gatewayUrl;

        /// <summary>
        /// The URL used to request the current minimum version to use.
        /// </summary>
        private static string _versionCheckUrl;

        /// <summary>
        /// Basically beautified, custom Exceptions.
        /// </summary>
        private static Action<string> _versionMismatchCallback;
        private static Action<SpecialCaseServerResponse> _serverErrorCallback;
        private static Action _invalidSessionCallback;
        private static Action _highLoadCallback;
        private static Action _inMaintenanceModeCallback;
        private static Action<int> _setMaintenanceModeTimeCallback;
        private static Action<int> _setNewVersionTimeCallback;
        private static Action<int> _bannedCallback;

        /// <summary>
        /// The last server time received and when it was received.
        /// </summary>
        private static int _lastServerTime;
        private static float _lastTimeSinceLevelLoad;

        #region -------- Management Services For Tools --------

        /// <summary>
        /// The request currently being made.
        /// </summary>
        private static BaseServerRequest _currentToolsRequest;

        /// <summary>
        /// Requests waiting to be processed.
        /// </summary>
        private static Queue<BaseServerRequest> _queuedToolsRequests;
        private static WWW _currentToolsWWW;

        /// <summary>
        /// Basically custom Exceptions.
        /// </summary>
        private static Action<SpecialCaseServerResponse> _toolServerErrorCallback;

        /// <summary>
        /// The base URL to the Tools.
        /// </summary>
        private static string _baseToolUrl;

        /// <summary>
        /// The URL used to make requests to tool's services.
        /// </summary>
        private static string _toolGatewayUrl;

        #endregion //-------- Management Services For Tools --------

        /// <summary>
        /// The tools queue is created only on the first call, so requests still queued survive a
        /// later call. This must run before SendRequestFromTools, or the queue is null.
        /// </summary>
        public static void InitializeForTools(string baseUrl, Action<SpecialCaseServerResponse> serverErrorCallback)
        {
            if(_queuedToolsRequests == null)
            {
                _queuedToolsRequests = new Queue<BaseServerRequest>();
            }

            _baseToolUrl = baseUrl;
            _toolGatewayUrl = _baseToolUrl + "/gateway.php";
            _toolServerErrorCallback = serverErrorCallback;
        }
        /// <summary>
        /// Tools requests run without a coroutine. Nothing advances unless UpdateToolsRequests is
        /// polled, typically once per frame.
        /// </summary>
        public static void SendRequestFromTools(BaseServerRequest request, Action<string> completeCallback)
        {
            request.completeCallback = completeCallback;
            _queuedToolsRequests.Enqueue(request);
            TrySendingToolsRequest();
        }
        /// <summary>
        /// Only one tools request is in flight at a time. The rest wait in FIFO order.
        /// </summary>
        private static void TrySendingToolsRequest()
        {
            if(_currentToolsRequest != null)
            {
                return;
            }

            if(_queuedToolsRequests.Count == 0)
            {
                return;
            }

            _currentToolsRequest = _queuedToolsRequests.Dequeue();
            _currentToolsWWW = CreateWWWRequest(_currentToolsRequest, fromTools: true);
        }

        public static void UpdateToolsRequests()
        {
            if(_currentToolsWWW != null && _currentToolsWWW.isDone)
            {
                ProcessRequest(_currentToolsWWW, _currentToolsRequest);
                // Clear the current request before trying the next one, or the guard in
                // TrySendingToolsRequest returns early and the queue stalls.
                _currentToolsRequest = null;
                _currentToolsWWW = null;

                TrySendingToolsRequest();
            }
        }

        /// <summary>
        /// Calculates an estimated server time of the current server Unix Timstamp.
        /// </summary>
        public static int CurrentUnixTime
        {
            get
            {
                // Estimate = last server time + whole real seconds since it arrived. The server
                // said 1000 at realtime 50.0, so at realtime 62.7 this gives 1000 + 12 = 1012.
                // Before any successful response the base is 0, so this is only seconds since
                // startup.
                float secondsDifference = Time.realtimeSinceStartup - _lastTimeSinceLevelLoad;
                return _lastServerTime + (int)secondsDifference;
            }
        }
        /// <summary>
        /// Calculates an estimated, accurate DateTime of server time.
        /// </summary>
        public static DateTime CurrentDateTime
        {
            get
            {
                return CurrentUnixTime.UnixTimeSecondsToDateTime();
            }
        }

        /// <summary>
        /// Checks whether the current server time lies between start and end.
        /// </summary>
        public static bool StartAndEndWithinCurrentTime(DateTime start, DateTime end)
        {
            DateTime now = CurrentDateTime;
            // Both bounds are exclusive. Exactly at start or end counts as outside.
            return start < now && end > now;
        }

        /// <summary>
        /// Converts a DateTime into TimeSpan that represents how many hours/minutes/seconds 
        /// from current time until the end time.
        /// 
        /// UNIX: Seconds
        /// DateTime: Ticks
        /// TimeSpan: Ticks
        /// </summary>
        /// <param name="end">The end time we are comparing against current time.</param>
        /// <returns>The TimeSpan of how much time is left.</returns>
        public static TimeSpan GetTimeSpanLeft(DateTime end)
        {
            // Seconds since TT_StringExtension.EpochTime, with the fraction truncated. Dates more
            // than Int32 seconds from it do not fit.
            int endUnixTime = (int)(end - TT_StringExtension.EpochTime).TotalSeconds;
            return GetTimeSpanUntil(endUnixTime);
        }

        /// <summary>
        /// Converts a DateTime into a UNIX timestamp.
        /// 
        /// UNIX: Seconds
        /// DateTime: Ticks
        /// </summary>
        /// <param name="end">The end time to convert.</param>
        /// <returns>The UNIX timestamp of the end time.</returns>
        public static int GetTimeLeftUnix(DateTime end)
        {
            // Whatever the method name says, this returns the absolute timestamp of end, not a
            // remaining duration.
            int endUnixTime = (int)(end - TT_StringExtension.EpochTime).TotalSeconds;

            return endUnixTime;
        }

        /// <summary>
        /// Converts a UNIX timestamp into TimeSpan that represents how many hours/minutes/seconds 
        /// from current time until the timestamp.
        /// 
        /// Use GetTimeSpanFrom when the UNIX timestamp is in the past compared to CurrentUnixTime.
        /// 
        /// UNIX: Seconds
        /// DateTime: Ticks
        /// TimeSpan: Ticks
        /// </summary>
        /// <param name="unixTimestamp">The UNIX timestamp we are comparing against current time.</param>
        /// <returns>The TimeSpan of how much time is left.</returns>
        public static TimeSpan GetTimeSpanUntil(int unixTimestamp)
        {
            // Negative once the timestamp has passed. Timestamp 1100 with current 1012 gives 88
            // seconds, and with current 1150 it gives -50 seconds.
            return TimeSpan.FromSeconds(unixTimestamp - CurrentUnixTime);
        }

        /// <summary>
        /// Converts a UNIX timestamp into seconds left until current time.
        ///
        /// UNIX: Seconds
        /// </summary>
        /// <param name="unixTimestamp">The UNIX timestamp we are comparing against current time.</param>
        /// <returns>The seconds left until the timestamp is met.</returns>
        public static int GetSecondsUntil(int unixTimestamp)
        {
            // Negative once the timestamp has passed.
            return unixTimestamp - CurrentUnixTime;
        }

        /// <summary>
        /// Converts a UNIX timestamp into TimeSpan that represents how many hours/minutes/seconds 
        /// from current time from the timestamp.
        /// 
        /// UNIX: Seconds
        /// DateTime: Ticks
        /// TimeSpan: Ticks
        /// </summary>
        /// <param name="unixTimestamp">The UNIX timestamp we are comparing against current time.</param>
        /// <returns>The TimeSpan of how much time is left.</returns>
        public static TimeSpan GetTimeSpanFrom(int unixTimestamp)
        {
            // Mirror of GetTimeSpanUntil. Positive for timestamps in the past.
            return TimeSpan.FromSeconds(CurrentUnixTime - unixTimestamp);
        }

        /// <summary>
        /// Has the instance been initialziedyet?
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                // True only after Initialize. InitializeForTools does not count.
                return queuedRequests != null;
            }
        }

        /// <summary>
        /// Each call replaces the request queue, so requests still queued from an earlier call are
        /// dropped. It must run before SendRequest.
        /// </summary>
        public static void Initialize(MonoBehaviour newParent,
                                      Action<SpecialCaseServerResponse> serverErrorCallback,
                                      Action invalidSessionCallback,
                                      Action<string> versionMismatchCallback,
                                      Action highLoadCallback,
                                      Action inMaintenanceModeCallback,
                                      Action<int> setMaintenanceModeTimeCallback,
                                      Action<int> setNewVersionTimeCallback,
                                      Action<int> bannedCallback)
        {
            _versionMismatchCallback = versionMismatchCallback;
            _serverErrorCallback = serverErrorCallback;
            _invalidSessionCallback = invalidSessionCallback;
            _highLoadCallback = highLoadCallback;
            _inMaintenanceModeCallback = inMaintenanceModeCallback;
            _setMaintenanceModeTimeCallback = setMaintenanceModeTimeCallback;
            _setNewVersionTimeCallback = setNewVersionTimeCallback;
            _bannedCallback = bannedCallback;

            // The server URL comes from the CALNEVEL_SERVER_URL environment variable, with a fixed
            // default if that is unset.
            baseUrl = Environment.GetEnvironmentVariable("CALNEVEL_SERVER_URL") ?? "https://game.example";

            // This path version and the version stamped on each request in TrySendingRequest are
            // kept as separate literals, so both must change together.
            versionedUrl = baseUrl + "/v1.5.4";

            gatewayUrl = versionedUrl + "/gateway.php";
            // The version check URL is built from baseUrl, not versionedUrl, so it stays reachable
            // whatever the client's version.
            _versionCheckUrl = baseUrl + "/version2.php";

            queuedRequests = new Queue<BaseServerRequest>();

            if((null == parent) || (parent != newParent))
            {
                parent = newParent;
            }
        }

        public static void SetPlayerIdAndToken(int playerId, string authToken)
        {
            ServerManager.playerId = playerId;
            ServerManager.authToken = authToken;
        }

        /// <summary>
        /// These callbacks overwrite any already set on the request. Passing null for errorCallback
        /// means transport errors are only logged.
        /// </summary>
        public static void SendRequest(BaseServerRequest request, Action<string> completeCallback = null, Action<string> errorCallback = null)
        {
            request.completeCallback = completeCallback;
            request.errorCallback = errorCallback;

            queuedRequests.Enqueue(request);

            TrySendingRequest();
        }

        /// <summary>
        /// Attempts to send a request is there is not currently one being made.
        /// </summary>
        private static void TrySendingRequest()
        {
            // Only one game request is in flight at a time. Later ones wait in FIFO order.
            if(currentRequest != null)
            {
                return;
            }

            if(queuedRequests.Count == 0)
            {
                return;
            }

            currentRequest = queuedRequests.Dequeue();
            // Pre-increment, so ids start at 1 and rise for every request sent in this session.
            currentRequest.requestId = ++currentRequestId;
            currentRequest.version = "1.5.4";

            currentWWW = CreateWWWRequest(currentRequest);

            // If the parent has been destroyed, don't send the request
            if(parent)
            {
                parent.StartCoroutine(WaitForWWW());
            }
        }

        /// <summary>
        /// Waits for the WWW object to return and then processes the request.
        /// </summary>
        private static System.Collections.IEnumerator WaitForWWW()
        {
            // Yielding a WWW resumes the coroutine once the download is done, whether it succeeded
            // or failed.
            yield return currentWWW;

            // The finally block advances the queue even if processing or a callback throws.
            // currentRequest must be null before TrySendingRequest, or it returns early.
            try
            {
                ProcessRequest(currentWWW, currentRequest);
            }
            finally
            {
                currentRequest = null;
                currentWWW = null;

                TrySendingRequest();
            }
        }

        /// <summary>
        /// Converts the server response we're given into the object we expect.
        /// </summary>
        /// <typeparam name="T">The type of response object we will create.</typeparam>
        /// <param name="response">The JSON we got back from the server.</param>
        /// <param name="responseObj">The new object we have created from the response.</param>
        /// <returns><c>true</c>, if response of type was gotten, <c>false</c> otherwise.</returns>
        public static bool GetResponseOfType<T>(string response, out T responseObj) where T : BaseServerResponse, new()
        {
            var success = true;

            responseObj = JsonUtility.FromJson<T>(response);

            if(null == responseObj)
            {
                success = false;

                Debug.LogError("[ServerManager] ==> GetResponseOfType Failed Type:" + typeof(T).Name);
            }

            return success;
        }

        private static WWW CreateWWWRequest(BaseServerRequest request, bool fromTools = false)
        {
            if(fromTools)
            {
                // Tools requests always use the tools gateway, even when they are a
                // VersionCheckRequest.
                request.url = _toolGatewayUrl;
            }
            else if(request is VersionCheckRequest)
            {
                request.url = _versionCheckUrl;
            }
            else
            {
                request.url = gatewayUrl;
            }


            // playerId and authToken are read when the request is sent, not when it is queued. A
            // token refreshed by an earlier response therefore applies to requests already
            // waiting.
            if(request is AuthenticatedServerRequest)
            {
                (request as AuthenticatedServerRequest).playerId = playerId;
                (request as AuthenticatedServerRequest).authToken = authToken;
            }

            string jsonText = JsonUtility.ToJson(request);
            // The body is the request serialised by JsonUtility, so only fields it serialises are
            // sent.
            byte[] postData = Encoding.UTF8.GetBytes(jsonText.ToCharArray());

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            WWW www = new WWW(request.url, postData, headers);

            return www;
        }

        /// <summary>
        /// Checks the response How the server response will fed into the rest of the game for consumption.
        /// 
        /// Errors are handled here as well.
        /// </summary>
        /// <param name="wwwRequest">The WWW object from the request.</param>
        /// <param name="request">The BaseServerRequest object.</param>
        private static void ProcessRequest(WWW wwwRequest, BaseServerRequest request)
        {
            // Marked processed before any outcome, including transport errors.
            request.IsProcessed = true;

            // Only transport errors reach the request's errorCallback. Errors the server reports
            // go to the global handlers below.
            if(!string.IsNullOrEmpty(wwwRequest.error))
            {
                if(request.errorCallback != null)
                {
                    request.errorCallback(wwwRequest.error);
                }
                else
                {
                    Debug.LogError(wwwRequest.error);
                }
            }
            else if(!string.IsNullOrEmpty(wwwRequest.text))
            {
                var jsonWwwText = wwwRequest.text;

                SpecialCaseServerResponse response = JsonUtility.FromJson<SpecialCaseServerResponse>(jsonWwwText);

                // The flags are checked in a fixed priority: maintenance, high load, version
                // mismatch, error, invalid session, banned. Only the first flag set is handled,
                // and completeCallback is then never called.
                if(response.inMaintenance)
                {
                    _inMaintenanceModeCallback.SafeInvoke();
                }
                else if(response.highLoad)
                {
                    _highLoadCallback.SafeInvoke();
                }
                else if(response.versionMismatch)
                {
                    _versionMismatchCallback.SafeInvoke(response.currentServerVersion);
                }
                else if(response.error)
                {
                    _serverErrorCallback.SafeInvoke(response);
                    // Server errors go to both the game and the tools error handlers.
                    _toolServerErrorCallback.SafeInvoke(response);
                }
                else if(response.invalidSession)
                {
                    _invalidSessionCallback.SafeInvoke();
                }
                else if(response.banned)
                {
                    _bannedCallback.SafeInvoke(response.bannedPlayerId);
                }
                else
                {
                    BaseServerResponse baseServerResponse =
                        JsonUtility.FromJson<BaseServerResponse>(jsonWwwText);

                    //  Update serverTime estimate
                    _lastServerTime = baseServerResponse.serverTime;
                    // The time anchor only moves on responses without a special-case flag.
                    _lastTimeSinceLevelLoad = Time.realtimeSinceStartup;

                    // -1 means nothing is scheduled.
                    if(baseServerResponse.maintenanceStartUnixTime != -1)
                    {
                        _setMaintenanceModeTimeCallback.SafeInvoke(baseServerResponse.maintenanceStartUnixTime);
                    }
                    if(baseServerResponse.newVersionStartUnixTime != -1)
                    {
                        _setNewVersionTimeCallback.SafeInvoke(baseServerResponse.newVersionStartUnixTime);
                    }



                    // The token is kept unless the server sends a non-empty replacement.
                    if(!baseServerResponse.newAuthToken.IsNullOrEmpty())
                    {
                        authToken = baseServerResponse.newAuthToken;
                    }

                    //  Only catch the notInGuild if it was from a GuildService call
                    if(!request.function.IsNullOrEmpty() && request.function.IndexOf("GuildService") != -1)
                    {
                        //  Test if we are not in guild
                        NotInGuildResponse baseGuildServerResponse = JsonUtility.FromJson<NotInGuildResponse>(jsonWwwText);

                        // A GuildService response with notInGuild is handled globally, and the
                        // caller's completeCallback is skipped.
                        if(baseGuildServerResponse.notInGuild)
                        {
                            //  Handle globally
                            PlayerManager.HandleNotInGuild();

                            return;
                        }
                    }

                    // The callback receives the raw JSON. Callers parse it with GetResponseOfType.
                    if(request.completeCallback != null)
                    {
                        request.completeCallback(jsonWwwText);
                    }
                }
            }
        }

        public static string GetTimeLeftString(int finalEndUnixTime)
        {
            return GetTimeSpanUntil(finalEndUnixTime).ToHMSTimeLeftString();
        }
    }
}
