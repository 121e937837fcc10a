using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// What happened at a fishing nook since the last update: the fish caught and the ones that got away, the lures
	// whose counts changed, the rod's durability worn down by casting and when it last mended by itself.
	[Serializable]
	public class FishyRequest : AuthenticatedServerRequest
	{
		public static bool inRequest;

		public int nookId;
		public FishInstance[] caughtFish;
		public FishInstance[] fledFish;
		public LureInstance[] lures;
		public int lastRodRepairTickUnixTimestamp;
		public float rodDurability;

		public void SetFishyRequestData(int nookId, List<FishInstance> caught, List<FishInstance> fled, List<LureInstance> changedLures, int lastRodRepairTick)
		{
			this.nookId = nookId;
			caughtFish = caught.ToArray();
			fledFish = fled.ToArray();
			lures = changedLures.ToArray();
			lastRodRepairTickUnixTimestamp = lastRodRepairTick;
			rodDurability = FishingManager.anglerData.rodDurability;
		}
	}
}
