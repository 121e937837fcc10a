/*
 * Builds the request SubScreenUpgrade reads, from either a tool or an ability. Each constructor
 * captures the live instance in delegates, so the screen reads the current level and can raise it.
 */
namespace CALNEVEL
{
	public class UpgradeSubScreenRequest : UIRequest
	{
		public string name;
		/// <summary>
		/// Both delegates close over the instance passed to the constructor, so they read and
		/// change its level directly.
		/// </summary>
		public System.Func<int> GetCurrentLevel;
		public System.Action LevelUpCurrentThing;

		public string spriteName;
		public UIAtlas iconAtlas;

		// What the result will be when upgraded (for generating descriptions)
		public UpgradeDef upgradeData;
		public UpgradeType upgradeType;
		public int defId;

		public UpgradeSubScreenRequest(ToolDef def, ToolInst inst)
		{
			this.name = def.LocalizedName;
			this.upgradeData = def.upgradeData;

			GetCurrentLevel = () => {return inst.level;};

			LevelUpCurrentThing = () =>
			{
				inst.level++;

				// The maxed sound plays when the new level equals MaxLevel - 1; lower levels play
				// the upgrade sound with inst.level times levelUpgradePitchMod.
				if(inst.level == DefManager.MaxLevel - 1)
					Audio.PlaySound(SoundFXType.UiToolMaxed);
				else if(inst.level < DefManager.MaxLevel - 1)
					Audio.PlaySound(SoundFXType.UiToolUpgrade, inst.level * Audio.data.levelUpgradePitchMod);

				InnerScreenInventory.instance.RefreshUI(false);
			};

			this.spriteName = def.Icon;

			this.defId = def.id;

			this.iconAtlas = Game.def.uiAtlas;

			this.upgradeType = UpgradeType.Tool;
		}

		public UpgradeSubScreenRequest(AbilityInventoryItem item, AbilityInst inst)
		{
			this.name = item.def.LocalizedName;

			GetCurrentLevel = () => {return inst.level;};

			LevelUpCurrentThing = () =>
			{
				inst.level++;
				// Unlike tools, an ability also resets xp to 0 and adds achievement progress.
				inst.xp = 0;

				if(inst.level == DefManager.MaxLevel - 1)
					Audio.PlaySound(SoundFXType.UiAbilityMaxed);
				else if(inst.level < DefManager.MaxLevel - 1)
					Audio.PlaySound(SoundFXType.UiAbilityUpgrade, inst.level * Audio.data.levelUpgradePitchMod);

				PlayerManager.playerAchievements.ModProgress(Achieve.NowYoureLearning, 1);

				InnerScreenInventory.instance.RefreshUI(false);
			};

			this.defId = item.def.id;

			this.upgradeData = item.availableAbility.upgradeData;

			this.spriteName = item.def.IconSpriteName;

			this.iconAtlas = Game.def.uiAtlas;

			this.upgradeType = UpgradeType.Ability;
		}
	}
}
