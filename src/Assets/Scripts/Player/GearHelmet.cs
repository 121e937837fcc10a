using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class GearHelmet : Gear
	{
	}
}
