namespace CALNEVEL
{
	// the look of a map switch (SwitchDefs holds one def per type)
	public enum SwitchType
	{
		Default = 0
	}
}
