using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveAllGearResponse : BaseServerResponse
	{
		public bool success;
	}
}
