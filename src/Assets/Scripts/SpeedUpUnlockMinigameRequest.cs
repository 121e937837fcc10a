using System;

namespace CALNEVEL
{
	[Serializable]
	public class SpeedUpUnlockMinigameRequest : AuthenticatedServerRequest
	{
	}
}
