namespace CALNEVEL
{
	/// <summary>
	/// AND is 0, the default, and OR is 1.
	/// </summary>
	public enum ConditionAppending
	{
		AND,
		OR
	}
}
