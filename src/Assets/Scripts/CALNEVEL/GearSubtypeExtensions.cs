using System.Collections.Generic;

namespace CALNEVEL
{
	public static class GearSubtypeExtensions
	{
		public static readonly List<GearSubtype> WEAPON_SUBTYPES = new List<GearSubtype> { GearSubtype.Sword, GearSubtype.Staff, GearSubtype.Axe, GearSubtype.Dagger, GearSubtype.Spear, GearSubtype.Rod, GearSubtype.Unarmed };
		public static readonly List<GearSubtype> ARMOR_SUBTYPES = new List<GearSubtype> { GearSubtype.LightArmor, GearSubtype.MediumArmor, GearSubtype.HeavyArmor };
		public static readonly List<GearSubtype> HELMET_SUBTYPES = new List<GearSubtype> { GearSubtype.Hair, GearSubtype.Helmet, GearSubtype.LightHelmet, GearSubtype.MediumHelmet, GearSubtype.HeavyHelmet };
	}
}
