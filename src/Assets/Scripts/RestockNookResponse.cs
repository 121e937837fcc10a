using System;

namespace CALNEVEL
{
	[Serializable]
	public class RestockNookResponse : FishyResponse
	{
		public bool forGems;
		public int gemBalance;
		public FishNookInstance nookInstance;
	}
}
