namespace CALNEVEL
{
	/// <summary>
	/// Three collectable kinds at 0 to 2, and COUNT is 3.
	/// </summary>
	public enum CollectableType
	{
		Achievement,
		ProgressChest,
		MysteryChest,
		COUNT
	}
}
