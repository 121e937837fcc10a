using System;

namespace CALNEVEL
{
	[Serializable]
	public class RemoveGuildMemberResponse : BaseServerResponse
	{
		public bool success;
		public int memberId;
	}
}
