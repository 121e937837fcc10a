using System;
using System.Linq;
using CALNEVEL;
using Xunit;

namespace Tests
{
	// The handbook's beastiary: the monsters the player has killed, sent with the run's sync and given back at sign-in.
	[Collection("Game")]
	public class HandbookTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		[Fact]
		public void BeastiaryShowsTheKillsOfTheRunsBeforeARestart()
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.StartAdventure();
			Assert.True(GameRun.Until(() => Game.ActiveMonsters.Any(m => m.IsAlive()), 120f));
			Monster monster = Game.ActiveMonsters.First(m => m.IsAlive());
			ProgressRun.HitMonsters(m => m == monster);
			int monsterId = monster.monsterDef.id;
			Assert.True(GameRun.Until(() => PlayerManager.monsterMastery.GetKillCount(monsterId) > 0));
			long kills = PlayerManager.monsterMastery.GetKillCount(monsterId);
			ProgressRun.QuitRun();

			GameRun.Relaunch();
			ProgressRun.BackOnGameScreen();
			Assert.Equal(kills, PlayerManager.monsterMastery.GetKillCount(monsterId));
			// the first tap on the tab opens the book
			Assert.True(GameRun.Tap("HandbookTab"));
			Assert.Equal(InnerScreenType.InnerScreenBook, ScreenGame.selectedInnerScreenType);
			Assert.True(GameRun.Tap("TabBeastiary"));
			GameRun.Tap(InnerScreenBook.instance.beastSlots.First(s => s.monsterDef.id == monsterId).Bg_TinyButton.gameObject);
			Assert.Equal(kills.ToString(), InnerScreenBook.instance.Beastiary_MonsterKillsVal_UILabel.text);
			Assert.Equal(monster.monsterDef.FoundIn, InnerScreenBook.instance.Beastiary_FoundInVal_UILabel.text);
			// another tab hides the beastiary's texts
			Assert.True(GameRun.Tap("TabKeyItems"));
			Assert.False(InnerScreenBook.instance.Beastiary_MonsterKillsVal_T.gameObject.activeInHierarchy);
		}
	}
}
