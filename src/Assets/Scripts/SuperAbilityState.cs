namespace CALNEVEL
{
	public enum SuperAbilityState
	{
		NotActive,
		Intro,
		Active,
	}
}
