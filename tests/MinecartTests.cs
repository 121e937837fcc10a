using System;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Minecart Madness (minigame 1, area 19): the sign at node 1901 discovers it, node 1902 puts the player in the cart,
	// the track loops 1903 -> 1904 with emeralds in the right lane of 1903.
	[Collection("Game")]
	public class MinecartTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		[Fact]
		public void RunWithALaneChangeAndAJumpScoresTheEmeraldsAndItsEndIsKeptByTheServer()
		{
			string device = "minecart-" + Guid.NewGuid().ToString("N");
			GameRun.ToGameScreen(device);
			Minigames.ToNode(1901);
			Assert.True(GameRun.Until(() => Game.currentMinigame is MinecartMadness && MinecartMadness.info.initialized));
			MinecartMadness.Minecart cart = MinecartMadness.minecart;

			// past the entrance a swipe right (as the touch input calls it) takes the cart to the emeralds' lane
			Assert.False(Game.player.MoveRightOneLane());
			Assert.True(GameRun.Until(() => MinecartMadness.info.canSwapLane));
			Assert.True(Game.player.MoveRightOneLane());
			Assert.True(GameRun.Until(() => cart.currentLane == LanePosition.RightLane));
			Assert.True(GameRun.Until(() => MinecartMadness.info.comboTick == 3));
			Assert.True(MinecartMadness.info.currentScore > 3 * MinecartMadness.mmDef.pointsPerEmerald);

			// a held touch charges the jump, its release jumps, and the cart lands again
			Input.SetMouse(true, new Vector3(Screen.width / 2, Screen.height / 2, 0f));
			GameRun.Frames(0.4f);
			Assert.True(MinecartMadness.info.jumpHoldPercent > 0f);
			Input.SetMouse(false, new Vector3(Screen.width / 2, Screen.height / 2, 0f));
			Assert.True(GameRun.Until(() => cart.airborne));
			Assert.True(GameRun.Until(() => !cart.airborne));

			// quitting from the options wrecks the cart and ends the run, back to the game screen
			ProgressRun.QuitRun();
			Assert.Equal(MinecartMadness.Minecart.CartState.Dead, cart.state);
			int score = (int)MinecartMadness.info.currentScore;

			// the minigames screen leads to its sign, where the player enters it again for the next free play
			Assert.True(GameRun.Until(() => GameRun.Tap("MiniGames")));
			Assert.True(GameRun.Until(() => GameRun.Tap("MiniGame")));
			Assert.True(GameRun.Until(() => GameRun.Tap("EnterButton")));
			Assert.True(GameRun.Until(() => MinecartMadness.minecart != cart && MinecartMadness.info.initialized));
			Assert.Equal(1, PlayerManager.minigameData.freePlayCharges);

			GameRun.Launch(device);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame));
			Assert.Equal(score, PlayerManager.minigameData.GetInst(1).highestScore);
		}

		// found, the Tracks' sign stands where its node (1901) is the map's current one, whose links Continue and Enter take
		[Fact]
		public void FoundTracksSignByTheForksRightWayWalksOnToNode505OrEntersTheRide()
		{
			GameRun.ToGameScreen();
			bool found = false;
			PlayerManager.DiscoverMinigame(1, success => found = success);
			Rules.Wait(() => found);
			Minigames.ToNode(1803);
			Assert.True(GameRun.Until(() => GameRun.Tap("RightButton")));
			Assert.True(GameRun.Until(() => GameRun.Tap("ContinueButton")));
			Assert.True(GameRun.Until(() => Game.player.onSection?.currentNode.id == 505));
			Game.WarpToNode(Map.CurrentMap.GetMapNode(1803));
			Assert.True(GameRun.Until(() => GameRun.Tap("RightButton")));
			Assert.True(GameRun.Until(() => GameRun.Tap("EnterButton")));
			Assert.True(GameRun.Until(() => Game.currentMinigame is MinecartMadness && MinecartMadness.info.initialized));
		}
	}
}
