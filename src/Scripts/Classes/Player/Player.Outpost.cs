using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public partial class Player : Actor
	{
		const float TRUNK_ITEM_INTERVAL = 0.15f;
		const float VICTORY_STOP_DISTANCE = 0.5f;

		// The player has walked into an outpost: it walks on to the middle of it and waits there until told to leave.
		public void EnterOutpost()
		{
			reachedOutpostCenter = false;
			leavingOutpost = false;

			if (OnOutpostArrival != null)
			{
				OnOutpostArrival(onSection.currentNode);
			}

			float distanceToCenter = onSection.LengthOfCenterLanePath() * 0.5f - distanceOnSection;
			StopWalking(distanceToCenter, OutpostCentered);
		}

		// A quit stops the player at once, short of the middle: the run is over, so the outpost doesn't open (its
		// blessings).
		void OutpostCentered()
		{
			reachedOutpostCenter = true;
			if (OnOutpostAtCenter != null && Game.state != GameState.Quitting)
			{
				OnOutpostAtCenter(true);
			}
		}

		// The server has stored the loot sent off from the outpost: it can no longer be lost.
		public void OnOutpostSyncResponse(string jsonData)
		{
			Game.currentStats.unsecuredLoot.Clear();
			if (ScreenHUD.instance != null)
			{
				ScreenHUD.instance.RefreshLootCounter();
			}
		}

		// A trunk next to the road has opened: the gear and chests collected so far go into it and are secured.
		public void OnNearbyTrunkOpen(Trunk trunk)
		{
			GameStats gameStats = Game.currentStats;
			List<long> gear = new List<long>();
			List<long> chests = new List<long>();

			for (int i = gameStats.collectedLoot.Count - 1; i >= 0; i--)
			{
				ILootDrop lootDrop = gameStats.collectedLoot[i];
				if (lootDrop is GearInstance)
				{
					gear.Add((lootDrop as GearInstance).id);
				}
				else if (lootDrop is ChestInst)
				{
					chests.Add((lootDrop as ChestInst).id);
				}
				else
				{
					continue;
				}
				gameStats.collectedLoot.RemoveAt(i);
			}

			int count = gear.Count + chests.Count;
			trunk.totalIncomingGear = count;
			trunk.totalSecured += count;
			gameStats.numSecuredLoot += count;

			if (count == 0)
			{
				trunk.Close();
				return;
			}

			for (int i = 0; i < count; i++)
			{
				Game.DelayedFunction(trunk.ItemEntered, i * TRUNK_ITEM_INTERVAL);
			}
			Game.DelayedFunction(trunk.Close, count * TRUNK_ITEM_INTERVAL);

			var request = new OutpostSyncRequest()
			{
				function = "BattleService.OutpostSyncRequest",
				securedGearIds = gear.ToArray(),
				securedChestIds = chests.ToArray()
			};
			ServerManager.SendRequest(request, OnOutpostSyncResponse, null);

			if (ScreenHUD.instance != null)
			{
				ScreenHUD.instance.RefreshLootCounter();
			}
		}

		// The player has chosen to fish at the nook of this node.
		public void MadeFishingChoice(FishNookDef fishNookDef)
		{
			Game.StartCR(FishingManager.EnteringFishingNook(fishNookDef));
		}

		// The dungeon is cleared: the player stops and cheers.
		public IEnumerator DungeonVictoryCR()
		{
			bool stopped = false;
			StopWalking(VICTORY_STOP_DISTANCE, () => stopped = true);
			while (!stopped && inStopWalkingCR)
			{
				yield return null;
			}

			bool cheered = false;
			PlayAnimForTime(Game.def.bossKillPlayerCheerTime, ANIM_cheer, () => cheered = true);
			while (!cheered)
			{
				yield return null;
			}
		}
	}
}
