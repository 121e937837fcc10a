using System.Collections.Generic;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	[CollectionDefinition("Game", DisableParallelization = true)]
	public class GameCollection : ICollectionFixture<StartValues>
	{
	}

	// Taken before the first test of the collection: the statics each test starts from, as a new process.
	public class StartValues
	{
		public StartValues()
		{
			Rules.TakeStartValues();
		}
	}

	[Collection("Game")]
	public class StartTests
	{
		[Fact]
		public void NewPlayerCreatesACharacterAndTheNextLaunchLogsInToTheGameScreen()
		{
			List<string> exceptions = new List<string>();
			Application.LogCallback log = (text, stackTrace, type) =>
			{
				if (type == LogType.Exception)
				{
					exceptions.Add(text);
				}
			};
			Application.logMessageReceived += log;
			GameRun.Launch("start");
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenLoad && GameRun.Tap("BG", 1)));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenCreateChar && GameRun.Tap("Create")));
			Assert.True(GameRun.Until(() => Game.inTutorial && Game.state == GameState.Playing));
			long playerId = PlayerManager.PlayerId;

			// in Dash Town Ember stops the player with her lines and joins them; the tutorial's strikes are three touches on
			// the right of the screen; Mona stops the player with hers
			Assert.True(GameRun.Until(() => PopupDialog.Instance != null && PopupDialog.Instance.Text_UILabel.text == LocalizationManager.GetText("tutorial_ember_0")));
			Assert.True(GameRun.Until(() => Game.playerCanUseInput || GameRun.Tap("TapArea") && false));
			Assert.True(ScreenHUD.instance.ScreenFlashRight_T.gameObject.activeSelf);
			Assert.Equal("Tap here to attack!", ScreenHUD.instance.TutorialRightLBL_UILabel.text);
			Assert.False(ScreenHUD.instance.TutorialLeftLBL_T.gameObject.activeInHierarchy);
			for (int i = 0; i < 3; i++)
			{
				Minigames.Touch(new Vector3(Screen.width * 0.75f, Screen.height / 2, 0f), 0.1f);
			}
			Assert.True(GameRun.Until(() => !ScreenHUD.instance.ScreenFlashRight_T.gameObject.activeSelf));
			Assert.True(GameRun.Until(() => PopupDialog.Instance.Text_UILabel.text == LocalizationManager.GetText("tutorial_mona_0")));

			// leaving Dash Town ends the tutorial; the player then leaves the run from the options
			Assert.True(GameRun.Until(() => !Game.inTutorial || GameRun.Tap("TapArea") && false, 120f));
			Assert.True(GameRun.Until(() => GameRun.Tap("Options")));
			Assert.True(GameRun.Until(() => GameRun.Tap("QuitButton")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenBattleOver));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame || GameRun.Tap("ContinueButton") && false));

			// the news shows with its text; the shop's bundles are seen; a tip shows its text
			Assert.True(GameRun.Until(() => UI.activePopup is PopupNews && UI.activePopup.state == UIBase.State.Active));
			Assert.Equal("Welcome, hero!", ((PopupNews)UI.activePopup).NewsText_UILabel.text.Split('\n')[0]);
			Assert.True(GameRun.Tap("CloseButton"));
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenNewIAPBundle && GameRun.Tap("CloseBundleButton")));
			Assert.True(GameRun.Until(() => UI.activeSubscreen == null && GameRun.Tap("ShopTab")));
			Assert.True(GameRun.Tap("HandbookTab"));
			Assert.True(GameRun.Until(() => GameRun.Tap("TabPerks")));
			Assert.True(GameRun.Until(() => PopupDialog.Instance != null && PopupDialog.Instance.Text_UILabel.text == "These are your perks."));
			Assert.Equal("Moxy", PopupDialog.Instance.SpeakerName_UILabel.text);
			Assert.True(GameRun.Until(() => UI.activePopup == null || GameRun.Tap("TapArea") && false));

			// the options show their texts and open the language list only on its button
			Assert.True(GameRun.Tap("Options"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupOptions && UI.activePopup.state == UIBase.State.Active));
			Assert.Equal("Language", ((PopupOptions)UI.activePopup).LanguageLabel_UILabel.text);
			Assert.False(GameRun.Tap("BG", 2));
			Assert.True(GameRun.Tap("CurrentLanguageButton"));
			Assert.True(GameRun.Until(() => GameRun.Tap("BG", 2)));
			Assert.True(GameRun.Tap("CancelButton"));
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			Assert.Equal("Aventure", InnerScreenBattle.instance.Adventure_T.Find("AdventureLBL").GetComponent<UILabel>().text);

			// the next start: French still, no news again, and the tip on the gear the player can upgrade shows its text
			GameRun.Launch("start");
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame));
			Assert.Equal(playerId, PlayerManager.PlayerId);
			Assert.Equal("Aventure", InnerScreenBattle.instance.Adventure_T.Find("AdventureLBL").GetComponent<UILabel>().text);
			Assert.True(GameRun.Until(() => PopupDialog.Instance != null && PopupDialog.Instance.Text_UILabel.text == LocalizationManager.GetText("tip_25_body_0")));
			Assert.NotEqual("tip_25_body_0", PopupDialog.Instance.Text_UILabel.text);
			// it opens on the battle page, the one in the middle of the screen
			Assert.InRange(UI.camera.WorldToViewportPoint(InnerScreenBattle.instance.transform.position).x, 0.45f, 0.55f);
			Assert.False(DefManager.NewNews());
			// its hand points at the gear's upgrade button; a finger there on the options' music switch (over the button)
			// leaves it waiting, and the switch is saved as the options close; a finger on the button passes it: the gear is
			// upgraded and the tip is seen
			Assert.True(GameRun.Until(() => UI.guideHand.IsActive || GameRun.Tap("TapArea") && false));
			GameRun.Frames(1f);
			Vector3 hand = GameObject.Find("CmpGuideHand").transform.Find("Hand").position;
			Collider2D button = null;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.name == "UpgradeButton" && go.activeInHierarchy && (button == null
					|| Vector2.Distance(go.transform.position, hand) < Vector2.Distance(button.transform.position, hand)))
				{
					button = go.GetComponent<Collider2D>();
				}
			}
			Vector3 viewport = UI.camera.WorldToViewportPoint(button.bounds.center);
			Vector3 point = new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
			Assert.True(GameRun.Tap("Options"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupOptions && UI.activePopup.state == UIBase.State.Active));
			GameRun.Tap(((PopupOptions)UI.activePopup).MusicVolumeButton_T.gameObject, point);
			Assert.True(GameRun.Tap("CancelButton"));
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			Assert.True(UI.guideHand.IsActive);
			Assert.False(Game.LoadGameSettingsDataFromDisk().musicEnabled);
			long gold = PlayerManager.Gold;
			GameRun.Tap(button.gameObject, point);
			Assert.True(GameRun.Until(() => !UI.guideHand.IsActive));
			Assert.True(GameRun.Until(() => PlayerManager.Gold < gold));
			Assert.True(GameRun.Until(() => TipManager.HasSeenTip(TipType.GearUpgrading) || GameRun.Tap("TapArea") && false));

			Application.logMessageReceived -= log;
			Assert.Empty(exceptions);
		}

		// The upgrade tip on gear of another tab than the weapons' points at that tab first; the tap that passes the hand
		// fills the tab's page, and the hand goes on to the gear's upgrade button
		[Fact]
		public void UpgradeTipOnTheArmorLeadsThroughItsTabToItsUpgradeButton()
		{
			ArmorTabTip();
			TapArmorTabThenUpgrade();
		}

		// The credits opened and closed while the tip's hand waits at the armor's tab leave it waiting for that tap
		[Fact]
		public void UpgradeTipsHandWaitsThroughTheCredits()
		{
			ArmorTabTip();
			Assert.True(GameRun.Tap("Options"));
			Assert.True(GameRun.Until(() => GameRun.Tap("CreditsButton")));
			Assert.True(GameRun.Until(() => GameRun.Tap("SkipButton")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame && UI.guideHand.IsActive));
			Assert.Equal(InnerScreenInventory.InventoryType.Weapons, InnerScreenInventory.instance.selectedInventoryType);
			TapArmorTabThenUpgrade();
		}

		// Sign-in from the options, refused by Google Play: the error is shown, and the spinner gives way to the status again
		[Fact]
		public void RefusedSignInFromTheOptionsStopsItsSpinner()
		{
			ProgressRun.ToGameScreenClear();
			Assert.True(GameRun.Tap("Options"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupOptions && UI.activePopup.state == UIBase.State.Active));
			PopupOptions options = (PopupOptions)UI.activePopup;
			Assert.True(GameRun.Tap("SignInButton"));
			Assert.True(GameRun.Until(() => UI.PopupRequests.Count > 0 || UI.activePopup is PopupConfirm));
			Assert.False(options.SignInSpinner_TinyUIAnim.gameObject.activeSelf);
			Assert.True(options.SignInStatusLbl_T.gameObject.activeSelf);
		}

		static void ArmorTabTip()
		{
			ProgressRun.ToGameScreenClear();
			Game.localDataInstance.playerTips[(int)TipType.GearUpgrading] = TipState.NotSeen;
			Game.SaveLocalDataToDisk();
			Play.FindIn(Play.Array(ProgressRun.ServerData(), "gear"), "gearDefId", 0)["upgradeLevel"] = 5;
			GameRun.Relaunch();
			Assert.True(GameRun.Until(() => UI.guideHand.IsActive || GameRun.Tap("TapArea") && false));
			Assert.Equal(InnerScreenInventory.InventoryType.Weapons, InnerScreenInventory.instance.selectedInventoryType);
		}

		static void TapArmorTabThenUpgrade()
		{
			// a finger on the tab for a frame, then lifted, as the host's `tap`, once the hand has come to it
			GameRun.Frames(1f);
			GameObject tab = InnerScreenInventory.instance.ArmorTab_T.gameObject;
			Vector3 viewport = UI.camera.WorldToViewportPoint(tab.GetComponent<Collider2D>().bounds.center);
			GameRun.Tap(tab, new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f));
			Assert.True(GameRun.Until(() => InnerScreenInventory.instance.selectedInventoryType == InnerScreenInventory.InventoryType.Armor
				&& UI.guideHand.IsActive));
			long gold = PlayerManager.Gold;
			Assert.True(GameRun.Tap("UpgradeButton"));
			Assert.True(GameRun.Until(() => PlayerManager.Gold < gold));
		}
	}
}
