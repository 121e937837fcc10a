using CALNEVEL;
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

			// leaving Dash Town ends the tutorial; the player then leaves the run from the options
			Assert.True(GameRun.Until(() => !Game.inTutorial, 120f));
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
