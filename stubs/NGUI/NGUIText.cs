// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): NGUIText, the text settings shared by labels.
public static class NGUIText
{
	public enum Alignment
	{
		Left,
		Center,
		Right,
	}
}
