using System;

namespace CALNEVEL
{
	// The player arrived at a fishing nook: the server answers with the fish living there.
	[Serializable]
	public class VisitNookRequest : AuthenticatedServerRequest
	{
		public int nookId;
	}
}
