using System;

namespace CALNEVEL
{
	[Serializable]
	public class SwitchKeyItemStatusResponse : BaseServerResponse
	{
		public bool success;
		public int keyItemId;
		public int newStatus;
	}
}
