using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeMemberRankRequest : AuthenticatedServerRequest
	{
		public int guildId;
		public ChangeMemberRankRequestData[] changedMembers;
		public bool wasWarned;
	}
}
