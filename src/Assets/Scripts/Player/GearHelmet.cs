namespace CALNEVEL
{
	public class GearHelmet : Gear
	{
	}
}
