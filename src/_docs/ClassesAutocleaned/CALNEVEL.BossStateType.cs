namespace CALNEVEL
{
	/// <summary>
	/// Two boss states: attack at 0, the default, and heal at 1.
	/// </summary>
	public enum BossStateType
	{
		attack,
		heal
	}
}
