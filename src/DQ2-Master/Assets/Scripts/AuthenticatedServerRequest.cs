using System;

namespace CALNEVEL
{
	[Serializable]
	public class AuthenticatedServerRequest : BaseServerRequest
	{
		public int playerId;
		public string authToken;
	}
}
