namespace CALNEVEL
{
	/// <summary>
	/// Buy is 0, the default, and Sell is 1.
	/// </summary>
	public enum BuySellState
	{
		Buy,
		Sell
	}
}
