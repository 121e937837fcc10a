using System;
using UnityEngine;

namespace CALNEVEL
{
	public static class Rushes
	{
		public static RushDef currentActiveRush;
		public static PlayerRushInst playerRushInstance;
		public static bool endingRush;

		public static RushDef ActiveRush()
		{
			currentActiveRush = null;
			RushDef[] rushDefs = DefManager.rushDefFile.rushDefs;
			for (int i = 0; i < rushDefs.Length; i++)
			{
				if (rushDefs[i].timeSpan.IsActive)
				{
					currentActiveRush = rushDefs[i];
					break;
				}
			}

			if (currentActiveRush == null)
			{
				playerRushInstance = null;
			}
			else if (playerRushInstance == null || playerRushInstance.rushId != currentActiveRush.rushId)
			{
				playerRushInstance = new PlayerRushInst { rushId = currentActiveRush.rushId };
			}
			return currentActiveRush;
		}

		public static void PayToStartRush(Action<bool> onFinished)
		{
			PayToStartRushRequest request = new PayToStartRushRequest
			{
				function = "RushService.PayToStartRush",
				rushId = (int)currentActiveRush.rushId,
				gemCost = playerRushInstance.GemCost
			};

			ServerManager.SendRequest(request, (string json) =>
			{
				PayToStartRushResponse response = JsonUtility.FromJson<PayToStartRushResponse>(json);
				if (response.success)
				{
					PlayerManager.SetGemsFromServer(response.newGemBalance);
					playerRushInstance.freePlayTimeStampUnix = response.freePlayTimestampUnix;
				}
				onFinished.SafeInvoke(response.success);
			}, (string error) => onFinished.SafeInvoke(false));
		}

		public static void EndRush(bool completed, bool died = false, bool quit = false, NodeComponent endNode = null)
		{
			if (endingRush || playerRushInstance == null || currentActiveRush == null)
			{
				return;
			}
			endingRush = true;

			PlayerRushInst rushInst = playerRushInstance;
			rushInst.freePlayTimeStampUnix = ServerManager.CurrentUnixTime + currentActiveRush.minuteCooldown * 60;

			EndRushRequest request = new EndRushRequest
			{
				function = "RushService.EndRush",
				rushId = (int)rushInst.rushId,
				completed = completed,
				monsterKills = rushInst.monsterKills,
				bossKills = rushInst.bossKills,
				runTimeInMiliseconds = (int)(rushInst.currentRunTime * 1000f)
			};
			ServerManager.SendRequest(request, (string json) =>
			{
				EndRushResponse response = JsonUtility.FromJson<EndRushResponse>(json);
				if (response.success)
				{
					rushInst.freePlayTimeStampUnix = response.freePlayTimestampUnix;
					Game.HandleRewards(response.rewardData);
				}
				endingRush = false;
			});

			rushInst.monsterKills = 0;
			rushInst.bossKills = 0;

			if (completed)
			{
				Game.playerCanUseInput = false;
				Game.player.StopWalking(1f, () => Game.EndGame(BattleSessionEndType.RushComplete));
			}
			else if (died)
			{
				Game.EndGame(BattleSessionEndType.Death);
			}
			else if (quit)
			{
				Game.state = GameState.Quitting;
				Game.player.StopWalking(0f, () => Game.StartCR(Game.VoluntaryExitCR(false)));
			}
		}
	}
}
