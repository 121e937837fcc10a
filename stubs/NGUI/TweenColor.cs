// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): TweenColor, which tweens the colour of the widget on its object.
using UnityEngine;

public class TweenColor : UITweener
{
	internal Color from = Color.white;
	internal Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = Color.LerpUnclamped(from, to, factor);
		}
	}
}
