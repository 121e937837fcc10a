using System;

namespace CALNEVEL
{
	[Serializable]
	public class CreateEmberprintRequest : AuthenticatedServerRequest
	{
		public int startingNodeId;
		public int loopCount;
		public bool watchedAd;
		public int areaId;
		public int[] loopingBonusIds;
	}
}
