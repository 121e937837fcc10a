using System;

namespace CALNEVEL
{
	[Serializable]
	public class PayToStartRushRequest : AuthenticatedServerRequest
	{
		public int rushId;
		public int gemCost;
	}
}
