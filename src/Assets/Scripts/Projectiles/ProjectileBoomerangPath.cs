using System;
using UnityEngine;

namespace CALNEVEL
{
	// A boomerang flies out baseDistance along a curve bent by controlPointOffset, then comes back; it slows to
	// apexSpeedMod at the far end and can hit baseHitCount times each way.
	[Serializable]
	public class ProjectileBoomerangPath
	{
		public float baseDistance = 5f;
		public Vector2 controlPointOffset;
		public float apexSpeedMod = 0.5f;
		public int baseHitCount = 1;
	}
}
