namespace CALNEVEL
{
	/// <summary>
	/// Wooden is the only member and is also the default value 0.
	/// </summary>
	public enum AreaSignType
	{
		Wooden
	}
}
