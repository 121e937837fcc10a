namespace CALNEVEL
{
	/// <summary>
	/// Values are explicit, with Unknown at -1 below the known end reasons 0 to 4.
	/// </summary>
	public enum BattleSessionEndType
	{
		Unknown = -1,
		Death = 0,
		Quit = 1,
		DungeonComplete = 2,
		CutScene = 3,
		RushComplete = 4
	}
}
