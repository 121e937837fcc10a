using System;

namespace CALNEVEL
{
	[Serializable]
	public class VersionCheckResponse : BaseServerResponse
	{
		public bool success;
	}
}
