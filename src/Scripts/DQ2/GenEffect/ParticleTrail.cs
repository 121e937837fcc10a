using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// GenEffects emitted behind a moving thing
	[Serializable]
	public class ParticleTrail
	{
		public bool useTrail;
		public List<GenEffectType> particleTypes = new List<GenEffectType>();
		public bool useParticleVariant;
		public int particlePalletVariation;
		public bool useSpriteTransform;
		public Vector2 emitPosition;
		public float emitWidth;
		public float emitHeight;
		public float emitRate = 0.1f;
		public float emitDelay;
		[Tooltip("How long a TrailEmitter keeps emitting once enabled; 0 is for as long as it is enabled")]
		public float emitLength;
		[Tooltip("Particles per emission (at least one)")]
		public int emitCount = 1;
	}
}
