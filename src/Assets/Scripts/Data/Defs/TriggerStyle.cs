namespace CALNEVEL
{
	// the look of a map trigger (TriggerDefs holds one def per style)
	public enum TriggerStyle
	{
		Default = 0
	}
}
