// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIBasicSprite, the common part of sprites and textures (draw type, fill, flip).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	public Type type;
	public Flip flip;
	public bool applyGradient;
	float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}
}
