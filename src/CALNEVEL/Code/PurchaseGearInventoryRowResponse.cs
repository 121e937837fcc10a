using System;

namespace CALNEVEL
{
	[Serializable]
	public class PurchaseGearInventoryRowResponse : BaseServerResponse
	{
		public bool success;
		public long gold;
		public long gems;
		public int gearInventoryRows;
	}
}
