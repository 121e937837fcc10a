using System;

namespace CALNEVEL
{
	[Serializable]
	public class SwitchCharacterClassRequest : AuthenticatedServerRequest
	{
		public int classDefId;
	}
}
