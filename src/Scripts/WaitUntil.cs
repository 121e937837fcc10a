using System;
using UnityEngine;

namespace CALNEVEL
{
    // Waits the given seconds of game time, counting only while the condition holds (e.g. Game.NotPaused).
    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _condition;
        private float _remaining;
        private float _lastTime;

        public WaitUntil(float seconds, Func<bool> condition)
        {
            _remaining = seconds;
            _condition = condition;
            _lastTime = Time.time;
        }

        public override bool keepWaiting
        {
            get
            {
                float now = Time.time;
                if (_condition == null || _condition())
                {
                    _remaining -= now - _lastTime;
                }
                _lastTime = now;
                return _remaining > 0f;
            }
        }
    }
}
