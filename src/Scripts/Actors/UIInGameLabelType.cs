namespace CALNEVEL
{
	// the style of a label that pops up over an actor in the battle
	public enum UIInGameLabelType
	{
		Normal,
		Block,
		BrokeShield,
		Missed,
		HealHP,
		HealAP
	}
}
