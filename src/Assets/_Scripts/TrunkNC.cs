using System;
using UnityEngine;

namespace CALNEVEL
{
	// A trunk on an outpost node that takes in the loot found on the way.
	[Serializable]
	public class TrunkNC : NodeComponent
	{
		public TrunkType trunkType;

		public override GameObject Spawn()
		{
			return Game.CreateTrunk(GetWorldPosFromSection(), this).gameObject;
		}
	}
}
