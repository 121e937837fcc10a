using System;
using UnityEngine;

namespace CALNEVEL
{
	// a ring of GenEffects thrown out from a point (Game.CreateGenEffectCirclePoof)
	[Serializable]
	public class GenEffectPoofArgs
	{
		public GenEffectType type;
		public int countMin;
		public int countMax;
		public Vector2 offset;
		public float minRadius;
		public float maxRadius;
		public float speed;
		public float decelMin;
		public float decelMax;
	}
}
