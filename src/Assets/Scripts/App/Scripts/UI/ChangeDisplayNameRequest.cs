using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeDisplayNameRequest : AuthenticatedServerRequest
	{
		public string name;
	}
}
