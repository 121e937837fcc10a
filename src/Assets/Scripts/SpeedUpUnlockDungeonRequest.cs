using System;

namespace CALNEVEL
{
	[Serializable]
	public class SpeedUpUnlockDungeonRequest : AuthenticatedServerRequest
	{
	}
}
