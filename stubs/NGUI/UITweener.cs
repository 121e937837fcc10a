// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UITweener, the base of the tweens, which run their factor from 0 to 1 (or back) over their duration as frames run.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style;
	public AnimationCurve animationCurve;
	internal float duration = 1f;
	internal float delay;
	float _factor;
	float _direction = 1f;
	float _delayLeft = -1f;

	void Update()
	{
		float dt = Time.deltaTime;
		if (_delayLeft < 0f)
		{
			_delayLeft = delay;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft = Mathf.Max(0f, _delayLeft - dt);
			return;
		}
		_factor += duration > 0f ? _direction * dt / duration : _direction;
		bool finished = false;
		if (style == Style.Loop)
		{
			_factor -= Mathf.Floor(_factor);
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f)
			{
				_factor = 2f - _factor;
				_direction = -_direction;
			}
			else if (_factor < 0f)
			{
				_factor = -_factor;
				_direction = -_direction;
			}
		}
		else if (_factor > 1f || _factor < 0f)
		{
			_factor = Mathf.Clamp01(_factor);
			finished = true;
		}
		Sample(finished);
		if (finished)
		{
			enabled = false;
		}
	}

	void Sample(bool finished)
	{
		float f = Mathf.Clamp01(_factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f, finished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void ResetToBeginning()
	{
		_delayLeft = -1f;
		_factor = _direction < 0f ? 1f : 0f;
		Sample(false);
	}

	public void PlayReverse()
	{
		_direction = -1f;
		enabled = true;
	}
}
