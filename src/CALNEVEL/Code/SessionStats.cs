using System;

namespace CALNEVEL
{
	[Serializable]
	public class SessionStats
	{
		public int areaId = -1;
		public int nodeId = -1;

		public int monstersSpawned;
		public int monstersKilled;
		public int gearFound;

		public int item1UseCount;
		public int item2UseCount;
		public int item3UseCount;
		public int item4UseCount;
		public int ability1UseCount;
		public int ability2UseCount;
		public int ability3UseCount;
		public int ability4UseCount;
		public int toolUseCount;
		public int superUseCount;

		public int revivePaidCount;
		public int reviveAdsWatched;
		public int emberPrintAdsWatched;
	}
}
