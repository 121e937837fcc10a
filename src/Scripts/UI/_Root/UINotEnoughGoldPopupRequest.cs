using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	public class UINotEnoughGoldPopupRequest : UIRequest
	{
		public string fromUi;
		public long goldAmount;
		public Action retryPurchaseCallback;
		public Action notEnoughGemsCallback;
		public List<ItemIdCountPair> items;
	}
}
