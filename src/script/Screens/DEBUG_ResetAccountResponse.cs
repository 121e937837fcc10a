using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_ResetAccountResponse : BaseServerResponse
	{
		public bool success;
	}
}
