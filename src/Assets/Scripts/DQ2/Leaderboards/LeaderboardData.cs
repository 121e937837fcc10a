/*
 * Serializable request and response shapes for fetching one leaderboard, plus the entries the
 * response carries; each entry turns its integer score into display text according to the
 * leaderboard type it is shown under.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class GetLeaderboardRequest : AuthenticatedServerRequest
	{
		public LeaderboardType type;
		public int defId;
		public LeaderboardTimeframe timeframe;
	}

	[Serializable]
	public class GetLeaderboardResponse : BaseServerResponse
	{
		public bool success;
		public LeaderboardData leaderboardData;
	}

	[Serializable]
	public class LeaderboardData
	{
		public LeaderboardType type;
		public int defId;
		public LeaderboardTimeframe timeframe;
		public int lastUpdateTimeUnix;
		public int maxEntries;
		public LeaderboardEntryData[] entries;
	}

	[Serializable]
	public class LeaderboardEntryData
	{
		public int playerId;
		public int score;
		public int rank;
		public int prevRank;
		public PlayerDisplayData displayData;
		public int defId;

		public string GetScoreString(LeaderboardType type)
		{
			switch (type)
			{
				case LeaderboardType.Exp:
				case LeaderboardType.Fishing:
				case LeaderboardType.Distance:
					return score.ToCommaString();
				case LeaderboardType.Dungeon:
					// Dungeon scores are read as a duration in milliseconds, so a score of 90000
					// becomes a TimeSpan of 1 minute 30 seconds before it is formatted.
					var t = TimeSpan.FromMilliseconds(score);
					return t.ToHMSTimeLeftString();
					
				default:
					return score.ToString();
			}
		}
	}
}
