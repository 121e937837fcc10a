using CALNEVEL;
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

			GameRun.Launch("start");
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame));
			Assert.Equal(playerId, PlayerManager.PlayerId);
		}
	}
}
