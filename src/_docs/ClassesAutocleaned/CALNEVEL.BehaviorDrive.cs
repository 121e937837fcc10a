namespace CALNEVEL
{
	/// <summary>
	/// Eight drives, numbered 0 to 7 in declared order.
	/// </summary>
	public enum BehaviorDrive
	{
		Restlessness,
		Lethargy,
		Aggression,
		Pacifism,
		Hunger,
		Curiosity,
		Submerge,
		Surface
	}
}
