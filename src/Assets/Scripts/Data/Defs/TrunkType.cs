namespace CALNEVEL
{
	// the look of an outpost trunk (TrunkDefs holds one def per type)
	public enum TrunkType
	{
		Default = 0
	}
}
