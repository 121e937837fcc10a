using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class SpeedUpUnlockMinigameResponse : BaseServerResponse
	{
	}
}
