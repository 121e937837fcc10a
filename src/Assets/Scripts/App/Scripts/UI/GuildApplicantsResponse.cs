using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildApplicantsResponse : BaseServerResponse
	{
		public bool success;
		public GuildMemberData[] applicants;
		public GuildMemberData[] members;
	}
}
