using System;

namespace CALNEVEL
{
	[Serializable]
	public class EquipToolModRequest : AuthenticatedServerRequest
	{
		public int toolDefId;
		public int toolModDefId;
	}
}
