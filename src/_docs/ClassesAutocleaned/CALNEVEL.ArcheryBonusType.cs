namespace CALNEVEL
{
	/// <summary>
	/// Two bonus kinds: Arrow at 0, the default, and Time at 1.
	/// </summary>
	public enum ArcheryBonusType
	{
		Arrow,
		Time
	}
}
