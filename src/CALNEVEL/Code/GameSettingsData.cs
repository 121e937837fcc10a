using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class GameSettingsData
	{
		public bool sFXEnabled = true;
		public bool musicEnabled = true;
		public bool initialLanguageSet;
		public LocalizedLanguage selectedLanguage;

		public bool hideHelmet;
		public bool disableAutoEquip;
		public bool disableScreenSplatter;
		public bool enableTapFX = true;
		public bool noNotifications;

		public void InitializeSettings()
		{
			if (initialLanguageSet)
			{
				LocalizationManager.currentLanguage = selectedLanguage;
			}
		}

		public void ChangeSoundEnabled(bool enabled)
		{
			sFXEnabled = enabled;
		}

		public void ChangeMusicEnabled(bool enabled)
		{
			musicEnabled = enabled;
			if (!musicEnabled)
			{
				Audio.StopMusic();
			}
		}

		public List<CmpAdditionalSetting> SpawnAdditionalSettings(Transform parent)
		{
			List<CmpAdditionalSetting> settings = new List<CmpAdditionalSetting>();
			settings.Add(SpawnSetting(parent, "ui_options_hide_helmet", hideHelmet, enabled => { hideHelmet = enabled; Game.UpdateDisplayPlayer(); }));
			settings.Add(SpawnSetting(parent, "ui_options_disable_auto_equip", disableAutoEquip, enabled => disableAutoEquip = enabled));
			settings.Add(SpawnSetting(parent, "ui_options_disable_screen_splatter", disableScreenSplatter, enabled => disableScreenSplatter = enabled));
			settings.Add(SpawnSetting(parent, "ui_options_tap_fx", enableTapFX, enabled => enableTapFX = enabled));
			settings.Add(SpawnSetting(parent, "ui_options_no_notifications", noNotifications, enabled => noNotifications = enabled));
			return settings;
		}

		private CmpAdditionalSetting SpawnSetting(Transform parent, string textToken, bool enabled, Action<bool> onChange)
		{
			CmpAdditionalSetting setting = CmpAdditionalSetting.Spawn(parent);
			setting.SetContent(textToken, onChange, enabled);
			return setting;
		}
	}
}
