using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_DeleteAccountResponse : BaseServerResponse
	{
		public bool success;
		public bool deleteOldData;
	}
}
