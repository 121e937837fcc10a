using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_BasicResponse : BaseServerResponse
	{
		public bool success;
	}
}
