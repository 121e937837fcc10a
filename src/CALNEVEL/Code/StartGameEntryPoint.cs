namespace CALNEVEL
{
	// the screen a game was started from, where the player returns to when it ends
	public enum StartGameEntryPoint
	{
		Main = 0,
		DungeonScreen,
		RushSubScreen
	}
}
