// Stand-in for Google Play Games (GooglePlayGames): the player never signs in, so the saved-game calls answer
// AuthenticationError.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		private static PlayGamesPlatform _instance;

		private readonly PlayGamesClientConfiguration _configuration;

		private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			_configuration = configuration;
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
				{
					InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
				}
				return _instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			_instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ISavedGameClient SavedGame
		{
			get
			{
				if (!_configuration.enableSavedGames)
				{
					throw new InvalidOperationException("Saved games were not enabled in the PlayGamesClientConfiguration");
				}
				return new SignedOutSavedGameClient();
			}
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Debug.Log("[PlayGames] leaderboard " + leaderboardId + " needs a signed-in user");
		}

		public void SignOut()
		{
			Debug.Log("[PlayGames] sign out: no user is signed in");
		}

		private class SignedOutSavedGameClient : ISavedGameClient
		{
			public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
			}

			public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
			{
				completedCallback(SavedGameRequestStatus.AuthenticationError, null);
			}

			public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
			}
		}
	}
}
