using System;
using System.Linq;
using CALNEVEL;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// PopupLeaderboard, filled from LeaderboardService.GetLeaderboard: the stored players ranked on the board the game asks
	// for (the fishing nook's from its HUD, the distance board from the options), the player's own line apart.
	[Collection("Game")]
	public class LeaderboardTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static PopupLeaderboard Shown()
		{
			Assert.True(GameRun.Until(() => UI.activePopup is PopupLeaderboard && !((PopupLeaderboard)UI.activePopup).Spinner_T.gameObject.activeSelf));
			return (PopupLeaderboard)UI.activePopup;
		}

		static bool Listed(string score)
		{
			return EngineLoop.SceneObjects().Any(go => go.name == "Score" && go.activeInHierarchy && go.transform.parent.name == "CmpLeaderboardEntry"
				&& go.GetComponent<UILabel>().text == score);
		}

		[Fact]
		public void NooksBoardFromTheFishingHUDRanksThePlayerAmongTheNooksAnglers()
		{
			// another angler's best at nook 0, as their catches would have recorded it
			OtherPlayer angler = OtherPlayer.SignUp();
			angler.Call("FishingService.UpdateVisitedNook", new JObject { ["nookId"] = 0 });
			angler.Stored["playerData"]["anglerData"]["nookInstances"][0]["score"] = 987654;

			GameRun.ToGameScreen();
			Assert.True(GameRun.Until(() => GameRun.Tap("Adventure")));
			Assert.True(GameRun.Until(() => Game.state == GameState.Playing && Map.currentSection != null));
			Game.WarpToNode(Map.CurrentMap.GetMapNode(1801));
			Assert.True(GameRun.Until(() => FishingManager.currentNookInstance != null));
			// a new angler first reads the nook's instructions; the nook's info then holds its board's button
			Assert.True(GameRun.Until(() => UI.activePopup is PopupFishingInstructions && GameRun.Tap("OkButton")));
			Assert.True(GameRun.Until(() => GameRun.Tap("NookInfoLeaderBoardButton")));
			PopupLeaderboard board = Shown();

			Assert.Equal(DefManager.GetFishingNookDefById(0).NookName, board.Name_UILabel.text);
			Assert.True(Listed("987,654") || Listed("987654"));
			int rank = int.Parse(board.YourRank_UILabel.text);
			Assert.True(rank >= 2);
			// the nook's rank is kept as the server gave it
			Assert.Equal(rank, FishingManager.currentNookInstance.rank);
			Assert.Equal(GameState.Paused, Game.state);
			Assert.True(GameRun.Tap("Close"));
			Assert.True(GameRun.Until(() => Game.state == GameState.Playing));
		}

		[Fact]
		public void DistanceBoardFromTheOptionsRanksThePlayersByTheirFurthestRunInEachTimeframe()
		{
			GameRun.ToGameScreen();
			// the run's sync carried the distance the battle-over screen shows; the server keeps the furthest
			int distance = ScreenBattleOver.contents.distance;
			Assert.True(distance > 0);
			Assert.Equal(distance, (int)ProgressRun.ServerData()["furthestDistance"]);
			// another player's runs, as their game's sync would have told them
			OtherPlayer runner = OtherPlayer.SignUp();
			runner.Call("BattleService.SyncBattleState", new JObject { ["distance"] = distance + 1000 });
			runner.Call("BattleService.SyncBattleState", new JObject { ["distance"] = 1 });
			// and one who ran further, but more than a week ago
			OtherPlayer old = OtherPlayer.SignUp();
			old.Call("BattleService.SyncBattleState", new JObject { ["distance"] = distance + 2000 });
			old.Stored["playerData"]["weekScores"]["3:-1"]["madeUnixTime"] = GameServer.Server.Now - 8 * 86400;
			// the player ranks after the runner and any player stored before them who ran as far
			int rank = GameServer.Server.store.Players.Count(p => ((int?)p["playerData"]["furthestDistance"] ?? 0) >= distance);

			// a board the server refuses: the spinner gives way to the board, which the next opening asks for again
			GameServer.Handler get = GameServer.Server.authenticated["LeaderboardService.GetLeaderboard"];
			GameServer.Server.authenticated["LeaderboardService.GetLeaderboard"] = (request, player) => GameServer.Play.Result(false);
			try
			{
				Assert.True(GameRun.Until(() => GameRun.Tap("Options")));
				Assert.True(GameRun.Until(() => GameRun.Tap("LeaderBoardButton")));
				Assert.True(Shown().Scroll_T.gameObject.activeSelf);
			}
			finally
			{
				GameServer.Server.authenticated["LeaderboardService.GetLeaderboard"] = get;
			}
			Assert.True(GameRun.Tap("Close"));
			Assert.True(GameRun.Until(() => UI.activePopup == null));

			Assert.True(GameRun.Until(() => GameRun.Tap("Options")));
			Assert.True(GameRun.Until(() => GameRun.Tap("LeaderBoardButton")));
			PopupLeaderboard board = Shown();
			Assert.Equal(LocalizationManager.GetText("ui_leaderboard_distance_title"), board.Name_UILabel.text);
			Assert.Equal("Top 100", board.TopLabel_UILabel.text);
			Assert.True(Listed((distance + 1000).ToString("N0")));
			Assert.True(Listed((distance + 2000).ToString("N0")));
			Assert.Equal(rank.ToString(), board.YourRank_UILabel.text);
			// without the Renowned Stone the player's line is replaced by the notice
			Assert.False(board.YourInfoContainer_T.gameObject.activeSelf);
			Assert.True(board.RequiresRenownedStone_T.gameObject.activeSelf);

			Assert.True(GameRun.Tap("TabWeekly"));
			Assert.True(board.Spinner_T.gameObject.activeSelf);
			board = Shown();
			Assert.Equal("Top 100 This Week", board.TopLabel_UILabel.text);
			Assert.True(Listed((distance + 1000).ToString("N0")));
			Assert.False(Listed((distance + 2000).ToString("N0")));
			// the overall board fetched a moment ago comes back without asking the server
			Assert.True(GameRun.Tap("TabOverall"));
			Assert.False(board.Spinner_T.gameObject.activeSelf);
			Assert.Equal("Top 100", board.TopLabel_UILabel.text);
		}
	}
}
