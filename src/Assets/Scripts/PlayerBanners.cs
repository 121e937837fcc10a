using System.Collections.Generic;

namespace CALNEVEL
{
	public class PlayerBanners
	{
		private List<int> _unlockedBannerIds = new List<int>();

		public void Init(int[] bannerData)
		{
			_unlockedBannerIds = bannerData != null ? new List<int>(bannerData) : new List<int>();
		}

		public void Track1DimensionalUnlockSubTypes(GuildBannerUnlockSubTypes subType, int value, bool showUnlock = true)
		{
			GuildBannerDef[] banners = DefManager.GetGuildBanners();
			for (int i = 0; i < banners.Length; i++)
			{
				GuildBannerDef banner = banners[i];
				if (banner.unlockType == subType && value >= banner.requiredValue)
				{
					Unlock(banner, showUnlock);
				}
			}
		}

		public void TrackClassUnlock(CharacterClass characterClass, int level)
		{
			GuildBannerDef[] banners = DefManager.GetGuildBanners();
			for (int i = 0; i < banners.Length; i++)
			{
				GuildBannerDef banner = banners[i];
				if (banner.unlockType == GuildBannerUnlockSubTypes.ClassLevelup && banner.characterClass == characterClass && level >= banner.requiredValue)
				{
					Unlock(banner, true);
				}
			}
		}

		private void Unlock(GuildBannerDef banner, bool showUnlock)
		{
			if (_unlockedBannerIds.Contains(banner.id))
			{
				return;
			}
			_unlockedBannerIds.Add(banner.id);
			if (showUnlock)
			{
				UI.QueueEventOnScreen(LocalizationManager.GetText("ui_guild_banner_unlocked"), string.Empty);
			}
		}
	}
}
