namespace CALNEVEL
{
	public enum StartGameType
	{
		Adventure = 0,
		Rush
	}
}
