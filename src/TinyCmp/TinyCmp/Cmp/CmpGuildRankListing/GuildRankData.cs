using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildRankData
	{
		public int guildIconId;
		public string guildName;
		public int rank;
		public int previousRank;
		public int trophies;
	}
}
