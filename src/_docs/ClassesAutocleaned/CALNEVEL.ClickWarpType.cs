namespace CALNEVEL
{
	/// <summary>
	/// Three warp kinds, numbered 0 to 2 in declared order.
	/// </summary>
	public enum ClickWarpType
	{
		Minigame,
		Dungeon,
		Fishing
	}
}
