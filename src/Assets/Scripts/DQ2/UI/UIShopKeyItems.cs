/*
 * Serializable purchase payloads for a shop key item; the reply carries success, the granted key
 * item instance and the new gold and gem balances.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CALNEVEL
{
	[Serializable]
	public class PurchaseIAPKeyItemRequest : AuthenticatedServerRequest
	{
		public IAPShopKeyItemType iapType;
		public int iapId;
		public SalesDef salesDef;
	}
	
	[Serializable]
	public class PurchaseIAPKeyItemResponse : BaseServerResponse
	{
		public bool success;
		public KeyItemInst newKeyItemInst;
		public long newGoldBalance;
		public long newGemBalance;
	}
}
