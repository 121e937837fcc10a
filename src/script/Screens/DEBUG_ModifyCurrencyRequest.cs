using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_ModifyCurrencyRequest : AuthenticatedServerRequest
	{
		public int goldToAdd;
		public bool zeroGold;
		public int gemsToAdd;
		public bool zeroGems;
	}
}
