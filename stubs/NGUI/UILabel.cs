// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UILabel, a widget showing text.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public NGUIText.Alignment alignment;
	public Color effectColor = Color.black;
	internal int fontSize = 16;

	// The size the text takes: its longest line and its line count, a glyph being half as wide as the font is tall.
	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(text))
			{
				return Vector2.zero;
			}
			string[] lines = text.Split('\n');
			int longest = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				longest = Mathf.Max(longest, lines[i].Length);
			}
			return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
		}
	}
}
