namespace CALNEVEL
{
	/// <summary>
	/// None is -1, so the four classes run from 0 to 3 and Count is 4.
	/// </summary>
	public enum CharacterClass
	{
		None = -1,
		Adventurer,
		Warrior,
		Mage,
		Rogue,
		Count
	}
}
