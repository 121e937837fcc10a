namespace CALNEVEL
{
	public enum Skill
	{
	}
}
