// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UITexture, a widget showing a texture, or the uvRect part of it.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
