using System;
using System.Linq;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Dungeon 7, the Goblin Fortress (area 7: nodes 701, 702 with the heart boss and the dungeon's end; DungeonDefs: level
	// 3 needed and 30 minutes between plays, neither for one found on the road).
	[Collection("Game")]
	public class DungeonTests : IDisposable
	{
		public void Dispose()
		{
			Game.autoModeEnabled = false;
			Rules.Finish();
		}

		static JObject ServerDungeon()
		{
			return Play.FindIn(Play.Array((JObject)ProgressRun.ServerData()["dungeonData"], "dungeonInsts"), "dungeonDefId", 7);
		}

		static void TapRoot(Obstacle root)
		{
			if (root != null && !root.dead && !root.hiding && root.curHeath > 0)
			{
				Minigames.Touch(Minigames.ScreenPoint(root.transform.position), 0.05f);
			}
		}

		[Fact]
		public void DungeonFoundOnTheRoadIsPlayedFromTheDungeonsScreenToItsEndAndTimed()
		{
			ProgressRun.ToGameScreenClear();
			// found on the road by a new player, below its level: it starts there as a dungeon all the same (the road leads
			// into it), and the run is left
			ProgressRun.StartAdventure();
			Game.WarpToNode(Map.CurrentMap.GetMapNode(701));
			Assert.True(GameRun.Until(() => Game.InDungeon));
			ProgressRun.QuitRun();

			ProgressRun.GiveXp(100 + 150);
			Assert.Equal(3, PlayerManager.PlayerLevel);
			// a slower clear (10:00) held before this one
			PlayerManager.dungeonData.GetInst(7).fastestTimeMiliseconds = 600000;
			ServerDungeon()["fastestTimeMiliseconds"] = 600000;
			Assert.True(GameRun.Until(() => GameRun.Tap("Dungeons")));
			Assert.True(GameRun.Until(() => !ScreenGame.inTransition && GameRun.Tap("Dungeon", 1)));
			Assert.True(GameRun.Until(() => Game.InDungeon && Game.state == GameState.Playing));
			Assert.Equal(StartGameEntryPoint.DungeonScreen, Game.currentStartGameParams.entryPoint);
			Assert.Equal(701, Game.player.onSection.currentNode.id);
			Assert.True(Game.player.HasStatusEffect(StatusEffectType.PowerLevel));
			Assert.Equal(2, (int)ServerDungeon()["attempts"]);
			// the HUD's clock shows its time in minutes and seconds
			Assert.True(GameRun.Until(() => ScreenHUD.instance.CurDungeonTime_UILabel.text == "00:02"));

			// the road to the boss and past it to the end, the run's clock going: the monsters of the road and the boss's
			// waves brought down, the heart boss's roots tapped as they come up (it falls only to hits on its roots, after its
			// mandora and treant waves, in its last phase)
			Game.JumpToComponentOnNode(Game.player.onSection.currentNode, 17);
			HeartBoss.LifeCycle reached = HeartBoss.LifeCycle.START;
			bool done = GameRun.Until(() =>
			{
				HeartBoss boss = Game.currentBoss as HeartBoss;
				ProgressRun.HitMonsters(m => boss == null || m != boss.monster);
				if (boss != null && boss.playedIntro)
				{
					TapRoot(boss.root1);
					TapRoot(boss.root2);
					reached = boss.lifeCycle;
				}
				return UI.activeScreen is ScreenDungeonComplete;
			}, 120f);
			Assert.True(done);
			Assert.Equal(HeartBoss.LifeCycle.PHASE_3, reached);
			Rules.Settle();
			DungeonInst inst = PlayerManager.dungeonData.GetInst(7);
			Assert.Equal(1, inst.completedTimes);
			Assert.InRange(inst.fastestTimeMiliseconds, 10000, 599999);
			Assert.Equal(inst.fastestTimeMiliseconds, (long)ServerDungeon()["fastestTimeMiliseconds"]);
			Assert.Equal(1, (int)ServerDungeon()["completedTimes"]);
			Assert.Null(Game.currentDungeon);
			Assert.False(Game.player.HasStatusEffect(StatusEffectType.PowerLevel));

			// Continue comes back to the dungeons; on its wait the dungeon is refused, and the wait shown with its gems to play
			// now
			ProgressRun.ContinueToGameScreen();
			string best = TimeSpan.FromMilliseconds(inst.fastestTimeMiliseconds).ToHMSTimeLeftString();
			Assert.True(GameRun.Until(() => EngineLoop.SceneObjects().Any(go => go.name == "Info" && go.activeInHierarchy && go.GetComponent<UILabel>().text == best)));
			Assert.Equal(-100f, EngineLoop.SceneObjects().First(go => go.name == "Info" && go.activeInHierarchy && go.GetComponent<UILabel>().text == best).transform.parent.localPosition.x);
			// its Back goes to the battle page, and so does the phone's back
			GameObject adventure = InnerScreenBattle.instance.Adventure_T.gameObject;
			Assert.True(GameRun.Until(() => !ScreenGame.inTransition && GameRun.Tap("Back")));
			Assert.True(GameRun.Until(() => !ScreenGame.inTransition && Host.TakesClicks(adventure)));
			Assert.True(GameRun.Tap("Dungeons"));
			Assert.True(GameRun.Until(() => !ScreenGame.inTransition && !Host.TakesClicks(adventure)));
			Input.PressKey(KeyCode.Escape);
			Assert.True(GameRun.Until(() => !ScreenGame.inTransition && Host.TakesClicks(adventure)));
			Assert.True(GameRun.Tap("Dungeons"));
			Assert.True(GameRun.Until(() => !ScreenGame.inTransition && GameRun.Tap("Dungeon", 1)));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm && UI.activePopup.state == UIBase.State.Active));
			int cost = DefManager.dungeonsDefFile.GemCost;
			Assert.InRange(cost, 17, 18);
			ProgressRun.ServerData()["gems"] = 20;
			PlayerManager.SetGemsFromServer(20);
			Assert.True(GameRun.Tap("YesButton"));
			Assert.True(GameRun.Until(() => Game.InDungeon && Game.state == GameState.Playing));
			Assert.Equal(20 - cost, (long)ProgressRun.ServerData()["gems"]);
			Assert.Equal(3, (int)ServerDungeon()["attempts"]);
		}

		// The dungeon holds a strong player's power (their level, their gear's) to its level while it's played; a run left
		// in it gives it back.
		[Fact]
		public void StatsAfterARunLeftInADungeonAreThePlayersOwn()
		{
			// the inventory's ATK
			Func<float> atk = () => Game.player.GetCurrentPlayerAttributes().GetAttributeValue((Attrib)DisplayAttrib.ATK);
			ProgressRun.ToGameScreenClear();
			ProgressRun.GiveXp(3000);
			Game.player.WeaponInst.level = 20;
			Game.player.RefreshAttributes();
			float own = atk();
			ProgressRun.StartAdventure();
			Game.WarpToNode(Map.CurrentMap.GetMapNode(701));
			Assert.True(GameRun.Until(() => Game.InDungeon));
			Assert.True(atk() < own);
			ProgressRun.QuitRun();
			Assert.Equal(own, atk());
		}

		[Fact]
		public void DungeonStartsOnlyAtItsLevelAndOnceAWaitUnlessFoundOnTheRoad()
		{
			Rules.NewPlayer();
			bool? discovered = null;
			PlayerManager.DiscoverDungeon(DungeonId.GoblinFortress, ok => discovered = ok);
			Rules.Wait(() => discovered != null);
			Assert.True(discovered);

			bool? started = null;
			Action<bool> answer = ok => started = ok;
			PlayerManager.StartDungeon(DungeonId.GoblinFortress, false, answer);
			Rules.Wait(() => started != null);
			Assert.False(started);
			Assert.Equal(0, PlayerManager.dungeonData.freePlayTimestampUnix);

			ProgressRun.GiveXp(100 + 150);
			started = null;
			PlayerManager.StartDungeon(DungeonId.GoblinFortress, false, answer);
			Rules.Wait(() => started != null);
			Assert.True(started);
			int waitEnds = ServerManager.CurrentUnixTime + 30 * 60;
			Assert.InRange(PlayerManager.dungeonData.freePlayTimestampUnix, waitEnds - 60, waitEnds);

			started = null;
			PlayerManager.StartDungeon(DungeonId.GoblinFortress, false, answer);
			Rules.Wait(() => started != null);
			Assert.False(started);

			started = null;
			PlayerManager.StartDungeon(DungeonId.GoblinFortress, true, answer);
			Rules.Wait(() => started != null);
			Assert.True(started);
			Assert.Equal(2, (int)ServerDungeon()["attempts"]);
		}
	}
}
