using System;

namespace CALNEVEL
{
	// "GuildService.GetApplicants" lists who applied to the guild; "GuildService.RespondToApplicant" lets one in or not.
	[Serializable]
	public class GuildApplicantsRequest : AuthenticatedServerRequest
	{
		public int guildId;
		public int applicantId;
		public bool accept;
	}
}
