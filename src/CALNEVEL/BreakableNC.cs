using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A breakable on a map node; breaking it can count toward a session secret and retire other components.
	[Serializable]
	public class BreakableNC : NodeComponent
	{
		public BreakableType breakableType;
		public SecretBreakableType secretType;
		public List<int> onBreakCmpsToDisable = new List<int>();

		[NonSerialized]
		public bool broken;

		public override void Reset()
		{
			base.Reset();
			broken = false;
		}

		public override GameObject Spawn()
		{
			return Game.CreateBreakable(GetWorldPosFromSection(), this).gameObject;
		}
	}
}
