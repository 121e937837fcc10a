namespace CALNEVEL
{
	/// <summary>
	/// Eleven animation kinds, with None at 0 as the default and the rest at 1 to 10.
	/// </summary>
	public enum CastingAnimationType
	{
		None,
		Magical,
		Light,
		Dark,
		Fire,
		Ice,
		Lightning,
		Earth,
		Poison,
		Bleed,
		Healing
	}
}
