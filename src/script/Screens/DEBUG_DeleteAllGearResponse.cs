using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_DeleteAllGearResponse : BaseServerResponse
	{
		public bool success;
	}
}
