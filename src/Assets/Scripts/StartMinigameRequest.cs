using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class StartMinigameRequest : AuthenticatedServerRequest
	{
	}
}
