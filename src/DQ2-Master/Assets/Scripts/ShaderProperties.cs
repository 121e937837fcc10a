/*
 * Caches integer IDs from Shader.PropertyToID for the palette, targeting-highlight and
 * animated-palette material properties, so material calls can pass an ID instead of a string name.
 */
using UnityEngine;

public static class ShaderProperties
{
	// The color palette texture
	public static int mainTextureID = Shader.PropertyToID("_MainTex");
	public static int paletteTextureID = Shader.PropertyToID("_PaletteTex");
	public static int paletteRowUVID = Shader.PropertyToID("_PaletteRowUV");
	/// <summary>
	/// _PaletteTex_ST is the tiling-and-offset vector Unity pairs with the _PaletteTex texture
	/// property.
	/// </summary>
	public static int paletteTextureST = Shader.PropertyToID("_PaletteTex_ST");
	public static int colorOffset = Shader.PropertyToID("_ColorOffset");

	// Targeting
	public static int targettingColor = Shader.PropertyToID("highlightColor");
	public static int targettingHighlightAmount = Shader.PropertyToID("highlightMult");

	// Animated color
	public static int animPaletteTextureID = Shader.PropertyToID("_AnimPaletteTex");
	public static int animPaletteToggle = Shader.PropertyToID("_UseAnimPalette");
	public static int animPaletteAmount = Shader.PropertyToID("_AnimPaletteAmount");
	public static int animPaletteRowUV = Shader.PropertyToID("_AnimRowUV");
}
