using System;

namespace CALNEVEL
{
	[Serializable]
	public class PurchaseGearInventoryRowRequest : AuthenticatedServerRequest
	{
		public int rowIndex;
	}
}
