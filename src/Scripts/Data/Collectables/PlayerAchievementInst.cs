using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class PlayerAchievementInst
	{
	}
}
