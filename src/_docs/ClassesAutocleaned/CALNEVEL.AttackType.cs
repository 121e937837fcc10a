namespace CALNEVEL
{
	/// <summary>
	/// Three attack kinds, with Melee at 0 as the default.
	/// </summary>
	public enum AttackType
	{
		Melee,
		Ranged,
		Other
	}
}
