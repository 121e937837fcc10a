using System;
using System.Linq;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Archery (minigame 0, area 16): the sign at node 1601 discovers it, node 1602 starts it; arrows are shot by touches.
	[Collection("Game")]
	public class ArcheryTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		[Fact]
		public void RoundOfArrowsShotAtTheTargetsIsScoredAndItsEndKeptByTheServerWithThePrizes()
		{
			string device = "archery-" + Guid.NewGuid().ToString("N");
			GameRun.ToGameScreen(device);
			Minigames.ToNode(1601);
			long gold = PlayerManager.Gold;

			// the clock stands still until the curtains have opened
			Assert.True(GameRun.Until(() => Game.currentMinigame is Archery && Archery.info != null));
			Assert.False(Archery.info.initialized);
			Assert.True(GameRun.Until(() => Archery.info.initialized));
			Assert.Equal(Archery.info.totalTimeLeft, Archery.info.timeLeft);
			Assert.Equal(2, PlayerManager.minigameData.freePlayCharges);

			// a touch below the top bar draws the bow, its release shoots; the round ends when the arrows run out
			Vector3 below = new Vector3(Screen.width / 2, Screen.height / 4, 0f);
			Assert.True(GameRun.Until(() =>
			{
				Minigames.Touch(below, 0.1f);
				GameRun.Frames(0.4f);
				return Archery.info.gameOver;
			}, 60f));
			Assert.Empty(Archery.arrowStack);
			int score = (int)Archery.info.currentScore;
			Assert.True(score > 0);

			// the end is sent; the prizes the score reached are paid and shown
			Assert.True(GameRun.Until(() => Game.currentMinigame == null && UI.activePopup == null || GameRun.Tap("OkButton") && false));
			MinigameDef def = DefManager.GetMiniGameDef(0);
			int[] reached = def.prizes.Where(p => p.score <= score).Select(p => p.id).ToArray();
			Assert.NotEmpty(reached);
			Assert.Equal(reached, PlayerManager.minigameData.GetInst(0).claimedPrizeIds);
			Assert.Equal(gold + def.prizes.Where(p => p.score <= score && p.reward.rewardType == RewardType.Gold).Sum(p => p.reward.amount), PlayerManager.Gold);

			// back at its sign the player enters again for the next free play, and quits it to the game screen
			Assert.True(GameRun.Until(() => GameRun.Tap("EnterButton")));
			Assert.True(GameRun.Until(() => Game.currentMinigame is Archery && !Archery.info.gameOver && Archery.info.timeLeft < Archery.info.totalTimeLeft));
			Assert.Equal(1, PlayerManager.minigameData.freePlayCharges);
			ProgressRun.QuitRun();

			// out of free plays, the minigames screen leads to the sign again; the refused start shows when the next play
			// comes, and the player leaves back to the sign and walks on
			ProgressRun.ServerData()["minigameData"]["freePlayCharges"] = 0;
			// Choose a Chest, found before, stops the player at its sign on the Archery sign's continue path
			bool found = false;
			PlayerManager.DiscoverMinigame(2, success => found = success);
			Assert.True(GameRun.Until(() => found));
			Assert.True(GameRun.Until(() => GameRun.Tap("MiniGames")));
			Assert.True(GameRun.Until(() => GameRun.Tap("MiniGame", 1)));
			Assert.True(GameRun.Until(() => GameRun.Tap("EnterButton")));
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenMiniEntrance && GameRun.Tap("LeaveButton")));
			Assert.True(GameRun.Until(() => GameRun.Tap("ContinueButton")));
			Assert.True(GameRun.Until(() => Game.player.onSection != null && Game.player.onSection.currentNode.id == 1605 && GameRun.Tap("ContinueButton")));
			Assert.True(GameRun.Until(() => Game.player.onSection.currentNode.id == 505 && Game.playerCanUseInput));
			Assert.Null(Game.currentMinigame);
			// the sign's road is no minigame's: the options' quit there ends the run
			ProgressRun.QuitRun();

			// the server keeps the best score
			GameRun.Launch(device);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame));
			Assert.Equal(score, PlayerManager.minigameData.GetInst(0).highestScore);
		}

		static bool Started(int miniGameId)
		{
			bool? started = null;
			PlayerManager.StartMinigame(miniGameId, success => started = success);
			Rules.Wait(() => started.HasValue);
			return started.Value;
		}

		[Fact]
		public void DiscoveredMinigameStartsOncePerFreePlayThenTheServerRefuses()
		{
			Rules.NewPlayer();
			// a new player signs in with every free play
			Assert.Equal(DefManager.miniGameDataFile.maxFreeCharges, PlayerManager.minigameData.freePlayCharges);
			Assert.False(Started(0));
			bool discovered = false;
			PlayerManager.DiscoverMinigame(0, success => discovered = success);
			Rules.Wait(() => discovered);
			int plays = PlayerManager.minigameData.freePlayCharges;
			Assert.Equal(DefManager.miniGameDataFile.maxFreeCharges, plays);
			for (int i = 0; i < plays; i++)
			{
				Assert.True(Started(0));
			}
			Assert.Equal(0, PlayerManager.minigameData.freePlayCharges);
			Assert.True(PlayerManager.minigameData.freePlayTimestampUnix > ServerManager.CurrentUnixTime);
			Assert.False(Started(0));
		}
	}
}
