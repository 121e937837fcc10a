namespace CALNEVEL
{
	/// <summary>
	/// Palette choices with None at 0; the trailing comments record each member's implicit value.
	/// </summary>
	public enum AnimPaletteType
	{
		None, // 0
		Red, // 1
		Blue, // 2
		Ice, // 3
		Green, // 4
		Purple, // 5
		Yellow, // 6
		Rainbow, // 7
		Matrix, // 8
		Shock, // 9        
		RedYellow // 10
	}
}
