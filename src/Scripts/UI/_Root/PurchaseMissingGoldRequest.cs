using System;

namespace CALNEVEL
{
	// The gold (and materials) a purchase lacks, bought with gems from PopupNotEnoughGold.
	[Serializable]
	public class PurchaseMissingGoldRequest : AuthenticatedServerRequest
	{
		public long goldAmount;
		public ItemIdCountPair[] items;
		public string fromUi;
	}
}
