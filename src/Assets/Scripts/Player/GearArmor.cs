namespace CALNEVEL
{
	public class GearArmor : Gear
	{
	}
}
