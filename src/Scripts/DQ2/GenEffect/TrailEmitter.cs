using UnityEngine;

namespace CALNEVEL
{
	// emits the GenEffects of a ParticleTrail around its transform while enabled
	public class TrailEmitter : MonoBehaviour
	{
		public ParticleTrail trailData;

		Transform _particleParent;
		bool _emitting;
		float _curEmitDelayTime;
		float _curEmitTime;
		float _curEmitLength;

		public void Init(ParticleTrail trailData, Transform particleParent = null)
		{
			this.trailData = trailData;
			_particleParent = particleParent;
			EmitEnabled(trailData.useTrail, true);
		}

		public void EmitEnabled(bool enabled, bool resetTimers = false)
		{
			_emitting = enabled;
			if (resetTimers)
			{
				_curEmitDelayTime = trailData.emitDelay;
				_curEmitTime = 0f;
				_curEmitLength = 0f;
			}
		}

		// emits now if emitting, or anyway when forced
		public void Dispense(bool forceEmit = false)
		{
			if (_emitting || forceEmit)
			{
				Emit();
			}
		}

		public void Tick(float dt)
		{
			if (!_emitting)
			{
				return;
			}

			if (_curEmitDelayTime > 0f)
			{
				_curEmitDelayTime -= dt;
				return;
			}

			_curEmitLength += dt;
			if (trailData.emitLength > 0f && _curEmitLength > trailData.emitLength)
			{
				_emitting = false;
				return;
			}

			_curEmitTime -= dt;
			if (_curEmitTime <= 0f)
			{
				Emit();
				_curEmitTime = trailData.emitRate;
			}
		}

		void Emit()
		{
			if (trailData.particleTypes.Count == 0)
			{
				return;
			}

			int count = Mathf.Max(1, trailData.emitCount);
			for (int i = 0; i < count; i++)
			{
				Vector2 origin = (Vector2)transform.position + trailData.emitPosition;
				Vector2 spread = new Vector2(UnityEngine.Random.Range(-trailData.emitWidth, trailData.emitWidth), UnityEngine.Random.Range(-trailData.emitHeight, trailData.emitHeight));
				GenEffectType type = trailData.particleTypes[UnityEngine.Random.Range(0, trailData.particleTypes.Count)];
				GenEffect particle = Game.CreateGenEffect(origin + spread, type, trailData.useParticleVariant ? trailData.particlePalletVariation : -1);
				if (particle != null && _particleParent != null)
				{
					particle.transform.SetParent(_particleParent, true);
				}
			}
		}
	}
}
