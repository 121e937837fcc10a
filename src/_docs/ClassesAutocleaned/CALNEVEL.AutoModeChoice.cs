namespace CALNEVEL
{
	/// <summary>
	/// Explicit values 0 to 12 name the choices, and Count is 13, the number of members from None
	/// through AttackBreakable.
	/// </summary>
	public enum AutoModeChoice
	{
		None = 0,
		Attack = 1,
		Block = 2,
		AvoidProjectile = 3,
		AvoidObstacle = 4,
		AttackObstacle = 5,
		CastAbility = 6,
		UseTool = 7,
		UseItem = 8,
		StartSuper = 9,
		MoveTowardsPickup = 10,
		MoveTowardsSwitch = 11,
		AttackBreakable = 12,
		Count = 13
	}
}
