using System;

namespace CALNEVEL
{
	[Serializable]
	public class SaveClaimedLootResponse : BaseServerResponse
	{
		public bool success;
		public GearInstance[] newGear;
		public ChestInst[] newChests;
	}
}
