using System;

namespace CALNEVEL
{
	[Serializable]
	public class SkillInst
	{
		public int skillDefId;
		public int level;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public bool validAgainstDef;
		[NonSerialized]
		public SkillDef skillDef;
		[NonSerialized]
		public SkillInstAttribute[] attributeModifiers = new SkillInstAttribute[0];

		public void Initialize()
		{
			skillDef = DefManager.GetSkillDef((Skill)skillDefId);
			validAgainstDef = skillDef != null && level <= skillDef.maxLevel;
			if (Game.localDataInstance.CheckForNotification(skillDefId, NotificationType.Skill))
			{
				isNew = true;
			}

			if (skillDef == null || skillDef.attributes == null)
			{
				attributeModifiers = new SkillInstAttribute[0];
				return;
			}
			attributeModifiers = new SkillInstAttribute[skillDef.attributes.Length];
			for (int i = 0; i < skillDef.attributes.Length; i++)
			{
				CharacterAttributeDef attribDef = skillDef.attributes[i];
				float value = level > 0 ? attribDef.baseValue + attribDef.growthValue * (level - 1) : 0f;
				attributeModifiers[i] = new SkillInstAttribute
				{
					rawBonus = new RawAttributeBonus(attribDef.attribute, value)
				};
			}
		}

		public void ApplyAttributeModifiers(Attributes attributes)
		{
			for (int i = 0; i < attributeModifiers.Length; i++)
			{
				RawAttributeBonus bonus = attributeModifiers[i].rawBonus;
				if (bonus.value != 0f)
				{
					attributes.AddRawBonus(bonus);
				}
			}
		}
	}
}
