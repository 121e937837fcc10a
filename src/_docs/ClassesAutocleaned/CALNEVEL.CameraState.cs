namespace CALNEVEL
{
	/// <summary>
	/// Six camera states numbered 0 to 5, with FollowPlayer as the default.
	/// </summary>
	public enum CameraState
	{
		FollowPlayer,
		StayStill,
		FocusToPlayer,
		FollowPlayerCenter,
		PlayerFishing,
		DraggablePan
	}
}
