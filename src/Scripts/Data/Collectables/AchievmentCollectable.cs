/*
 * Wraps an earned achievement as a collectable whose type, gem-aura background and large gem icon
 * from the main UI atlas are fixed and do not depend on the achievement.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class AchievementCollectable : ICollectable
	{
		public PlayerAchievementInst achievement;

		public AchievementCollectable(PlayerAchievementInst achievement)
		{
			this.achievement = achievement;
		}

		public CollectableType GetCollectableType() { return CollectableType.Achievement; }
		public UIAnimationType GetBgAnimation() { return UIAnimationType.GemAura; }

		public UIAtlas  GetIconAtlas() { return Game.Def.uiAtlas; }
		public string GetIconName() { return "icon_gem_large"; }
	}
}
