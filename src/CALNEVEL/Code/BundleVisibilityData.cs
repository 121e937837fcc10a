using System;

namespace CALNEVEL
{
	[Serializable]
	public class BundleVisibilityData
	{
		public int bundleId;
		public int numPurchased;
		public int visibileUntilUnixTime;
	}
}
