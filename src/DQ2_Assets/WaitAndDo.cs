using System;
using UnityEngine;

namespace CALNEVEL
{
	// waits the given time, calling onTick with the frame's delta time while it waits
	public class WaitAndDo : CustomYieldInstruction
	{
		float _timeLeft;
		Action<float> _onTick;

		public WaitAndDo(float time, Action<float> onTick = null)
		{
			_timeLeft = time;
			_onTick = onTick;
		}

		public override bool keepWaiting
		{
			get
			{
				float dt = Time.deltaTime;
				_timeLeft -= dt;
				if (_onTick != null)
				{
					_onTick(dt);
				}
				return _timeLeft > 0f;
			}
		}
	}
}
