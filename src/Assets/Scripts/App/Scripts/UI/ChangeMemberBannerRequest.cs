using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeMemberBannerRequest : AuthenticatedServerRequest
	{
		public int guildId;
		public int bannerId;
	}
}
