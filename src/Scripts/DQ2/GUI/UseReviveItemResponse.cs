using System;

namespace CALNEVEL
{
	[Serializable]
	public class UseReviveItemResponse : BaseServerResponse
	{
		public bool success;
	}
}
