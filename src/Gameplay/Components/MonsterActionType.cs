namespace CALNEVEL
{
	// Names the actions a monster state runs on entering and leaving it; None runs nothing.
	public static class MonsterActionType
	{
		public const MonsterStateAction None = MonsterStateAction.None;
	}
}
