namespace CALNEVEL
{
	// what sets off a map trigger
	public enum TriggerEnabler
	{
		StepOn = 0,
		Click,
		Slash
	}
}
