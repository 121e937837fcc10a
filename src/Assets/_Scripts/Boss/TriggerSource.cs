namespace CALNEVEL
{
	// where a battle trigger was registered from
	public enum TriggerSource
	{
		None = 0,
		GearPerk
	}
}
