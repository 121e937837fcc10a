using System;

namespace CALNEVEL
{
	[Serializable]
	public class RepairRodResponse : FishyResponse
	{
		public bool forGems;
		public int newGemBalance;
	}
}
