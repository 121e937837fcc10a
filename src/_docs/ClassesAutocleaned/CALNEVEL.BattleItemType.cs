namespace CALNEVEL
{
	/// <summary>
	/// Four bomb variants take negative values, so Count at 3 spans only Bomb through MegaBomb.
	/// </summary>
	public enum BattleItemType
	{
		ScatterBomb = -1,
		ScatterBombSmall = -2,
		PoisonBomb = -3,
		BomboldBomb = -4,
		Bomb		= 0,
		MagicBomb	= 1,
		MegaBomb	= 2,
		Count		= 3
	}
}
