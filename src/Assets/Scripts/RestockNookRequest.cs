using System;

namespace CALNEVEL
{
	// Refill the nook with fish, paid for with gems or by watching an ad.
	[Serializable]
	public class RestockNookRequest : FishyRequest
	{
		public bool forGems;
	}
}
