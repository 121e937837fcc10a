using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeMemberRankResponse : BaseServerResponse
	{
		public bool success;
		public ChangeMemberRankRequestData[] changedMembers;
		public bool wasWarned;
	}
}
