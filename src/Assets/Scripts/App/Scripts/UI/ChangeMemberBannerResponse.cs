using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeMemberBannerResponse : BaseServerResponse
	{
		public bool success;
		public int bannerId;
	}
}
