namespace CALNEVEL
{
	/// <summary>
	/// Three chest states, with Locked at 0 as the default.
	/// </summary>
	public enum ChestState
	{
		Locked,
		Unlocking,
		Unlocked
	}
}
