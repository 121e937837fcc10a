using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildApplicantData
	{
		public int guildId;
		public int playerId;

		public bool IsValid()
		{
			return guildId > 0 && playerId > 0;
		}
	}
}
