// Stands in for the game's server: the calls of a run. The game rolls its LootTableData itself and asks for what it
// rolled (gear or an item of a rarity, a specific drop, a mystery chest); gear that finds no room in the inventory waits
// as the battle's loot until the loot transfer screen claims it (SaveClaimedLoot) or the rewards' gear (SaveRewardGear).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Battle
	{
		// LootItemSpecificType
		const int SPECIFIC_TOOL = 0;
		const int SPECIFIC_KEY_ITEM = 1;
		const int SPECIFIC_GEAR = 3;
		const int SPECIFIC_ITEM = 4;
		// ItemType Battle, Material, Consumable: what random item drops are made of.
		static readonly int[] DROPPED_ITEM_TYPES = { 0, 1, 2 };
		// MysteryChestRewardType
		const int MYSTERY_GOLD = 0;
		const int MYSTERY_GEAR = 1;
		const int MYSTERY_XP = 2;
		const int MYSTERY_GEMS = 3;
		// RewardType of the rewards a mystery chest holds
		static readonly int[] MYSTERY_REWARD_TYPES = { 2, 9, 5, 1, 4 };
		const int MYSTERY_CHEST = 0;

		public static void Register()
		{
			Server.authenticated["BattleService.CheckForGearDrop"] = CheckForGearDrop;
			Server.authenticated["BattleService.CheckForRandomTierItemDrop"] = CheckForRandomTierItemDrop;
			Server.authenticated["BattleService.CheckForSpecificDrop"] = CheckForSpecificDrop;
			Server.authenticated["BattleService.CheckForMysteryChestDrop"] = CheckForMysteryChestDrop;
			Server.authenticated["BattleService.OpenMysteryChest"] = OpenMysteryChest;
			Server.authenticated["BattleService.OutpostSyncRequest"] = OutpostSync;
			Server.authenticated["BattleService.SaveClaimedLoot"] = SaveClaimedLoot;
			Server.authenticated["BattleService.SyncBattleState"] = SyncBattleState;
			Server.authenticated["RewardsService.SaveRewardGear"] = SaveRewardGear;
			Server.authenticated["TrackingService.TrackEmberBonus"] = (request, player) =>
			{
				Console.WriteLine("[TrackEmberBonus] player " + player["playerId"] + ": " + request.ToString(Newtonsoft.Json.Formatting.None));
				return Play.Result(true);
			};
		}

		// Gear of the rarity rolled, at the player's level (the defs hold no level offsets, so ignoreLevelOffset changes nothing).
		static JObject CheckForGearDrop(JObject request, JObject player)
		{
			int rarity = (int?)request["rarity"] ?? 0;
			int level = Play.Level(Loot.Data(player));
			JObject gear = Loot.GearOfRarity(rarity, level);
			JObject response = Play.Result(gear != null);
			if (gear == null)
			{
				response["errorData"] = new JObject { ["error"] = true, ["gearType"] = 0, ["rarity"] = rarity, ["level"] = level };
				return response;
			}
			Loot.StoreGear(player, gear, Loot.BATTLE_GEAR);
			response["gear"] = gear;
			return response;
		}

		// One item of the rarity: a droppable item def (not disabled, shown in the inventory, a battle item, material or consumable).
		static JObject CheckForRandomTierItemDrop(JObject request, JObject player)
		{
			int rarity = (int?)request["rarity"] ?? 0;
			List<JObject> defs = Server.defs.List("ItemDefs", "itemDefs").Where(d => !((bool?)d["disabled"] ?? false) && ((bool?)d["showInInventory"] ?? true)
				&& ((int?)d["rarity"] ?? 0) == rarity && DROPPED_ITEM_TYPES.Contains((int?)d["type"] ?? 0)).ToList();
			JObject item = defs.Count == 0 ? null : Loot.AddItem(Loot.Data(player), (int)defs[Play.random.Next(defs.Count)]["id"], 1);
			JObject response = Play.Result(item != null);
			response["item"] = item;
			return response;
		}

		// A tool or key item the player already has does not drop again.
		static JObject CheckForSpecificDrop(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int type = (int?)request["specificType"] ?? -1;
			int id = (int?)request["specificId"] ?? -1;
			int count = Math.Max(1, (int?)request["specificCount"] ?? 1);
			JObject gear = null;
			bool dropped = false;
			if (type == SPECIFIC_GEAR)
			{
				gear = Play.NewGear(id, Play.Level(data));
				dropped = gear != null;
				if (dropped)
				{
					Loot.StoreGear(player, gear, Loot.BATTLE_GEAR);
				}
			}
			else if (type == SPECIFIC_TOOL)
			{
				dropped = Loot.AddTool(data, id) != null;
			}
			else if (type == SPECIFIC_KEY_ITEM)
			{
				dropped = Loot.AddKeyItem(data, id) != null;
			}
			else if (type == SPECIFIC_ITEM)
			{
				dropped = Loot.AddItem(data, id, count) != null;
			}
			JObject response = Play.Result(dropped);
			response["specificType"] = type;
			response["specificId"] = id;
			response["specificCount"] = count;
			response["areaId"] = (int?)request["areaId"] ?? -1;
			response["gear"] = gear;
			return response;
		}

		// GlobalPlayerData's mysteryChestRewards (superMysteryChestRewards for a super chest): its guaranteed gold and a
		// weighted number of weighted rewards. Plain mystery chests are limited to numChests each resetTimeHours.
		static JObject CheckForMysteryChestDrop(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int chestType = (int?)request["type"] ?? MYSTERY_CHEST;
			JObject global = Server.defs.File("GlobalPlayerData");
			JObject rewards = global[chestType == MYSTERY_CHEST ? "mysteryChestRewards" : "superMysteryChestRewards"] as JObject ?? new JObject();
			if (chestType == MYSTERY_CHEST)
			{
				JObject drops = Play.Object(data, "mysteryChestDropData");
				if (Server.Now > ((int?)drops["resetTimeUnix"] ?? 0))
				{
					drops["chestsRemaining"] = (int?)rewards["numChests"] ?? 0;
					drops["resetTimeUnix"] = Server.Now + ((int?)rewards["resetTimeHours"] ?? 24) * 3600;
				}
				if (((int?)drops["chestsRemaining"] ?? 0) <= 0)
				{
					return Play.Result(false);
				}
				drops["chestsRemaining"] = (int)drops["chestsRemaining"] - 1;
			}
			int level = Play.Level(data);
			JArray chestRewards = new JArray();
			JObject amount = Loot.Weighted(rewards["rewardAmountWeights"], "weight");
			for (int i = 0; i < ((int?)amount?["amount"] ?? 0); i++)
			{
				JObject reward = MysteryReward(Loot.Weighted(rewards["rewardWeights"], "weight"), level);
				if (reward != null)
				{
					chestRewards.Add(reward);
				}
			}
			JObject chest = new JObject
			{
				["id"] = Server.store.Next("lastMysteryChestId"), ["chestType"] = chestType,
				["guaranteedGold"] = Value(rewards["guaranteedGold"], level), ["rewards"] = chestRewards
			};
			Play.Array(data, "mysteryChests").Add(chest);
			JObject response = Play.Result(true);
			response["mysteryChest"] = chest;
			return response;
		}

		// A mystery chest the player holds gives its guaranteed gold and its rewards; the answer carries the gold balance,
		// the game knows the rest from the chest.
		static JObject OpenMysteryChest(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject chest = Play.FindIn(Play.Array(data, "mysteryChests"), "id", (long?)request["id"] ?? -1);
			if (chest == null)
			{
				return Play.Result(false);
			}
			chest.Remove();
			JObject rewardData = Loot.NewRewardData();
			Loot.Grant(player, new JObject { ["rewardType"] = Loot.REWARD_GOLD, ["amount"] = chest["guaranteedGold"] }, rewardData);
			Loot.GrantAll(player, chest["rewards"], rewardData);
			JObject response = Play.Result(true);
			response["newGoldBalance"] = data["gold"];
			return response;
		}

		static int Value(JToken value, int level)
		{
			return value == null ? 0 : Loot.Roll((int?)value["min"] ?? 0, (int?)value["max"] ?? 0, (float?)value["growth"] ?? 0f, level);
		}

		// A MysteryChestReward as the RewardDef the chest holds: gold, xp or gems of its value, gear of a weighted rarity and
		// level offset (a ServerGearInstance), or a weighted item of ReturnRewardItem amounts.
		static JObject MysteryReward(JObject entry, int level)
		{
			if (entry == null)
			{
				return null;
			}
			int type = (int?)entry["type"] ?? MYSTERY_GOLD;
			JObject reward = new JObject { ["rewardType"] = MYSTERY_REWARD_TYPES[Math.Clamp(type, 0, 4)], ["defId"] = -1, ["amount"] = 0 };
			if (type == MYSTERY_GOLD || type == MYSTERY_XP || type == MYSTERY_GEMS)
			{
				reward["amount"] = Value(entry["value"], level);
				return reward;
			}
			if (type == MYSTERY_GEAR)
			{
				JObject pick = Loot.Weighted(entry["bonusGearRewards"], "weight");
				JObject gear = pick == null ? null : Loot.GearOfRarity((int?)pick["rarity"] ?? 0, Math.Max(1, level + ((int?)pick["levelOffset"] ?? 0)));
				reward["serverGearInstance"] = gear;
				return gear != null ? reward : null;
			}
			JObject item = Loot.Weighted(entry["items"], "weight");
			if (item == null)
			{
				return null;
			}
			reward["defId"] = (int)item["itemDefId"];
			reward["amount"] = Math.Max(1, Loot.Roll((int?)item["minBaseAmount"] ?? 1, (int?)item["maxBaseAmount"] ?? 1, (float?)item["growth"] ?? 0f, level));
			return reward;
		}

		// The loot sent off from an outpost is secured: it is marked so, and kept until the loot transfer.
		static JObject OutpostSync(JObject request, JObject player)
		{
			foreach (string[] kind in new string[][] { new[] { Loot.BATTLE_GEAR, "securedGearIds" }, new[] { Loot.BATTLE_CHESTS, "securedChestIds" } })
			{
				foreach (JObject loot in Play.Array(player, kind[0]))
				{
					if ((request[kind[1]] as JArray ?? new JArray()).Any(id => (long)id == (long)loot["id"]))
					{
						loot["secured"] = true;
					}
				}
			}
			return Play.Result(true);
		}

		// The claimed gear and chests of the battle's loot go into the inventory while there is room; the rest is left behind.
		static JObject SaveClaimedLoot(JObject request, JObject player)
		{
			JObject response = Play.Result(true);
			response["newGear"] = Claim(player, Loot.BATTLE_GEAR, "gear", request["claimedGearIds"]);
			response["newChests"] = Claim(player, Loot.BATTLE_CHESTS, "chests", request["claimedChestIds"]);
			return response;
		}

		static JObject SaveRewardGear(JObject request, JObject player)
		{
			JObject response = Play.Result(true);
			response["newGear"] = Claim(player, Loot.REWARD_GEAR, "gear", request["rewardGearIds"]);
			return response;
		}

		static JArray Claim(JObject player, string pending, string field, JToken ids)
		{
			JObject data = Loot.Data(player);
			JArray claimed = new JArray();
			foreach (JObject loot in Play.Array(player, pending).Children<JObject>().ToList())
			{
				if ((ids as JArray ?? new JArray()).Any(id => (long)id == (long)loot["id"]) && Loot.GearSpace(data) > 0)
				{
					loot.Remove("secured");
					if (field == "gear")
					{
						loot["savedToInventory"] = true;
					}
					Play.Array(data, field).Add(loot);
					claimed.Add(loot);
				}
			}
			player[pending] = new JArray();
			return claimed;
		}

		// Where the run stands, as the game tells it: the class's level and xp (never back) with the skill tree's nodes the
		// level opens (the game has them with the next login), the gold carried (within the wallet) and the items used up;
		// the monsters' kills, given back at sign-in, and the furthest distance run.
		static JObject SyncBattleState(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject inst = Play.ClassInst(data, (int?)request["classDefId"] ?? -1);
			int level = (int?)request["level"] ?? 0;
			double xp = (double?)request["xp"] ?? 0;
			if (inst != null && (level > (int)inst["level"] || (level == (int)inst["level"] && xp > ((double?)inst["currentXp"] ?? 0))))
			{
				inst["level"] = level;
				inst["currentXp"] = xp;
				Loot.OpenSkillNodes(inst, new JArray(), new JArray());
				Play.RefreshDisplayData(data);
			}
			data["gold"] = Math.Clamp((long?)request["gold"] ?? (long)data["gold"], 0, Play.WalletLimit(data));
			Loot.RemoveItems(data, request["usedItems"]);
			if (request["visitedAreaIds"] is JArray visited)
			{
				data["areaData"] = new JObject { ["visitedAreaIds"] = visited };
			}
			if (request["monsterStats"] is JArray monsterStats)
			{
				data["monsterStats"] = monsterStats;
			}
			int distance = (int?)request["distance"] ?? 0;
			Social.Made(data, Social.BOARD_DISTANCE, -1, distance);
			if (distance > ((int?)data["furthestDistance"] ?? 0))
			{
				data["furthestDistance"] = distance;
			}
			return Play.Result(true);
		}
	}
}
