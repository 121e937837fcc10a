using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildInviteData
	{
		public string guildName;
		public string memberOriginName;
		public GuildRank memberRank;
	}
}
