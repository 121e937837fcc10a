using System;

namespace CALNEVEL
{
	[Serializable]
	public class UseReviveItemRequest : AuthenticatedServerRequest
	{
	}
}
