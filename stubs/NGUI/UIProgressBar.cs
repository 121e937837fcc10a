// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIProgressBar, a bar holding a value from 0 to 1.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	float _value = 1f;

	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v != _value)
			{
				_value = v;
				current = this;
			}
		}
	}
}
