using System;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Rush 13 (RushDefs: on every week, a 30 minute wait after each run, 0.01 gem a second to skip it), entered from the
	// dungeons side screen of the game screen through its sub screen.
	[Collection("Game")]
	public class RushTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static SubScreenRush OpenRush()
		{
			Assert.True(GameRun.Until(() => GameRun.Tap("Dungeons")));
			Assert.True(GameRun.Until(() => GameRun.Tap("Rush")));
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenRush && UI.activeSubscreen.state == UIBase.State.Active));
			return (SubScreenRush)UI.activeSubscreen;
		}

		static JObject ServerRush()
		{
			return (JObject)ProgressRun.ServerPlayer()["rushes"]["13"];
		}

		// The gear of the rush's rushRewardGear among the gear def ids given.
		static int RewardGearCount(IEnumerable<int> gearDefIds)
		{
			return gearDefIds.Count(id => id == 21 || id == 31 || id == 2);
		}

		static IEnumerable<int> ServerGear()
		{
			return Play.Array(ProgressRun.ServerData(), "gear").Select(g => (int)g["gearDefId"]);
		}

		[Fact]
		public void RushRunsFromItsSubScreenToItsEndAndItsWaitBegins()
		{
			ProgressRun.ToGameScreenClear();
			int rewardGear = RewardGearCount(ServerGear());
			OpenRush();
			Assert.True(GameRun.Tap("Play"));
			Assert.True(GameRun.Until(() => Game.InRush && Game.state == GameState.Playing));
			Assert.Equal(1301, Game.player.onSection.currentNode.id);

			// the road of area 13 to its end, where the rush ends and the run with it
			Assert.True(GameRun.Until(() =>
			{
				ProgressRun.HitMonsters(m => true);
				return UI.activeScreen is ScreenBattleOver;
			}));
			Rules.Settle();
			PlayerRushInst rush = Rushes.playerRushInstance;
			int waitEnds = ServerManager.CurrentUnixTime + 30 * 60;
			Assert.InRange(rush.freePlayTimeStampUnix, waitEnds - 60, waitEnds);
			JObject server = ServerRush();
			Assert.Equal(1, (int)server["completedTimes"]);
			Assert.Equal(rush.freePlayTimeStampUnix, (int)server["freePlayTimeStampUnix"]);
			// the time on the road, as the frames ran it
			Assert.InRange((int)server["fastestTimeMiliseconds"], 15000, (int)(rush.currentRunTime * 1000f));
			// one of its reward gear, on the server and with the player
			Assert.Equal(rewardGear + 1, RewardGearCount(ServerGear()));
			Assert.Equal(rewardGear + 1, RewardGearCount(PlayerManager.GetAllGear().Select(g => g.gearDefId)));

			// after a restart, the rush still waits: it can only be paid for
			GameRun.Relaunch();
			ProgressRun.BackOnGameScreen();
			SubScreenRush screen = OpenRush();
			Assert.False(screen.Play_T.gameObject.activeSelf);
			Assert.True(screen.Pay_T.gameObject.activeSelf);
		}

		[Fact]
		public void PayingSkipsTheWaitOnlyWithTheGemsForIt()
		{
			ProgressRun.ToGameScreenClear();
			Rushes.ActiveRush();
			Rushes.playerRushInstance.freePlayTimeStampUnix = ServerManager.CurrentUnixTime + 1000;
			Play.Object(ProgressRun.ServerPlayer(), "rushes")["13"] = new JObject { ["rushId"] = 13, ["freePlayTimeStampUnix"] = Rushes.playerRushInstance.freePlayTimeStampUnix };
			long gems = 50;
			int cost = Rushes.playerRushInstance.GemCost;
			Assert.Equal(10, cost);

			ProgressRun.ServerData()["gems"] = cost - 1;
			PlayerManager.SetGemsFromServer(cost - 1);
			// a run begun on the wait is refused at its end
			EndRushResponse refused = null;
			ServerManager.SendRequest(new EndRushRequest { function = "RushService.EndRush", rushId = 13, completed = true }, json => refused = JsonUtility.FromJson<EndRushResponse>(json));
			Rules.Wait(() => refused != null);
			Assert.False(refused.success);
			OpenRush();
			Assert.True(GameRun.Tap("Pay"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm));
			Assert.False(Game.InRush);

			ProgressRun.ServerData()["gems"] = gems;
			PlayerManager.SetGemsFromServer(gems);
			Assert.True(GameRun.Tap("NoButton"));
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			Assert.True(GameRun.Tap("Pay"));
			Assert.True(GameRun.Until(() => Game.InRush && Game.state == GameState.Playing));
			Assert.Equal(gems - cost, PlayerManager.Gems);
			Assert.Equal(gems - cost, (long)ProgressRun.ServerData()["gems"]);
			Assert.True(ServerRush()["freePlayTimeStampUnix"].Value<int>() <= ServerManager.CurrentUnixTime);
		}
	}
}
