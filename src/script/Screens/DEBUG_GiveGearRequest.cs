using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveGearRequest : AuthenticatedServerRequest
	{
		public int gearDefId;
		public int rarity;
		public int level;
	}
}
