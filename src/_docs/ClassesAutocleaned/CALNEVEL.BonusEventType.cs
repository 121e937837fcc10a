namespace CALNEVEL
{
	/// <summary>
	/// Seven bonus event kinds, numbered 0 to 6 in declared order.
	/// </summary>
	public enum BonusEventType
	{
		DoubleGoldGlobal,
		DoubleGoldMonsters,
		DoubleGoldBosses,
		NOT_IMPLEMENTED_DoubleGoldChests,
		DoubleXPGlobal,
		DoubleXPMonster,
		DoubleXPBosses
	}
}
