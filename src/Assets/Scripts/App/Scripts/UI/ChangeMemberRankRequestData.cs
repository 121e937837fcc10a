using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeMemberRankRequestData
	{
		public int memberId;
		public int newMemberRank;
	}
}
