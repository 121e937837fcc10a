using System;

namespace CALNEVEL
{
	[Serializable]
	public class UseReviveGemsResponse : BaseServerResponse
	{
		public bool success;
		public long newGemBalance;
	}
}
