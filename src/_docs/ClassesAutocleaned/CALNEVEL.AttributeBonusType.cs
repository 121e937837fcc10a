namespace CALNEVEL
{
	/// <summary>
	/// Two bonus kinds: Raw at 0, the default, and Final at 1.
	/// </summary>
	public enum AttributeBonusType
	{
		Raw,
		Final
	}
}
