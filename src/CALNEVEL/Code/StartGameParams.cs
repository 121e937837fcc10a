namespace CALNEVEL
{
	// How a game is started: the mode, the map node the player starts on, the world loop it starts in, and the screen
	// it was started from.
	public class StartGameParams
	{
		public StartGameType type;
		public int startNodeId;
		public int loopCount;
		public StartGameEntryPoint entryPoint;

		public StartGameParams(StartGameType type, int startNodeId, int loopCount, StartGameEntryPoint entryPoint)
		{
			this.type = type;
			this.startNodeId = startNodeId;
			this.loopCount = loopCount;
			this.entryPoint = entryPoint;
		}
	}
}
