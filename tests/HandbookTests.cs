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
			monster.TakeDamage(new DamageData { amount = 1, source = Game.player });
			CmpHpBar bar = monster.hpBar;
			ProgressRun.HitMonsters(m => m == monster);
			int monsterId = monster.monsterDef.id;
			Assert.True(GameRun.Until(() => PlayerManager.monsterMastery.GetKillCount(monsterId) > 0));
			// the killed monster's health bar leaves the screen
			Assert.True(GameRun.Until(() => !bar.gameObject.activeSelf));
			long kills = PlayerManager.monsterMastery.GetKillCount(monsterId);
			ProgressRun.QuitRun();

			GameRun.Relaunch();
			ProgressRun.BackOnGameScreen();
			Assert.Equal(kills, PlayerManager.monsterMastery.GetKillCount(monsterId));
			// the first tap on the tab opens the book
			Assert.True(GameRun.Tap("HandbookTab"));
			Assert.Equal(InnerScreenType.InnerScreenBook, ScreenGame.selectedInnerScreenType);
			Assert.True(GameRun.Tap("TabBeastiary"));
			// its pages scroll in their own view, the book stays in the middle of the screen
			GameRun.Frames(1f);
			Assert.InRange(UI.camera.WorldToViewportPoint(InnerScreenBook.instance.transform.position).x, 0.45f, 0.55f);
			GameRun.Tap(InnerScreenBook.instance.beastSlots.First(s => s.monsterDef.id == monsterId).Bg_TinyButton.gameObject);
			Assert.Equal(kills.ToString(), InnerScreenBook.instance.Beastiary_MonsterKillsVal_UILabel.text);
			Assert.Equal(monster.monsterDef.FoundIn, InnerScreenBook.instance.Beastiary_FoundInVal_UILabel.text);
			// another tab hides the beastiary's texts
			Assert.True(GameRun.Tap("TabKeyItems"));
			Assert.False(InnerScreenBook.instance.Beastiary_MonsterKillsVal_T.gameObject.activeInHierarchy);
		}
	}
}
