// Stands in for the game's server: the PlayerService calls on the player's own things (buying more of an item, the
// upgrades of tools, abilities and gear, selling gear, key items, achievements, the emberprint, revives, inventory rows),
// with the prices the defs and the game's own cost code give.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class PlayerCalls
	{
		const int UPGRADE_TOOL = 0;
		const int CURRENCY_GOLD = 0;
		const int CURRENCY_GEM = 1;
		// GearInventoryType.Inventory; the others are loot not yet claimed.
		const int GEAR_IN_INVENTORY = 0;
		// The phoenix plume ScreenHUD revives with (item def 18 in the game's code).
		const int REVIVE_ITEM_DEF_ID = 18;

		public static void Register()
		{
			Server.authenticated["PlayerService.BuyMoreItem"] = BuyMoreItem;
			Server.authenticated["PlayerService.UpgradeRequest"] = Upgrade;
			Server.authenticated["PlayerService.UpgradeGear"] = UpgradeGear;
			Server.authenticated["PlayerService.SellGear"] = SellGear;
			Server.authenticated["PlayerService.SwitchStatusOnKeyItem"] = SwitchStatusOnKeyItem;
			Server.authenticated["PlayerService.ClaimAchievementLevel"] = ClaimAchievementLevel;
			Server.authenticated["PlayerService.CreateEmberprint"] = CreateEmberprint;
			Server.authenticated["PlayerService.UseReviveGems"] = UseReviveGems;
			Server.authenticated["PlayerService.UseReviveItem"] = UseReviveItem;
			Server.authenticated["PlayerService.PurchaseGearInventoryRow"] = PurchaseGearInventoryRow;
			Server.authenticated["PlayerService.PurchaseMissingGold"] = PurchaseMissingGold;
			Server.authenticated["PlayerService.ChangeDisplayName"] = ChangeDisplayName;
		}

		static bool PayIn(JObject data, int currencyType, long cost)
		{
			return (currencyType == CURRENCY_GOLD || currencyType == CURRENCY_GEM) && Play.Pay(data, cost, currencyType == CURRENCY_GEM);
		}

		static JObject Balances(JObject response, JObject data, string gold, string gems)
		{
			response[gold] = data["gold"];
			response[gems] = data["gems"];
			return response;
		}

		// One more of an item the player has, at its def's cost, up to its maxQuantity.
		static JObject BuyMoreItem(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int itemDefId = (int?)request["itemDefId"] ?? -1;
			JObject def = Server.defs.Find("ItemDefs", "itemDefs", "id", itemDefId);
			if (def == null || Loot.ItemCount(data, itemDefId) <= 0 || Loot.ItemCount(data, itemDefId) >= ((int?)def["maxQuantity"] ?? 0)
				|| !PayIn(data, (int?)def["currencyType"] ?? CURRENCY_GOLD, (int?)def["cost"] ?? 0))
			{
				return Play.Result(false);
			}
			JObject response = Balances(Play.Result(true), data, "newGoldBalance", "newGemBalance");
			response["itemInst"] = Loot.AddItem(data, itemDefId, 1);
			return response;
		}

		// The next level of a tool (ToolDef.upgradeData, up to ToolDefs' maxToolLevel) or of an ability of the current class
		// (its AvailableAbilityDef.upgradeData, up to AbilityDefs' maxAbilityLevel): the UpgradeLevelDef of the current
		// level gives the player level needed, the price and the materials used up.
		static JObject Upgrade(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int defId = (int?)request["defId"] ?? -1;
			JObject inst;
			JObject upgradeDef;
			int maxLevel;
			if (((int?)request["upgradeType"] ?? 0) == UPGRADE_TOOL)
			{
				inst = Play.FindIn(Play.Array(data, "tools"), "toolDefId", defId);
				upgradeDef = Server.defs.Find("ToolDefs", "toolDefs", "id", defId)?["upgradeData"] as JObject;
				maxLevel = (int?)Server.defs.File("ToolDefs")["maxToolLevel"] ?? 99;
			}
			else
			{
				int classId = (int)data["currentClass"];
				inst = Play.FindIn(Play.Array(Loot.CurrentClass(data), "abilities"), "abilityDefId", defId);
				JObject classAbilities = Server.defs.Find("AbilityDefs", "classAbilities", "classDefId", classId);
				upgradeDef = Loot.Each(classAbilities?["availableAbilities"])
					.FirstOrDefault(a => (int)a["abilityDefId"] == defId)?["upgradeData"] as JObject;
				maxLevel = (int?)Server.defs.File("AbilityDefs")["maxAbilityLevel"] ?? int.MaxValue;
			}
			int level = inst != null ? (int?)inst["level"] ?? 1 : 0;
			JObject levelDef = Loot.Each(upgradeDef?["levels"]).FirstOrDefault(l => (int?)l["level"] == level);
			if (inst == null || levelDef == null || level >= maxLevel || Play.Level(data) < ((int?)levelDef["requiredPlayerLevel"] ?? 0)
				|| !Loot.HasItems(data, levelDef["materials"]) || !PayIn(data, (int?)levelDef["currencyType"] ?? CURRENCY_GOLD, (int?)levelDef["cost"] ?? 0))
			{
				return Play.Result(false);
			}
			Loot.RemoveItems(data, levelDef["materials"]);
			inst["level"] = level + 1;
			if (inst["xp"] != null)
			{
				inst["xp"] = 0;
			}
			return Balances(Play.Result(true), data, "goldBalance", "gemBalance");
		}

		// GearInstance.CanUpgrade and GetUpgradeGoldCost: a level more for the gear's gold worth times gearUpgradeCostMult.
		static JObject UpgradeGear(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject gear = Play.FindIn(Play.Array(data, "gear"), "id", (long?)request["gearId"] ?? -1);
			JObject values = Server.defs.File("GlobalGearValues");
			int cost = gear == null ? 0 : Math.Max(1, (int)Math.Floor(Play.GearGold(gear) * ((float?)values["gearUpgradeCostMult"] ?? 0f)));
			if (gear == null || (int)gear["level"] >= ((int?)values["gearUpgradeDefs"]?["maxLevel"] ?? 0)
				|| ((int?)gear["upgradeLevel"] ?? 0) >= ((int?)values["maxGearUpgradeCount"] ?? 0) || !Play.Pay(data, cost, false))
			{
				return Play.Result(false);
			}
			gear["level"] = (int)gear["level"] + 1;
			gear["upgradeLevel"] = ((int?)gear["upgradeLevel"] ?? 0) + 1;
			JObject response = Balances(Play.Result(true), data, "goldBalance", "gemBalance");
			response["newLevel"] = gear["level"];
			return response;
		}

		// GearInstance.GetGoldSellCost, for gear of the inventory or of the loot waiting to be claimed; the gold stays
		// within the wallet.
		static JObject SellGear(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			long gearId = (long?)request["gearId"] ?? -1;
			JObject gear = ((int?)request["inventoryType"] ?? GEAR_IN_INVENTORY) == GEAR_IN_INVENTORY
				? Play.FindIn(Play.Array(data, "gear"), "id", gearId)
				: Play.FindIn(Play.Array(player, Loot.BATTLE_GEAR), "id", gearId) ?? Play.FindIn(Play.Array(player, Loot.REWARD_GEAR), "id", gearId);
			if (gear == null)
			{
				return Play.Result(false);
			}
			gear.Remove();
			Play.Unequip(data, gearId, 0, 1, 2, 3);
			Play.RefreshDisplayData(data);
			data["gold"] = Math.Min((long)data["gold"] + Play.SellValue(Play.GearGold(gear)), Math.Max((long)data["gold"], Play.WalletLimit(data)));
			JObject response = Play.Result(true);
			response["goldBalance"] = data["gold"];
			return response;
		}

		// A key item the player has whose def can be toggled, to KeyItemStatus Locked (0) or Unlocked (1).
		static JObject SwitchStatusOnKeyItem(JObject request, JObject player)
		{
			int keyItemId = (int?)request["keyItemId"] ?? -1;
			int status = (int?)request["newStatus"] ?? -1;
			JObject keyItem = Play.FindIn(Play.Array(Loot.Data(player), "keyItemData"), "keyItemId", keyItemId);
			JObject def = Server.defs.Find("KeyItemDefs", "defs", "id", keyItemId);
			if (keyItem == null || def == null || !((bool?)def["canToggle"] ?? false) || (status != 0 && status != 1))
			{
				return Play.Result(false);
			}
			keyItem["status"] = status;
			JObject response = Play.Result(true);
			response["keyItemId"] = keyItemId;
			response["newStatus"] = status;
			return response;
		}

		// The next level of an achievement, for its def's gemsPerLevel. The progress is counted by the game alone (no call
		// sends it), so the claim is held only to the order of the levels and their number (the def's goals).
		static JObject ClaimAchievementLevel(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int achieveId = (int?)request["achieveId"] ?? -1;
			JObject def = Server.defs.Find("AchieveDefs", "defs", "id", achieveId);
			JObject inst = Play.FindIn(Play.Array(data, "achievementData"), "achieveId", achieveId);
			int rewarded = inst != null ? (int?)inst["rewardedLevel"] ?? 0 : 0;
			if (def == null || ((bool?)def["disable"] ?? false) || rewarded != ((int?)request["rewardedLevel"] ?? -1)
				|| rewarded >= ((def["goals"] as JArray)?.Count ?? 0))
			{
				return Play.Result(false);
			}
			if (inst == null)
			{
				inst = new JObject { ["achieveId"] = achieveId, ["progress"] = 0 };
				Play.Array(data, "achievementData").Add(inst);
			}
			inst["rewardedLevel"] = rewarded + 1;
			inst["progress"] = Math.Max((int?)inst["progress"] ?? 0, (int)def["goals"][rewarded]);
			Loot.AddTo(data, "gems", (int?)def["gemsPerLevel"] ?? 0);
			JObject response = Play.Result(true);
			response["achieveId"] = achieveId;
			response["newRewardedLevel"] = rewarded + 1;
			response["gemBalance"] = data["gems"];
			return response;
		}

		// The run is printed at the outpost to start from there; it costs nothing (the answer carries no balance), and no
		// ad is ever shown for it.
		static JObject CreateEmberprint(JObject request, JObject player)
		{
			int nodeId = (int?)request["startingNodeId"] ?? -1;
			if (nodeId <= 0)
			{
				return Play.Result(false);
			}
			Loot.Data(player)["emberPrint"] = new JObject
			{
				["startingNodeId"] = nodeId, ["loopCount"] = (int?)request["loopCount"] ?? 0,
				["loopingBonusIds"] = request["loopingBonusIds"] as JArray ?? new JArray()
			};
			JObject response = Play.Result(true);
			response["startingNodeId"] = nodeId;
			return response;
		}

		// Game.GetCurrentGemReviveCost: reviveGemCost plus reviveGemGrowth for each paid revive of the run; the run's count
		// is the game's, so a price on that ladder is taken.
		static JObject UseReviveGems(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject global = Server.defs.File("GlobalPlayerData");
			int cost = (int?)request["gemCost"] ?? 0;
			int baseCost = (int?)global["reviveGemCost"] ?? 0;
			int growth = (int?)global["reviveGemGrowth"] ?? 1;
			if (cost < baseCost || (growth > 0 ? (cost - baseCost) % growth != 0 : cost != baseCost) || !Play.Pay(data, cost, true))
			{
				return Play.Result(false);
			}
			JObject response = Play.Result(true);
			response["newGemBalance"] = data["gems"];
			return response;
		}

		static JObject UseReviveItem(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			if (Loot.ItemCount(data, REVIVE_ITEM_DEF_ID) <= 0)
			{
				return Play.Result(false);
			}
			Loot.RemoveItem(data, REVIVE_ITEM_DEF_ID, 1);
			return Play.Result(true);
		}

		// The next row of GlobalPlayerData's gearInventoryRows, at its cost.
		static JObject PurchaseGearInventoryRow(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int rowIndex = (int?)request["rowIndex"] ?? -1;
			JArray rows = Server.defs.File("GlobalPlayerData")["gearInventoryRows"] as JArray ?? new JArray();
			if (rowIndex != ((int?)data["gearInventoryRows"] ?? 1) || rowIndex >= rows.Count
				|| !PayIn(data, (int?)rows[rowIndex]["currencyType"] ?? CURRENCY_GOLD, (int?)rows[rowIndex]["cost"] ?? 0))
			{
				return Play.Result(false);
			}
			data["gearInventoryRows"] = rowIndex + 1;
			JObject response = Balances(Play.Result(true), data, "gold", "gems");
			response["gearInventoryRows"] = rowIndex + 1;
			return response;
		}

		// DefManager.GetGemCostForGoldAmount: IAPShopDefs' goldToGemRatio gems a gold, rounded, at least 1.
		static int GemsForGold(long gold)
		{
			return Math.Max(1, (int)Math.Round(gold * ((float?)Server.defs.File("IAPShopDefs")["goldToGemRatio"] ?? 0f)));
		}

		// The gold and the items a purchase lacks, paid in gems as PopupNotEnoughGold prices them: the gold at the gold to gem
		// ratio, each item at its def's cost (in gems, or its gold turned into gems).
		static JObject PurchaseMissingGold(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			long gold = (long?)request["goldAmount"] ?? 0;
			long gems = gold > 0 ? GemsForGold(gold) : 0;
			foreach (JObject pair in Loot.Each(request["items"]))
			{
				JObject def = Server.defs.Find("ItemDefs", "itemDefs", "id", (int?)pair["itemDefId"] ?? -1);
				int count = (int?)pair["count"] ?? 0;
				if (def == null || count <= 0)
				{
					return Play.Result(false);
				}
				long cost = (long)((int?)def["cost"] ?? 0) * count;
				gems += ((int?)def["currencyType"] ?? CURRENCY_GOLD) == CURRENCY_GEM ? cost : GemsForGold(cost);
			}
			if (gold < 0 || gems <= 0 || !Play.Pay(data, gems, true))
			{
				return Play.Result(false);
			}
			Loot.AddTo(data, "gold", gold);
			JArray items = new JArray();
			foreach (JObject pair in Loot.Each(request["items"]))
			{
				items.Add(Loot.AddItem(data, (int)pair["itemDefId"], (int)pair["count"]));
			}
			JObject response = Balances(Play.Result(true), data, "newGoldBalance", "newGemBalance");
			response["items"] = items;
			return response;
		}

		// The name others see: trimmed, at most GuildData's maxPlayerNameLength characters.
		static JObject ChangeDisplayName(JObject request, JObject player)
		{
			string name = ((string)request["name"] ?? string.Empty).Trim();
			if (name.Length == 0 || name.Length > ((int?)Server.defs.File("GuildData")["maxPlayerNameLength"] ?? int.MaxValue))
			{
				return Play.Result(false);
			}
			Play.Object(Loot.Data(player), "displayData")["name"] = name;
			JObject response = Play.Result(true);
			response["name"] = name;
			return response;
		}
	}
}
