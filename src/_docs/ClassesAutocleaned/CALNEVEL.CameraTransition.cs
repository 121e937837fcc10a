namespace CALNEVEL
{
	/// <summary>
	/// None is 0, the default, and WalkOffPanUp is 1.
	/// </summary>
	public enum CameraTransition
	{
		None,
		WalkOffPanUp
	}
}
