using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_LinkAccountResponse : BaseServerResponse
	{
		public bool success;
	}
}
