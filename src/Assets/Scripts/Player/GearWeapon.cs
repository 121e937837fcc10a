namespace CALNEVEL
{
	public class GearWeapon : Gear
	{
	}
}
