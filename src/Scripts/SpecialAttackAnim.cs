namespace CALNEVEL
{
	// the charge level a weapon special's animation shows: Anim1 plays phase 1 of SpecialAttackAnimRefs, and so on
	public enum SpecialAttackAnim
	{
		Anim1,
		Anim2,
		Anim3,
		Anim4
	}
}
