/*
 * Wraps Google Play Games saved games. Initialize enables saved games and activates the platform.
 * SaveToCloud and LoadFromCloud act only for an authenticated local user: they record the pending
 * operation in State and open the named snapshot from the network, resolving conflicts by longest
 * playtime. The open callback dispatches on State, either committing the staged bytes and play
 * time or reading the binary data. Results reach callers only through the three public static
 * delegates. State, newSaveData and totalPlayTime are shared statics, so a second call made before
 * the first open completes changes what the first callback does.
 */
using System;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace CALNEVEL
{
    public static class TinyGPS
    {
        /// <summary>
        /// Defaults are empty lambdas, so invoking them does nothing until a listener is assigned;
        /// the null checks below still cover callers that set them to null.
        /// </summary>
        public static Action<byte[]> OnLoadDataSuccess = a => { };
        public static Action<SavedGameRequestStatus> OnLoadDataFail = a => { };
        public static Action OnSaveFileOpenFail = () => { };

        enum SaveLoadState
        {
            Saving,
            Loading,
        }

        /// <summary>
        /// Set just before OpenSavedGame and read in OnSavedGameOpened, where it decides whether
        /// the opened snapshot is written or read.
        /// </summary>
        static SaveLoadState State;

        static byte[] newSaveData;
        static TimeSpan totalPlayTime;

        /// <summary>
        /// Null when the active social platform is not Play Games, for example before Initialize;
        /// OpenSavedGame's try block then catches the resulting exception.
        /// </summary>
        static PlayGamesPlatform GooglePlatform { get { return Social.Active as PlayGamesPlatform; } }

        static bool IsAuthenticated() { return Social.localUser != null && Social.localUser.authenticated; }

        public static void Initialize()
        {
            // Enable S+S
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

            // Must run before any save or load, because Activate makes Play Games the
            // Social.Active platform that GooglePlatform casts.
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// Saves game progress to the cloud.
        /// </summary>
        /// <param name="newData">New data.</param>
        public static void SaveToCloud(string filename, byte[] newData, TimeSpan totalPlayTime)
        {
            if(IsAuthenticated())
            {
                // Staged in statics because the commit happens later in OnSavedGameOpened, not in
                // this call.
                newSaveData = newData;
                TinyGPS.totalPlayTime = totalPlayTime;

                Debug.Log("[GOOGLE] Saving to cloud");
                State = SaveLoadState.Saving;
                OpenSavedGame(filename);
            }
            else
            {
                Debug.Log("[GOOGLE] Can't save to cloud. Player is not authenticated.");
            }
        }

        /// <summary>
        /// Loads game progress from the cloud.
        /// </summary>
        /// <param name="FileName">File name.</param>
        public static void LoadFromCloud(string FileName)
        {
            if(IsAuthenticated())
            {
                Debug.Log("[GOOGLE] Loading from cloud");
                State = SaveLoadState.Loading;
                OpenSavedGame(FileName);
            }
            else
            {
                Debug.Log("[GOOGLE] Can't load from cloud. Player is not authenticated.");
            }
        }

        /// <summary>
        /// Opens the saved game.
        /// </summary>
        /// <param name="filename">Filename.</param>
        private static void OpenSavedGame(string filename)
        {
            // Open the file to get the cloud save

            try
            {
                ISavedGameClient savedGameClient = GooglePlatform.SavedGame;
                // ReadNetworkOnly skips any cached copy, and UseLongestPlaytime resolves
                // conflicting snapshots to the one with more recorded play time, which the save
                // path sets.
                savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadNetworkOnly,
                    ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
            }
            catch(System.Exception ex)
            {
                // Exceptions thrown while starting the open, such as a null platform, are reported
                // through the same delegate as an unsuccessful open status.
                if(OnSaveFileOpenFail != null) { OnSaveFileOpenFail(); }
                Debug.LogError("[GOOGLE] Error opening file: '" + filename
                    + "'. Message: " + ex.Message
                    + ". Callstack: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Called on the opening of a saved game.
        /// </summary>
        /// <param name="Status">Status.</param>
        /// <param name="GameMetadata">Game metadata.</param>
        private static void OnSavedGameOpened(SavedGameRequestStatus Status, ISavedGameMetadata GameMetadata)
        {
            if(Status == SavedGameRequestStatus.Success)
            {
                switch(State)
                {
                    case SaveLoadState.Saving:
                        // A save with null data opens the snapshot but commits nothing and raises
                        // no callback.
                        if(newSaveData != null)
                        {
                            Debug.Log("[GOOGLE] Saving to " + GameMetadata);

                            SavedGameMetadataUpdate.Builder builder  =
                            new SavedGameMetadataUpdate.Builder()
                                .WithUpdatedPlayedTime(totalPlayTime)
                                .WithUpdatedDescription("Saved Game at " + DateTime.Now);

                            SavedGameMetadataUpdate updatedMetadata = builder.Build();
                            GooglePlatform.SavedGame.CommitUpdate(GameMetadata, updatedMetadata, newSaveData,
                                OnSavedGameWritten);
                        }
                        break;
                    case SaveLoadState.Loading:
                        Debug.Log("[GOOGLE] Reading binary data from save file...");
                        // Loading needs no staged data; the bytes arrive in OnSavedGameLoaded.
                        GooglePlatform.SavedGame.ReadBinaryData(GameMetadata, OnSavedGameLoaded);
                        break;
                }
            }
            else
            {
                Debug.LogError("[GOOGLE] Error opening game file. Status: " + Status);
                if(OnSaveFileOpenFail != null) { OnSaveFileOpenFail(); }
            }
        }

        /// <summary>
        /// Called when the saved game has been written.
        /// </summary>
        /// <param name="Status">Status.</param>
        /// <param name="Game">Game metadata.</param>
        private static void OnSavedGameWritten (SavedGameRequestStatus Status, ISavedGameMetadata Game)
        {
            if(Status == SavedGameRequestStatus.Success)
            {
                Debug.Log("[GOOGLE] Success writing save file");
            }
            else
            {
                // Write failures are only logged; no public delegate reports them.
                Debug.Log("[GOOGLE] Failed writing save file");
            }
        }

        /// <summary>
        /// Called when the saved data has been read; passes it on to the listeners.
        /// </summary>
        /// <param name="Status">Status.</param>
        /// <param name="DataBytes">Data bytes.</param>
        private static void OnSavedGameLoaded (SavedGameRequestStatus Status, byte[] DataBytes)
        {
            if(Status == SavedGameRequestStatus.Success)
            {
                Debug.Log("[GOOGLE] Success loading game from cloud");
                if(OnLoadDataSuccess != null) { OnLoadDataSuccess(DataBytes); }
            }
            else
            {
                string errorMessage = "[GOOGLE] Error reading game. Status: " + Status;
                Debug.LogError(errorMessage);
                // Listeners receive the raw status of the failed read.
                if(OnLoadDataFail != null) { OnLoadDataFail(Status); }
            }
        }
    }
}
