namespace CALNEVEL
{
	// the index of a tip in TipManager's table (29 entries) and in the player's saved tip states
	public enum TipType
	{
		SkillPointsInfo = 0,
		AttributesInfo = 1,
		ClassesInfo = 2,
		GearDetails = 3,
		AchievementReady = 4,
		FreeChestReady = 5,
		MaxGold = 6,
		ItemShopIntro = 7,
		GearShopIntro = 8,
		FishShopIntro = 9,
		EmberBonusesIntro = 10,
		RydianIntro = 11,
		DONT_REUSE_StartAdventure = 24,
		GearUpgrading = 25,
		ToolUpgrading = 26,
		AbilityUpgrading = 27,
		GearUpgradingLight = 28
	}
}
