using System;

namespace CALNEVEL
{
	// sells a gear of the player's inventory (or of the loot waiting to be claimed) for gold
	[Serializable]
	public class SellGearRequest : AuthenticatedServerRequest
	{
		public long gearId;
		public GearInventoryType inventoryType;
	}
}
