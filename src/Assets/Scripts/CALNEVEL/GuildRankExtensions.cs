namespace CALNEVEL
{
	public static class GuildRankExtensions
	{
		public static string Localized(this GuildRank rank)
		{
			return LocalizationManager.GetText("ui_guild_rank_" + ((int)rank).ToString());
		}

		public static string GetRankIcon(this GuildRank rank)
		{
			return "icon_guild_rank_" + rank.ToString().ToLower();
		}
	}
}
