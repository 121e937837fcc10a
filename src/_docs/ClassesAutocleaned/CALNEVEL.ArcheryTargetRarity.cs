namespace CALNEVEL
{
	/// <summary>
	/// Rarity tiers numbered 0 to 3, with Basic holding the lowest value.
	/// </summary>
	public enum ArcheryTargetRarity
	{
		Basic,
		Rare,
		Mythic,
		Legendary
	}
}
