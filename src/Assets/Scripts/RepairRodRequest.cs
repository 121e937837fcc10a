using System;

namespace CALNEVEL
{
	// Mend the rod now, paid for with gems or by watching an ad.
	[Serializable]
	public class RepairRodRequest : FishyRequest
	{
		public bool forGems;
	}
}
