namespace CALNEVEL
{
	public enum TipState
	{
		NotSeen,
		Seen
	}
}
