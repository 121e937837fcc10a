// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UISpriteData, one sprite's name and pixel rectangle in an atlas.
using System;

[Serializable]
public class UISpriteData
{
	public string name;
	public int x;
	public int y;
	public int width;
	public int height;
}
