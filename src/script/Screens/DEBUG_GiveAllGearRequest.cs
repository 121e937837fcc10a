using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveAllGearRequest : AuthenticatedServerRequest
	{
	}
}
