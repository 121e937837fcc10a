namespace CALNEVEL
{
	// The damage subtype of a weapon or ability is one of the damage types; None means a plain physical hit.
	public static class DamageSubtype
	{
		public const DamageType None = DamageType.None;
	}
}
