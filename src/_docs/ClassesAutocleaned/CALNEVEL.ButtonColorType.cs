namespace CALNEVEL
{
	// Distinct from ChoiceButtonColor
	public enum ButtonColorType
	{
		/// <summary>
		/// Green is 0 here but 2 in ChoiceButtonColor; casting between them mismatches colors.
		/// </summary>
		Green = 0,
		Blue = 1,
		Red = 2
	}
}
