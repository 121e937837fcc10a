using System;
using CALNEVEL;
using Xunit;

namespace Tests
{
	// The bosses of the Forest Temple (nodes 1502-1505: Frog, Naga, Basilisk, Birandi) and Doom Castle (nodes 2002-2005:
	// Hulk, Goblin Queen, Necro, Zaru), each met where its node's event spawns it and fought through its def's phases to
	// its defeat.
	[Collection("Game")]
	public class BossTests : IDisposable
	{
		public void Dispose()
		{
			Game.autoModeEnabled = false;
			Rules.Finish();
		}

		[Theory]
		[InlineData(1502, typeof(FrogBoss))]
		[InlineData(1503, typeof(NagaBoss))]
		[InlineData(1504, typeof(BasiliskBoss))]
		[InlineData(1505, typeof(BirandiBoss))]
		[InlineData(2002, typeof(HulkBoss))]
		[InlineData(2003, typeof(GoblinQueenBoss))]
		[InlineData(2004, typeof(NecroBoss))]
		[InlineData(2005, typeof(ZaruBoss))]
		public void BossIsMetOnItsNodeAndFoughtThroughItsPhasesToItsDefeat(int nodeId, Type handler)
		{
			MeetBoss(nodeId);
			// the player's hits are the autorun's, as the HUD's AutorunToggle sets it
			Game.autoModeEnabled = true;
			BossHandler boss = null;
			int phasesSeen = 0;
			bool defeated = GameRun.Until(() =>
			{
				boss = Game.currentBoss ?? boss;
				if (boss != null && boss.playedIntro && !boss.died)
				{
					phasesSeen |= 1 << boss.currentPhaseIndex;
				}
				return boss != null && boss.died && Game.currentBoss == null;
			}, 60f);
			Assert.True(defeated);
			Assert.IsType(handler, boss);
			Assert.Equal(7, phasesSeen);
			Assert.True(Game.player.IsAlive());
			Assert.True(PlayerManager.monsterMastery.HasKilledMonster(boss.monsterDef.id));
		}

		static void MeetBoss(int nodeId)
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.GiveXp(3000);
			ProgressRun.StartAdventure();
			Game.WarpToNode(Map.CurrentMap.GetMapNode(nodeId));
			Rules.Settle();
			Game.JumpToComponentOnNode(Game.player.onSection.currentNode, nodeId);
		}

		[Fact]
		public void BossKilledInTheFrameItsStateEndsDiesAndPaysAndLetsThePlayerWalkOn()
		{
			MeetBoss(2005);
			Assert.True(GameRun.Until(() => Game.currentBoss != null && Game.currentBoss.currentState != null));
			BossHandler boss = Game.currentBoss;
			int kills = Game.currentStats.kills;
			// the state's end leaves no state until the next tick picks one; the killing blow lands in between
			boss.EndCurrentState();
			ProgressRun.HitMonsters(monster => monster.IsBoss);
			Assert.True(GameRun.Until(() => boss.died && Game.currentBoss == null));
			Assert.Equal(kills + 1, Game.currentStats.kills);
			float y = Game.player.transform.position.y;
			Assert.True(GameRun.Until(() => Game.player.transform.position.y > y + 1f));
		}
	}
}
