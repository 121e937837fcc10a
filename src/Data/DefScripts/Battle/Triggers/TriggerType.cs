namespace CALNEVEL
{
	// the battle events a battle trigger starts or ends on
	public enum TriggerType
	{
		None = 0,
		EnterCriticalHealth,
		ExitCriticalHealth
	}
}
