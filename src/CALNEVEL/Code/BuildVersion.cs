namespace CALNEVEL
{
	public static class BuildVersion
	{
		// the version the game server is asked for (ServerManager's requests)
		public const string VersionString = "1.5.4";
	}
}
