namespace CALNEVEL
{
	/// <summary>
	/// None is -1, so Boomerang takes 0 and is the default value, not None.
	/// </summary>
	public enum BattleToolType
	{
		None = -1,
		Boomerang,
		MagicBow,
		ArcaneSpellbook,
		Caltrops,
		AncientUrn,
		MegaHammer
	}
}
