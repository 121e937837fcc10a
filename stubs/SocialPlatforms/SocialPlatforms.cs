// Stand-in for Unity's social API (UnityEngine.SocialPlatforms): the local user never signs in, so reports and
// loads answer failure and no achievement is known.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		string userName { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// A user who is not signed in: no id, no name, and every sign-in attempt answers false.
	public class SignedOutUser : ILocalUser
	{
		public string id
		{
			get { return string.Empty; }
		}

		public string userName
		{
			get { return string.Empty; }
		}

		public bool authenticated
		{
			get { return false; }
		}

		public void Authenticate(Action<bool> callback)
		{
			callback(false);
		}
	}

	// The platform in force until another is activated, answering as for a user who is not signed in.
	public class Local : ISocialPlatform
	{
		private readonly ILocalUser _localUser = new SignedOutUser();

		public ILocalUser localUser
		{
			get { return _localUser; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback(_localUser.authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(_localUser.authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(new IAchievement[0]);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[Social] achievements UI needs a signed-in user");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("[Social] leaderboard UI needs a signed-in user");
		}
	}
}
