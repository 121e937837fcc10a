using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildMemberData
	{
		public int playerId;
		public GuildRank rank;
		public PlayerDisplayData displayData;
		public int membershipLengthInSeconds;
		public int trophies;
		public long goldContributed;
		public int raidsStarted;
		public int powerupsBought;
		public int bannerId;

		public string bannerSpriteName
		{
			get { return "guild_banner_" + bannerId; }
		}
	}
}
