using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Gives off a nook's ambience effect at random spots of the water, at random intervals; the effects drift with the
	// water's current while they last.
	public class FishAmbienceEffectInst
	{
		public FishAmbienceDef def;
		public Vector2 current;

		float _timer;
		List<GenEffect> _effects = new List<GenEffect>();

		public FishAmbienceEffectInst(FishAmbienceDef def, Vector2 current)
		{
			this.def = def;
			this.current = current;
			_timer = Random.Range(def.minInterval, def.maxInterval);
		}

		public void Tick(float dt)
		{
			_timer -= dt;
			if (_timer <= 0f)
			{
				_timer = Random.Range(def.minInterval, def.maxInterval);
				Bounds area = FishingManager.effectBounds;
				Vector3 pos = new Vector3(Random.Range(area.min.x, area.max.x), Random.Range(area.min.y, area.max.y));
				_effects.Add(Game.CreateGenEffect(pos, def.effectType));
			}

			Vector3 drift = (Vector3)(current * Game.def.fishingBehavior.waveCurrentMultiplier * dt);
			for (int i = _effects.Count - 1; i >= 0; i--)
			{
				GenEffect effect = _effects[i];
				if (effect == null || effect.dead || !effect.gameObject.activeInHierarchy)
				{
					_effects.RemoveAt(i);
				}
				else if (def.driftWithCurrent)
				{
					effect.GenEffect_T.position += drift;
				}
			}
		}
	}
}
