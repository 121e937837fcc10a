using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveGearResponse : BaseServerResponse
	{
		public bool success;
		public GearInstance gearInst;
	}
}
