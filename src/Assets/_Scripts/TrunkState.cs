namespace CALNEVEL
{
	public enum TrunkState
	{
		Idle = 0,
		Opening,
		CanRecieveItems,
		Closed
	}
}
