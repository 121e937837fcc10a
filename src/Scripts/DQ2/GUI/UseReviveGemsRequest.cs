using System;

namespace CALNEVEL
{
	[Serializable]
	public class UseReviveGemsRequest : AuthenticatedServerRequest
	{
		public int gemCost;
	}
}
