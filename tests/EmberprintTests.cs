using System;
using CALNEVEL;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The emberprint station of the outpost (node 504): the HUD's outpost buttons, the bonuses sub screen, the print the
	// server keeps and the next adventure's start.
	[Collection("Game")]
	public class EmberprintTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		// From node 503 the player walks into the outpost and stops at its middle (or is still slowing down to it); the
		// road's monsters fall on the way.
		static void WalkIntoTheOutpost(bool toItsMiddle = true)
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.StartAdventure();
			Game.WarpToNode(Map.CurrentMap.GetMapNode(503));
			Assert.True(GameRun.Until(() =>
			{
				ProgressRun.HitMonsters(m => true);
				return Game.player.InOutpost && (toItsMiddle ? Game.player.reachedOutpostCenter : Game.player.inStopWalkingCR);
			}));
			Assert.Equal(504, Game.player.onSection.currentNode.id);
		}

		[Fact]
		public void EmberprintMadeAtTheOutpostStartsTheNextAdventureThere()
		{
			WalkIntoTheOutpost();
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenEmberprint && UI.activeSubscreen.state == UIBase.State.Active));
			Assert.True(GameRun.Tap("ContinueButton"));
			// the station's bonus (one of the normal ones: StrUp or HPRegen) is the player's
			Assert.True(GameRun.Until(() => UI.activeSubscreen == null));
			Assert.True(Game.player.HasStatusEffect(StatusEffectType.StrUp) || Game.player.HasStatusEffect(StatusEffectType.HPRegen));

			Assert.True(GameRun.Tap("OutpostQuit"));
			ProgressRun.ContinueToGameScreen();
			Assert.Equal(504, PlayerManager.emberPrint.startingNodeId);
			Assert.Equal(504, (int)ProgressRun.ServerData()["emberPrint"]["startingNodeId"]);

			ProgressRun.StartAdventure();
			Assert.Equal(504, Game.player.onSection.currentNode.id);
		}

		[Fact]
		public void OutpostLeftWithoutSavingKeepsNoPrintAndTheRoadGoesOn()
		{
			WalkIntoTheOutpost();
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenEmberprint && GameRun.Tap("ContinueButton")));
			// Mixy's shop, opened by a touch on her and left, gives the outpost's buttons back
			Clickable mixy = null;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				Clickable c = go.GetComponent<Clickable>();
				mixy = c != null && go.activeInHierarchy && c.currentNodeCmp.clickType == ClickableNC.ClickableType.Mixy ? c : mixy;
			}
			Assert.True(GameRun.Until(() => UI.activeSubscreen == null));
			Minigames.Touch(Minigames.ScreenPoint(mixy.Renderer_SpriteRenderer.bounds.center), 0.05f);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenShop && UI.activeScreen.state == UIBase.State.Active && GameRun.Tap("Exit")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenHUD));
			GameRun.Frames(1f);
			Assert.True(GameRun.Tap("OutpostSkipSave"));
			Assert.True(GameRun.Until(() => Game.player.onSection.currentNode.id == 505));
			Assert.Null(PlayerManager.emberPrint);
			Assert.Equal(-1, (int)ProgressRun.ServerData()["emberPrint"]["startingNodeId"]);
		}

		[Fact]
		public void RunLeftWhileTheBlessingsShowTakesThemAway()
		{
			WalkIntoTheOutpost();
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenEmberprint && UI.activeSubscreen.state == UIBase.State.Active));
			Assert.True(GameRun.Tap("Options"));
			Assert.True(GameRun.Until(() => GameRun.Tap("QuitButton")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenBattleOver));
			Assert.Null(UI.activeSubscreen);
		}

		[Fact]
		public void RunLeftAsThePlayerWalksIntoTheOutpostShowsNoBlessings()
		{
			WalkIntoTheOutpost(false);
			Assert.True(GameRun.Tap("Options"));
			GameRun.Frames(1f);
			Assert.True(GameRun.Tap("QuitButton"));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenBattleOver));
			GameRun.Frames(1f);
			Assert.Null(UI.activeSubscreen);
		}
	}
}
