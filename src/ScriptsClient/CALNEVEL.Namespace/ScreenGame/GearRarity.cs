namespace CALNEVEL
{
	public static class GearRarity
	{
		public const Rarity Uncommon = Rarity.Magical;
	}
}
