using System;

namespace CALNEVEL
{
	[Serializable]
	public class VersionCheckRequest : BaseServerRequest
	{
	}
}
