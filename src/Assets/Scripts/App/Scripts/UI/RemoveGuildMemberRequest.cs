using System;

namespace CALNEVEL
{
	[Serializable]
	public class RemoveGuildMemberRequest : AuthenticatedServerRequest
	{
		public int guildId;
		public int memberId;
	}
}
