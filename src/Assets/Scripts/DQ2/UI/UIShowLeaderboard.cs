/*
 * Request naming the leaderboard to show by its type, def id and timeframe.
 */
namespace CALNEVEL
{
	public class UIShowLeaderboardRequest : UIRequest
	{
		public LeaderboardType leaderboardType;
		public int defId;
		public LeaderboardTimeframe timeframe;
	}
}
