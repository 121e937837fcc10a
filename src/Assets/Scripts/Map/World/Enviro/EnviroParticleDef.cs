using System;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	// a leaf, flake or mote that drifts across the map with the wind of its AtmosphereLayerDef
	[Serializable]
	public class EnviroParticleDef
	{
		public TinyAnimationClip clip;
		public float lifeTimeMin = 1f;
		public float lifeTimeMax = 2f;
		public Vector2 velocity;
		public float fadeOutTime;
	}
}
