// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): TweenLetters, which tweens the letters of the label on its object one after another.
using UnityEngine;

public class TweenLetters : UITweener
{
	public enum AnimationLetterOrder
	{
		Forward,
	}

	public class AnimationProperties
	{
		public AnimationLetterOrder animationOrder;
	}

	public AnimationProperties hoverOut = new AnimationProperties();
	internal float[] letterFactors = new float[0];

	// Each letter runs over its own share of the tween, the first letter first.
	protected override void OnUpdate(float factor, bool isFinished)
	{
		UILabel label = GetComponent<UILabel>();
		int count = label != null && label.text != null ? label.text.Length : 0;
		if (letterFactors.Length != count)
		{
			letterFactors = new float[count];
		}
		for (int i = 0; i < count; i++)
		{
			letterFactors[i] = Mathf.Clamp01(factor * count - i);
		}
		// the letters that have all hovered out leave the label unseen; its users set its alpha back before a new run
		if (isFinished && factor >= 1f && label != null)
		{
			label.alpha = 0f;
		}
	}
}
