// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): TweenAlpha, which tweens the alpha of the widget or panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	internal float from = 1f;
	internal float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null)
		{
			rect.alpha = Mathf.LerpUnclamped(from, to, factor);
		}
	}
}
