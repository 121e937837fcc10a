using System;

namespace CALNEVEL
{
	[Serializable]
	public class CharacterLevelUpData
	{
		public int skillPoints;
		public SkillInst[] newSkills;
		public AbilityInst[] newAbilities;
		public EquipSlot[] newEquipSlots;
		public IAPShopGearInst[] specialGearData;
		public CharacterClassInst[] newCharacters;
	}
}
