// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIAtlas, a texture holding named sprites.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Texture texture;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		for (int i = 0; i < spriteList.Count; i++)
		{
			if (spriteList[i].name == name)
			{
				return spriteList[i];
			}
		}
		return null;
	}
}
