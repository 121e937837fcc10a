using System;
using System.Collections;
using System.Reflection;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Choose a Chest (minigame 2): its sign at node 1605, on the Archery sign's continue path, discovers it; node 1603 in
	// area 16 holds three chest props and the start.
	[Collection("Game")]
	public class ChooseChestTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static object Field(Type type, string name, object of = null)
		{
			return type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(of);
		}

		// The player touches the first closed chest.
		static void OpenAChest()
		{
			foreach (object chest in (IList)Field(typeof(ChooseChestMinigame), "_chests"))
			{
				if (!(bool)Field(chest.GetType(), "opened", chest))
				{
					GenEffect closed = (GenEffect)Field(chest.GetType(), "closed", chest);
					Minigames.Touch(Minigames.ScreenPoint(closed.transform.position), 0.05f);
					return;
				}
			}
		}

		static bool Choosing
		{
			get { return (bool)Field(typeof(ChooseChestMinigame), "_choosing"); }
		}

		[Fact]
		public void CoinsFoundEndTheRoundBombsCostHeartsAndTheEndIsKeptByTheServer()
		{
			string device = "chest-" + Guid.NewGuid().ToString("N");
			GameRun.ToGameScreen(device);
			Minigames.ToNode(1605);
			Assert.True(GameRun.Until(() => Game.currentMinigame is ChooseChestMinigame && Choosing));
			ChooseChestMinigame.ChooseChestGameInfo info = ChooseChestMinigame.info;
			int hearts = info.health;

			// the chests are opened until every coin of the round is found; the round's end is shown, then the next begins
			Assert.True(GameRun.Until(() =>
			{
				OpenAChest();
				return UI.activePopup is PopupChooseChestRoundOver;
			}));
			Assert.True(info.score >= ChooseChestMinigame.chooseChestDef.GetRoundDef(0).numCoins * ChooseChestMinigame.chooseChestDef.pointsPerCoin);
			Assert.Equal(info.score.ToCommaString(), ScreenHUD.instance.ChooseChestScoreVal_UILabel.text);
			Assert.True(GameRun.Until(() => GameRun.Tap("ContinueButton")));
			Assert.True(GameRun.Until(() => info.round == 2 && Choosing));

			// the next round's coin is hunted until a bomb costs a heart
			Assert.True(GameRun.Until(() =>
			{
				if (Choosing)
				{
					OpenAChest();
				}
				else
				{
					GameRun.Tap("ContinueButton");
				}
				return info.health < hearts;
			}));

			// quitting from the options ends the game; its score is sent
			Assert.True(GameRun.Until(() => UI.activePopup == null && GameRun.Tap("Options")));
			Assert.True(GameRun.Until(() => GameRun.Tap("QuitButton")));
			Assert.True(GameRun.Until(() => Game.currentMinigame == null && UI.activePopup == null || GameRun.Tap("OkButton") && false));
			Assert.True(info.gameOver);

			GameRun.Launch(device);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame));
			Assert.Equal(info.score, PlayerManager.minigameData.GetInst(2).highestScore);
		}
	}
}
