namespace CALNEVEL
{
	/// <summary>
	/// Shake sizes are numbered 0 to 3, and Count is 4, the number of members before it.
	/// </summary>
	public enum CameraShakeType
	{
		None,
		Small,
		Medium,
		Large,
		Count
	}
}
