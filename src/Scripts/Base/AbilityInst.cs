using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class AbilityInst
	{
		public int abilityDefId;
		public int level;
		public float xp;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public AbilityDef def;

		public void Initialize(CharacterClassInst classInst)
		{
			def = DefManager.GetAbilityDef(abilityDefId);
			long notificationId = (long)classInst.classDefId * Game.NOTIFICATION_CLASS_MODIFIER + abilityDefId;
			if (Game.localDataInstance.CheckForNotification(notificationId, NotificationType.Ability))
			{
				isNew = true;
			}
		}

		public float GetValue(int index, float abilityAttributeBonus, int levelBonuses)
		{
			AbilityValueDef valueDef = def.values[index];
			int effectiveLevel = Mathf.Max(1, level + levelBonuses);
			return valueDef.baseValue + valueDef.growthValue * (effectiveLevel - 1) + valueDef.attributeScale * abilityAttributeBonus;
		}

		public void ShowLevelText(Transform target)
		{
			string levelText = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", level.ToString());
			UI.ShowTextSlamFade(levelText, target.position, UILabelColorType.White, depth: 1000);
		}
	}
}
