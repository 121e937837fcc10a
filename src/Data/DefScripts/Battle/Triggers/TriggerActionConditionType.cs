namespace CALNEVEL
{
	public enum TriggerActionConditionType
	{
		Container = 0,
		LimitedTimeInterval,
		EnemiesOnScreen,
		Source
	}
}
