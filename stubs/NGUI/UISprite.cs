// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UISprite, a widget showing one named sprite of an atlas.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	public UISpriteData GetAtlasSprite()
	{
		return atlas != null ? atlas.GetSprite(spriteName) : null;
	}

	// Sizes a simple sprite to its atlas sprite and puts it on whole pixels.
	public void MakePixelPerfect()
	{
		UISpriteData sprite = GetAtlasSprite();
		if (sprite != null && type == Type.Simple)
		{
			SetDimensions(sprite.width, sprite.height);
		}
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
	}
}
