using System;
using System.Collections.Generic;
using PRIDALIN;

namespace CALNEVEL
{
	// The minecart: its speed, how much obstacles slow it, where the player stands in it, its collider, and its
	// background and foreground clips, one pair per MinecartAnimType in order.
	[Serializable]
	public class MinecartDef
	{
		public float acceleration = 0.01f;
		public float maxSpeed = 5f;
		public float smlObstacleSlowReduction = 0.1f;
		public float medObstacleSlowReduction = 0.25f;
		public float lrgObstacleSlowReduction = 0.5f;
		public Vec2 playerPos = new Vec2();
		public Vec2 boxColliderPos = new Vec2();
		public Vec2 boxColliderSize = new Vec2();
		public List<FgBgClips> animClips = new List<FgBgClips>();

		public void GetKeysAndClips(out string[] keys, out List<FgBgClips> clips)
		{
			keys = new string[animClips.Count];
			for (int i = 0; i < keys.Length; i++)
			{
				keys[i] = ((MinecartAnimType)i).ToString();
			}
			clips = animClips;
		}
	}
}
