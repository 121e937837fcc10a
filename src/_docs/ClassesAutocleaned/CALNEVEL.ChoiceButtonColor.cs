namespace CALNEVEL
{
	// Distinct from ButtonColorType
	public enum ChoiceButtonColor
	{
		/// <summary>
		/// Blue is zero here but one in ButtonColorType; their values don't line up.
		/// </summary>
		Blue,
		LightBlue,
		Green,
		Red,
		Yellow
	}
}
