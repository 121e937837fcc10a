using System;
using UnityEngine;

namespace CALNEVEL
{
	// A pickup on a map node (coins, xp bags, a minigame's emeralds and hearts), picked up as the player runs over it.
	[Serializable]
	public class PickupNC : NodeComponent
	{
		public PickupType pickupType;

		public override GameObject Spawn()
		{
			return Game.CreatePickup(GetWorldPosFromSection(), pickupType, AreaId).gameObject;
		}
	}
}
