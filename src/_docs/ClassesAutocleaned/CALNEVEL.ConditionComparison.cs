namespace CALNEVEL
{
	/// <summary>
	/// Six comparison operators numbered 0 to 5, with Equalto as the default.
	/// </summary>
	public enum ConditionComparison
	{
		Equalto,
		LessThan,
		LessThanOrEqualTo,
		GreaterThanOrEqualTo,
		GreaterThan,
		NotEqualTo
	}
}
