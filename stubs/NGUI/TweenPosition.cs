// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): TweenPosition, which tweens the local position.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.LerpUnclamped(from, to, factor);
	}
}
