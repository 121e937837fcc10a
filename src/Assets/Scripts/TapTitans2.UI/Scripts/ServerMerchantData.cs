using System;

namespace CALNEVEL
{
	[Serializable]
	public class ServerMerchantData
	{
		public int merchantId;
		public long merchantGold;
		public int secondsUntilExpiry;
		public ItemInst[] itemInstances;
		public GearInstance[] gearInstances;
		public KeyItemInst[] keyItemInstances;
		public GearInstance playerGear;
		public ItemInst playerItem;
		public KeyItemInst playerKeyItem;
		public long newGoldBalance;
		public long newGemBalance;
	}
}
