using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// GenEffects given off by a moving thing at a steady rate; a def's emitter is copied onto each thing by Init
	[Serializable]
	public class GeneffectEmitter
	{
		public List<GenEffectType> genEffectTypes = new List<GenEffectType>();
		public float emitRate = 0.1f;
		public Vector2 offset;

		[NonSerialized]
		Transform _target;
		[NonSerialized]
		float _curEmitTime;

		public GeneffectEmitter Init(Transform target)
		{
			GeneffectEmitter emitter = (GeneffectEmitter)MemberwiseClone();
			emitter._target = target;
			emitter._curEmitTime = 0f;
			return emitter;
		}

		public void Tick(float dt)
		{
			if (_target == null || genEffectTypes.Count == 0)
			{
				return;
			}

			_curEmitTime -= dt;
			if (_curEmitTime <= 0f)
			{
				GenEffectType type = genEffectTypes[UnityEngine.Random.Range(0, genEffectTypes.Count)];
				Game.CreateGenEffect(_target.position + (Vector3)offset, type);
				_curEmitTime = emitRate;
			}
		}
	}
}
