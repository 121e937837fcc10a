// Stands in for the game's server: the rules of the calls made while playing, on the stored PlayerData (its fields as
// the game's PlayerData, CharacterClassInst, EquipSlot, GearInstance, ItemInst, KeyItemInst, DungeonInst name them;
// enums as numbers) and on the def files, with the prices and limits the game's own code works out.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Play
	{
		// EquipSlotType: Weapon, Armor, Helmet, Accessory, Item, Ability, Tool; GearType: Helmet, Armor, Weapon, Accessory.
		const int SLOT_ITEM = 4;
		const int SLOT_ABILITY = 5;
		const int SLOT_TOOL = 6;
		static readonly int[] SLOT_OF_GEAR_TYPE = { 2, 1, 0, 3 };
		// MerchantItemType
		const int MERCHANT_GEAR = 0;
		const int MERCHANT_ITEM = 1;
		const int MERCHANT_KEY_ITEM = 3;
		const int KEY_ITEM_CATEGORY_WALLET = 1;
		const int KEY_ITEM_CATEGORY_FISHING_ROD = 2;
		const int KEY_ITEM_ACTIVE = 1;

		// How long a merchant's stock lasts, and how many pieces of gear it holds.
		const int MERCHANT_RESTOCK_SECONDS = 60 * 60;
		const int MERCHANT_GEAR_COUNT = 5;

		public static readonly Random random = new Random();

		public static void Register()
		{
			Server.authenticated["PlayerService.UpdateEquipment"] = UpdateEquipment;
			Server.authenticated["PlayerService.EquipToolMod"] = EquipToolMod;
			Server.authenticated["CharacterClassService.SwitchCharacterClass"] = SwitchCharacterClass;
			Server.authenticated["MerchantService.OpenMerchantRequest"] = (request, player) => OpenMerchant(request, player, false);
			Server.authenticated["MerchantService.RefreshRequest"] = (request, player) => OpenMerchant(request, player, true);
			Server.authenticated["MerchantService.BuyRequest"] = Buy;
			Server.authenticated["MerchantService.SellRequest"] = Sell;
			Server.authenticated["BlacksmithService.StartForge"] = StartForge;
			Server.authenticated["BlacksmithService.SpeedUpForge"] = SpeedUpForge;
			Server.authenticated["BlacksmithService.CollectForge"] = CollectForge;
			Server.authenticated["DungeonService.DiscoveredDungeon"] = DiscoveredDungeon;
			Server.authenticated["DungeonService.StartDungeon"] = StartDungeon;
			Server.authenticated["DungeonService.EndDungeon"] = EndDungeon;
			Server.authenticated["DungeonService.SpeedUpUnlocking"] = SpeedUpDungeon;
		}

		public static JObject Result(bool success)
		{
			return new JObject { ["success"] = success };
		}

		public static JArray Array(JObject data, string field)
		{
			JArray array = data[field] as JArray;
			if (array == null)
			{
				array = new JArray();
				data[field] = array;
			}
			return array;
		}

		public static JObject Object(JObject data, string field)
		{
			JObject o = data[field] as JObject;
			if (o == null)
			{
				o = new JObject();
				data[field] = o;
			}
			return o;
		}

		public static JObject FindIn(JArray array, string field, long value)
		{
			return array.Children<JObject>().FirstOrDefault(o => ((long?)o[field] ?? 0) == value);
		}

		#region Player

		// A class starts with the nodes of its skill tree open at level 1 without skill points spent in the tree, and with the
		// abilities they grant.
		public static JObject NewClass(int classId)
		{
			JObject inst = new JObject
			{
				["classDefId"] = classId,
				["level"] = 1,
				["skillPoints"] = 0,
				["currentXp"] = 0,
				["isNew"] = false,
				["skills"] = new JArray(),
				["abilities"] = new JArray(),
				["equipSlots"] = new JArray()
			};
			foreach (JObject node in Loot.Each(Server.defs.Find("SkillTreeDefs", "skillTreeDefs", "classDefId", classId)?["nodes"]))
			{
				if (((int?)node["totalSkillPoints"] ?? 0) == 0 && ((int?)node["requiredLevel"] ?? 0) <= 1)
				{
					Array(inst, "skills").Add(new JObject { ["skillDefId"] = node["skillDefId"], ["level"] = 1 });
					if (((int?)node["grantAbilityDefId"] ?? -1) != -1)
					{
						Array(inst, "abilities").Add(new JObject { ["abilityDefId"] = node["grantAbilityDefId"], ["level"] = 1, ["xp"] = 0 });
					}
				}
			}
			return inst;
		}

		// Gear of a def, at the level clamped to the def's range, of the def's rarity unless another is given, its perks
		// rolled as the def's perk types say.
		public static JObject NewGear(int gearDefId, int level, int rarity = -1)
		{
			JObject def = Server.defs.Find("GearDefs", "gearDefs", "id", gearDefId);
			if (def == null)
			{
				return null;
			}
			int maxLevel = (int?)def["maxLevel"] ?? 0;
			level = Math.Max((int?)def["minLevel"] ?? 0, maxLevel > 0 ? Math.Min(level, maxLevel) : level);
			JObject gear = new JObject
			{
				["id"] = Server.store.Next("lastGearId"),
				["gearDefId"] = gearDefId,
				["rarity"] = rarity >= 0 ? rarity : (int?)def["rarity"] ?? 0,
				["level"] = Math.Max(level, 1),
				["upgradeLevel"] = 0,
				["randomRoll"] = random.Next(0, 101),
				["createdAtUnixTime"] = Server.Now,
				["savedToInventory"] = true
			};
			for (int i = 1; i <= 3; i++)
			{
				gear["perk" + i + "DefId"] = Perk((int?)def["perkType" + i] ?? -1, (int)gear["rarity"], (int?)def["subtype"] ?? 0);
			}
			return gear;
		}

		// GearPerkDef: -1 none, -2 random of the gear's rarity or lower, -3..-6 random Magical..Legendary, else that perk.
		static int Perk(int perkType, int rarity, int subtype)
		{
			if (perkType >= -1)
			{
				return perkType;
			}
			List<JObject> choices = Server.defs.List("GearPerkDefs", "gearPerkDefs").Where(p =>
			{
				int perkRarity = (int?)p["rarity"] ?? 0;
				JArray subtypes = p["applicableGearSubtypes"] as JArray;
				return ((bool?)p["canBeRandomlySelected"] ?? true)
					&& (perkType == -2 ? perkRarity <= rarity : perkRarity == -2 - perkType)
					&& (subtypes == null || subtypes.Count == 0 || subtypes.Any(s => (int)s == subtype));
			}).ToList();
			return choices.Count == 0 ? -1 : (int)choices[random.Next(choices.Count)]["id"];
		}

		public static int SlotOf(JObject gear)
		{
			JObject def = Server.defs.Find("GearDefs", "gearDefs", "id", (long)gear["gearDefId"]);
			int type = def != null ? (int?)def["type"] ?? 0 : 0;
			return SLOT_OF_GEAR_TYPE[Math.Clamp(type, 0, 3)];
		}

		public static JObject ClassInst(JObject data, int classId)
		{
			return FindIn(Array(data, "characterData"), "classDefId", classId);
		}

		public static int Level(JObject data)
		{
			JObject inst = ClassInst(data, (int)data["currentClass"]);
			return inst != null ? (int)inst["level"] : 1;
		}

		public static void Equip(JObject data, int classId, int slotType, int slotIndex, long instanceId)
		{
			JArray slots = Array(ClassInst(data, classId), "equipSlots");
			JObject slot = slots.Children<JObject>().FirstOrDefault(s => (int)s["slotType"] == slotType && (int)s["slotIndex"] == slotIndex);
			if (slot == null)
			{
				slot = new JObject { ["slotType"] = slotType, ["slotIndex"] = slotIndex };
				slots.Add(slot);
			}
			slot["instanceId"] = instanceId;
		}

		// Takes the instance out of every slot of those types, of every class.
		public static void Unequip(JObject data, long instanceId, params int[] slotTypes)
		{
			foreach (JObject inst in Array(data, "characterData"))
			{
				foreach (JObject slot in Array(inst, "equipSlots"))
				{
					if ((long)slot["instanceId"] == instanceId && slotTypes.Contains((int)slot["slotType"]))
					{
						slot["instanceId"] = -1;
					}
				}
			}
		}

		// PlayerDisplayData: the current class, its level and the gear it wears.
		public static void RefreshDisplayData(JObject data)
		{
			JObject display = Object(data, "displayData");
			JObject inst = ClassInst(data, (int)data["currentClass"]);
			display["classDefId"] = (int)data["currentClass"];
			display["level"] = inst != null ? (int)inst["level"] : 1;
			string[] fields = { "weaponDefId", "armorDefId", "helmetDefId" };
			for (int slotType = 0; slotType < 3; slotType++)
			{
				JObject slot = inst == null ? null : Array(inst, "equipSlots").Children<JObject>().FirstOrDefault(s => (int)s["slotType"] == slotType);
				JObject gear = slot == null ? null : FindIn(Array(data, "gear"), "id", (long)slot["instanceId"]);
				display[fields[slotType]] = gear != null ? (int)gear["gearDefId"] : -1;
			}
		}

		// The slot's instance: a gear id, an item, ability or tool def id, or -1 for an empty slot.
		static JObject UpdateEquipment(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			int classId = (int)request["classDefId"];
			int slotType = (int)request["slotType"];
			int slotIndex = (int)request["slotIndex"];
			long instanceId = (long)request["instanceId"];
			JObject inst = ClassInst(data, classId);
			bool owned = instanceId == -1;
			if (!owned && slotType < SLOT_ITEM)
			{
				JObject gear = FindIn(Array(data, "gear"), "id", instanceId);
				owned = gear != null && SlotOf(gear) == slotType;
			}
			else if (!owned && slotType == SLOT_ITEM)
			{
				owned = FindIn(Array(data, "itemData"), "itemDefId", instanceId) != null;
			}
			else if (!owned && slotType == SLOT_ABILITY)
			{
				owned = inst != null && FindIn(Array(inst, "abilities"), "abilityDefId", instanceId) != null;
			}
			else if (!owned && slotType == SLOT_TOOL)
			{
				owned = FindIn(Array(data, "tools"), "toolDefId", instanceId) != null;
			}
			if (inst == null || !owned || slotIndex < 0)
			{
				return Result(false);
			}
			Equip(data, classId, slotType, slotIndex, instanceId);
			RefreshDisplayData(data);
			return Result(true);
		}

		static JObject EquipToolMod(JObject request, JObject player)
		{
			JObject tool = FindIn(Array((JObject)player["playerData"], "tools"), "toolDefId", (long)request["toolDefId"]);
			if (tool == null)
			{
				return Result(false);
			}
			tool["equippedModDefId"] = (int)request["toolModDefId"];
			return Result(true);
		}

		// To a class the player has, of the level and with the key item its CharacterClassDef asks; the emberprint is left behind.
		static JObject SwitchCharacterClass(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			int classId = (int)request["classDefId"];
			JObject inst = ClassInst(data, classId);
			JObject def = Server.defs.Find("CharacterClassDefs", "characterClassDefs", "id", classId);
			int keyItemId = def != null ? (int?)def["requiredKeyItemDefId"] ?? -1 : -1;
			if (inst == null || (def != null && ((bool?)def["disabled"] ?? false))
				|| (int)inst["level"] < (def != null ? (int?)def["requiredLevel"] ?? 0 : 0)
				|| (keyItemId != -1 && FindIn(Array(data, "keyItemData"), "keyItemId", keyItemId) == null))
			{
				return Result(false);
			}
			JObject emberPrint = data["emberPrint"] as JObject;
			bool removedEmberprint = emberPrint != null && ((int?)emberPrint["startingNodeId"] ?? -1) != -1;
			data["emberPrint"] = new JObject { ["startingNodeId"] = -1 };
			data["currentClass"] = classId;
			RefreshDisplayData(data);
			JObject response = Result(true);
			response["newSelectedClass"] = classId;
			response["removedEmberprint"] = removedEmberprint;
			return response;
		}

		#endregion

		#region Merchant

		// GearInstance.GetMerchantBuyCost with GlobalGearValues.costValues: the gear's worth in gold.
		public static int GearGold(JObject gear)
		{
			JObject def = Server.defs.Find("GearDefs", "gearDefs", "id", (long)gear["gearDefId"]);
			JObject costs = Server.defs.File("GlobalGearValues")["costValues"] as JObject ?? new JObject();
			string[] mults = { "basicMult", "magicMult", "rareMult", "mythicMult", "legendaryMult" };
			int rarity = Math.Clamp((int)gear["rarity"], 0, 4);
			float levelValue = ((int)gear["level"] - 1) * ((float?)costs["gearLvGrowth"] ?? 0f) * ((float?)costs[mults[rarity]] ?? 1f);
			float randomness = levelValue * (((float?)costs["gearCostRandMod"] ?? 0f) / 100f * ((int)gear["randomRoll"] / 100f));
			return (int)((def != null ? (int?)def["baseCost"] ?? 10 : 10) + levelValue + randomness);
		}

		// The merchant's price: the gold worth, or GetMerchantGemBuyCost for gear whose def costs gems.
		public static int GearCost(JObject gear, out bool gems)
		{
			JObject def = Server.defs.Find("GearDefs", "gearDefs", "id", (long)gear["gearDefId"]);
			JObject costs = Server.defs.File("GlobalGearValues")["costValues"] as JObject ?? new JObject();
			gems = def != null && ((bool?)def["costsGems"] ?? false);
			int gold = GearGold(gear);
			return gems ? (int)Math.Ceiling((float)gold / Math.Max((int?)costs["goldPerGem"] ?? 1, 1)) : gold;
		}

		public static int SellValue(int buyCost)
		{
			JObject costs = Server.defs.File("GlobalGearValues")["costValues"] as JObject ?? new JObject();
			return Math.Max(1, (int)(((float?)costs["sellRate"] ?? 0f) / 100f * buyCost));
		}

		// The merchant's stock for the player's level: the items with a price, a few pieces of gear made for the
		// level, and the key items with a price; its purse is what its stock is worth in gold.
		static JObject Restock(JObject merchant, int merchantId, int level)
		{
			JArray items = new JArray();
			foreach (JObject def in Server.defs.List("ItemDefs", "itemDefs"))
			{
				if (!((bool?)def["disabled"] ?? false) && ((int?)def["cost"] ?? 0) > 0 && ((bool?)def["showInInventory"] ?? true))
				{
					items.Add(new JObject { ["itemDefId"] = (int)def["id"], ["count"] = Math.Max((int?)def["maxQuantity"] ?? 1, 1) });
				}
			}
			List<JObject> gearDefs = Server.defs.List("GearDefs", "gearDefs").Where(d => ((bool?)d["includeInGearGeneration"] ?? false)
				&& ((int?)d["minLevel"] ?? 0) <= level && (((int?)d["maxLevel"] ?? 0) == 0 || level <= (int)d["maxLevel"])).ToList();
			JArray gear = new JArray();
			for (int i = 0; i < MERCHANT_GEAR_COUNT && gearDefs.Count > 0; i++)
			{
				gear.Add(NewGear((int)gearDefs[random.Next(gearDefs.Count)]["id"], level));
			}
			JArray keyItems = new JArray();
			foreach (JObject def in Server.defs.List("KeyItemDefs", "defs"))
			{
				if (!((bool?)def["disable"] ?? false) && ((int?)def["cost"] ?? 0) > 0)
				{
					keyItems.Add(new JObject { ["keyItemId"] = (int)def["id"], ["status"] = 0 });
				}
			}
			long purse = 0;
			foreach (JObject g in gear)
			{
				bool gems;
				int cost = GearCost(g, out gems);
				purse += gems ? 0 : cost;
			}
			foreach (JObject item in items)
			{
				JObject def = Server.defs.Find("ItemDefs", "itemDefs", "id", (int)item["itemDefId"]);
				purse += ((int?)def["currencyType"] ?? 0) == 0 ? (long)(int)def["cost"] * (int)item["count"] : 0;
			}
			merchant["merchantId"] = merchantId;
			merchant["merchantGold"] = purse;
			merchant["expiresAt"] = Server.Now + MERCHANT_RESTOCK_SECONDS;
			merchant["itemInstances"] = items;
			merchant["gearInstances"] = gear;
			merchant["keyItemInstances"] = keyItems;
			return merchant;
		}

		static JObject Merchant(JObject player, int merchantId)
		{
			JObject merchants = Object(player, "merchants");
			JObject merchant = merchants[merchantId.ToString()] as JObject;
			if (merchant == null || Server.Now >= (int)merchant["expiresAt"])
			{
				merchant = Restock(new JObject(), merchantId, Level((JObject)player["playerData"]));
				merchants[merchantId.ToString()] = merchant;
			}
			return merchant;
		}

		static JObject MerchantResponse(JObject player, JObject merchant, JObject playerGear, JObject playerItem, JObject playerKeyItem)
		{
			JObject data = (JObject)player["playerData"];
			JObject merchantData = new JObject
			{
				["merchantId"] = merchant["merchantId"],
				["merchantGold"] = merchant["merchantGold"],
				["secondsUntilExpiry"] = Math.Max(0, (int)merchant["expiresAt"] - Server.Now),
				["itemInstances"] = merchant["itemInstances"],
				["gearInstances"] = merchant["gearInstances"],
				["keyItemInstances"] = merchant["keyItemInstances"],
				["playerGear"] = playerGear ?? new JObject { ["level"] = 0 },
				["playerItem"] = playerItem ?? new JObject { ["itemDefId"] = -1, ["count"] = 0 },
				["playerKeyItem"] = playerKeyItem ?? new JObject { ["keyItemId"] = -1 },
				["newGoldBalance"] = data["gold"],
				["newGemBalance"] = data["gems"]
			};
			JObject response = Result(true);
			response["merchantData"] = merchantData;
			return response;
		}

		// A refresh restocks now, for MerchantShopFile's gems per ten minutes left (at most merchRefreshGemCostMax).
		static JObject OpenMerchant(JObject request, JObject player, bool refresh)
		{
			int merchantId = (int)request["merchantId"];
			if (Server.defs.Find("MerchantDefs", "defs", "id", merchantId) == null)
			{
				return Result(false);
			}
			JObject merchant = Merchant(player, merchantId);
			if (refresh)
			{
				JObject file = Server.defs.File("MerchantDefs");
				int minutesLeft = Math.Max(0, (int)merchant["expiresAt"] - Server.Now) / 60;
				int cost = Math.Min(((int?)file["merchRefreshGemCostPer10Min"] ?? 0) * Math.Max(1, (int)Math.Ceiling(minutesLeft / 10f)), (int?)file["merchRefreshGemCostMax"] ?? 0);
				JObject data = (JObject)player["playerData"];
				if ((long)data["gems"] < cost)
				{
					return Result(false);
				}
				data["gems"] = (long)data["gems"] - cost;
				merchant = Restock(merchant, merchantId, Level(data));
			}
			return MerchantResponse(player, merchant, null, null, null);
		}

		public static bool Pay(JObject data, long cost, bool gems)
		{
			string field = gems ? "gems" : "gold";
			if ((long)data[field] < cost)
			{
				return false;
			}
			data[field] = (long)data[field] - cost;
			return true;
		}

		static JObject Buy(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			JObject merchant = Merchant(player, (int)request["merchantId"]);
			long itemId = (long)request["itemId"];
			int count = Math.Max((int?)request["count"] ?? 1, 1);
			int type = (int)request["itemType"];
			if (type == MERCHANT_GEAR)
			{
				JObject gear = FindIn(Array(merchant, "gearInstances"), "id", itemId);
				bool gems;
				if (gear == null || !Pay(data, GearCost(gear, out gems), gems))
				{
					return Result(false);
				}
				merchant["merchantGold"] = (long)merchant["merchantGold"] + (gems ? 0 : GearCost(gear, out gems));
				gear.Remove();
				Array(data, "gear").Add(gear);
				return MerchantResponse(player, merchant, gear, null, null);
			}
			if (type == MERCHANT_ITEM)
			{
				JObject stock = FindIn(Array(merchant, "itemInstances"), "itemDefId", itemId);
				JObject def = Server.defs.Find("ItemDefs", "itemDefs", "id", itemId);
				bool gems = def != null && ((int?)def["currencyType"] ?? 0) == 1;
				if (stock == null || def == null || (int)stock["count"] < count || !Pay(data, (long)(int)def["cost"] * count, gems))
				{
					return Result(false);
				}
				merchant["merchantGold"] = (long)merchant["merchantGold"] + (gems ? 0 : (long)(int)def["cost"] * count);
				stock["count"] = (int)stock["count"] - count;
				if ((int)stock["count"] <= 0)
				{
					stock.Remove();
				}
				JObject owned = FindIn(Array(data, "itemData"), "itemDefId", itemId);
				if (owned == null)
				{
					owned = new JObject { ["itemDefId"] = itemId, ["count"] = 0 };
					Array(data, "itemData").Add(owned);
				}
				int max = (int?)def["maxQuantity"] ?? 0;
				owned["count"] = max > 0 ? Math.Min((int)owned["count"] + count, max) : (int)owned["count"] + count;
				return MerchantResponse(player, merchant, null, new JObject { ["itemDefId"] = itemId, ["count"] = count }, null);
			}
			if (type == MERCHANT_KEY_ITEM)
			{
				JObject stock = FindIn(Array(merchant, "keyItemInstances"), "keyItemId", itemId);
				JObject def = Server.defs.Find("KeyItemDefs", "defs", "id", itemId);
				if (stock == null || def == null || FindIn(Array(data, "keyItemData"), "keyItemId", itemId) != null
					|| !Pay(data, (int?)def["cost"] ?? 0, (bool?)def["costsGems"] ?? false))
				{
					return Result(false);
				}
				merchant["merchantGold"] = (long)merchant["merchantGold"] + (((bool?)def["costsGems"] ?? false) ? 0 : (int?)def["cost"] ?? 0);
				stock.Remove();
				JObject keyItem = new JObject { ["keyItemId"] = itemId, ["status"] = KEY_ITEM_ACTIVE, ["createdAtUnixTime"] = Server.Now };
				Array(data, "keyItemData").Add(keyItem);
				return MerchantResponse(player, merchant, null, null, keyItem);
			}
			return Result(false);
		}

		// The merchant takes what MerchantShopDef says it buys (buysGear/buysItems, of the types in its filters, if any),
		// for what it has in its purse; the player's gold stays within the best wallet's goldLimit.
		static JObject Sell(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			int merchantId = (int)request["merchantId"];
			JObject def = Server.defs.Find("MerchantDefs", "defs", "id", merchantId);
			JObject merchant = Merchant(player, merchantId);
			long itemId = (long)request["itemId"];
			int count = Math.Max((int?)request["count"] ?? 1, 1);
			int type = (int)request["itemType"];
			if (def == null)
			{
				return Result(false);
			}
			JObject soldGear = null;
			JObject soldItem = null;
			long value;
			if (type == MERCHANT_GEAR)
			{
				soldGear = FindIn(Array(data, "gear"), "id", itemId);
				JObject gearDef = soldGear == null ? null : Server.defs.Find("GearDefs", "gearDefs", "id", (long)soldGear["gearDefId"]);
				if (gearDef == null || !((bool?)def["buysGear"] ?? false) || !Takes(def["gearFilter"], (int?)gearDef["type"] ?? 0))
				{
					return Result(false);
				}
				value = SellValue(GearGold(soldGear));
			}
			else if (type == MERCHANT_ITEM)
			{
				soldItem = FindIn(Array(data, "itemData"), "itemDefId", itemId);
				JObject itemDef = Server.defs.Find("ItemDefs", "itemDefs", "id", itemId);
				if (soldItem == null || itemDef == null || (int)soldItem["count"] < count || !((bool?)def["buysItems"] ?? false)
					|| !Takes(def["itemFilter"], (int?)itemDef["type"] ?? 0))
				{
					return Result(false);
				}
				value = Math.Max(1, (long)count * SellValue((int?)itemDef["cost"] ?? 0));
			}
			else
			{
				return Result(false);
			}
			if ((long)merchant["merchantGold"] < value)
			{
				return Result(false);
			}
			merchant["merchantGold"] = (long)merchant["merchantGold"] - value;
			data["gold"] = Math.Min((long)data["gold"] + value, WalletLimit(data));
			if (soldGear != null)
			{
				soldGear.Remove();
				Unequip(data, itemId, 0, 1, 2, 3);
				RefreshDisplayData(data);
				return MerchantResponse(player, merchant, soldGear, null, null);
			}
			soldItem["count"] = (int)soldItem["count"] - count;
			JObject left = new JObject { ["itemDefId"] = itemId, ["count"] = (int)soldItem["count"] };
			if ((int)soldItem["count"] <= 0)
			{
				soldItem.Remove();
				Unequip(data, itemId, SLOT_ITEM);
			}
			return MerchantResponse(player, merchant, null, left, null);
		}

		static bool Takes(JToken filter, int type)
		{
			JArray types = filter as JArray;
			return types == null || types.Count == 0 || types.Any(t => (int)t == type);
		}

		public static long WalletLimit(JObject data)
		{
			long limit = long.MaxValue;
			int best = int.MinValue;
			foreach (JObject owned in Array(data, "keyItemData"))
			{
				JObject def = Server.defs.Find("KeyItemDefs", "defs", "id", (int)owned["keyItemId"]);
				JObject wallet = Server.defs.List("KeyItemDefs", "walletDefs").FirstOrDefault(w => (int)w["keyItemId"] == (int)owned["keyItemId"]);
				if (def != null && wallet != null && ((int?)def["category"] ?? 0) == KEY_ITEM_CATEGORY_WALLET && ((int?)def["categoryPosition"] ?? 0) > best)
				{
					best = (int?)def["categoryPosition"] ?? 0;
					limit = (long)wallet["goldLimit"];
				}
			}
			return limit;
		}

		// The first wallet and the first rod, the Wooden Rod (KeyItems.FirstInCategory of each), which every player holds.
		public static IEnumerable<int> FirstKeyItems()
		{
			foreach (int category in new int[] { KEY_ITEM_CATEGORY_WALLET, KEY_ITEM_CATEGORY_FISHING_ROD })
			{
				JObject first = Server.defs.List("KeyItemDefs", "defs").Where(d => ((int?)d["category"] ?? 0) == category)
					.OrderBy(d => (int?)d["categoryPosition"] ?? 0).FirstOrDefault();
				if (first != null)
				{
					yield return (int)first["id"];
				}
			}
		}

		#endregion

		#region Blacksmith

		// BlacksmithData's amounts, prices and times at a level: the base and the growth for each level past the first,
		// rounded up, at least 1.
		static int AtLevel(JToken def, string baseField, string growthField, int level)
		{
			return Math.Max(1, (int)Math.Ceiling(((int?)def[baseField] ?? 0) + (level - 1) * ((float?)def[growthField] ?? 0f)));
		}

		static JObject ForgeAt(JObject data, int blacksmithId)
		{
			return Array(data, "forges").Children<JObject>().FirstOrDefault(f => (int)f["blacksmithDefId"] == blacksmithId);
		}

		// The forge the player has at the request's blacksmith making the request's forge def, and that forge def.
		static JObject Forge(JObject request, JObject player, out JObject forgeDef)
		{
			JObject forge = ForgeAt((JObject)player["playerData"], (int?)request["blacksmithDefId"] ?? -1);
			JObject def = Server.defs.Find("BlacksmithDefs", "defs", "id", (int?)request["blacksmithDefId"] ?? -1);
			forgeDef = forge == null || def == null || (int)forge["forgeDefId"] != ((int?)request["forgeDefId"] ?? -1) ? null
				: Loot.Each(def["forgeDefs"]).FirstOrDefault(f => (int)f["id"] == (int)forge["forgeDefId"]);
			return forgeDef != null ? forge : null;
		}

		static JObject ForgeResponse(JObject data, JObject forge)
		{
			JObject response = Result(true);
			response["goldBalance"] = data["gold"];
			response["gemBalance"] = data["gems"];
			response["forge"] = forge;
			return response;
		}

		// A BlacksmithForgeDef at the player's level: one forge a blacksmith, of its enabled forge defs, for the trade-in
		// items and the price, done after its trade time.
		static JObject StartForge(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			JObject def = Server.defs.Find("BlacksmithDefs", "defs", "id", (int?)request["blacksmithDefId"] ?? -1);
			int forgeDefId = (int?)request["forgeDefId"] ?? -1;
			JObject forgeDef = def == null || ((bool?)def["disabled"] ?? false) || !(def["enabledForgeDefIds"] as JArray ?? new JArray()).Any(id => (int)id == forgeDefId)
				? null : Loot.Each(def["forgeDefs"]).FirstOrDefault(f => (int)f["id"] == forgeDefId);
			int level = Level(data);
			JArray items = new JArray();
			foreach (JObject item in Loot.Each(forgeDef?["tradeInItems"]))
			{
				items.Add(new JObject { ["itemDefId"] = item["itemDefId"], ["count"] = AtLevel(item, "baseAmount", "growthAmount", level) });
			}
			if (forgeDef == null || ForgeAt(data, (int)def["id"]) != null || level < ((int?)forgeDef["requiredLevel"] ?? -1) || !Loot.HasItems(data, items)
				|| !Pay(data, AtLevel(forgeDef, "baseCost", "growthCost", level), ((int?)forgeDef["currencyType"] ?? 0) == 1))
			{
				return Result(false);
			}
			Loot.RemoveItems(data, items);
			JObject forge = new JObject
			{
				["blacksmithDefId"] = def["id"], ["forgeDefId"] = forgeDefId, ["level"] = level,
				["completeUnixTimestamp"] = Server.Now + AtLevel(forgeDef, "baseTimeSeconds", "growthTimeSeconds", level)
			};
			Array(data, "forges").Add(forge);
			return ForgeResponse(data, forge);
		}

		// BlacksmithDataFile.GetSpeedUpGemCost: gemCostPerSecond for each second left, at least 1 gem.
		static JObject SpeedUpForge(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			JObject forgeDef;
			JObject forge = Forge(request, player, out forgeDef);
			int secondsLeft = forge == null ? 0 : (int)forge["completeUnixTimestamp"] - Server.Now;
			float perSecond = (float?)Server.defs.File("BlacksmithDefs")["gemCostPerSecond"] ?? 1f / 600;
			if (secondsLeft <= 0 || !Pay(data, Math.Max(1, (int)Math.Ceiling(perSecond * secondsLeft)), true))
			{
				return Result(false);
			}
			forge["completeUnixTimestamp"] = Server.Now;
			return ForgeResponse(data, forge);
		}

		// A finished forge gives gear of its ForgingRewardType's rarity (Basic is 1, Rarity.Basic 0) at the level it was
		// started at.
		static JObject CollectForge(JObject request, JObject player)
		{
			JObject forgeDef;
			JObject forge = Forge(request, player, out forgeDef);
			if (forge == null || Server.Now < (int)forge["completeUnixTimestamp"])
			{
				return Result(false);
			}
			forge.Remove();
			JObject rewardData = Loot.NewRewardData();
			JObject gear = Loot.GearOfRarity(Math.Max(0, ((int?)forgeDef["rewardType"] ?? 1) - 1), (int)forge["level"]);
			if (gear != null)
			{
				Loot.StoreRewardGear(player, gear, rewardData);
			}
			JObject response = ForgeResponse((JObject)player["playerData"], null);
			response["rewardData"] = rewardData;
			return response;
		}

		#endregion

		#region Dungeons

		static JObject DungeonData(JObject player)
		{
			JObject dungeons = Object((JObject)player["playerData"], "dungeonData");
			foreach (string field in new string[] { "bonusPlayCount", "freePlayTimestampUnix" })
			{
				dungeons[field] = (int?)dungeons[field] ?? 0;
			}
			return dungeons;
		}

		static JObject DiscoveredDungeon(JObject request, JObject player)
		{
			int dungeonId = (int)request["dungeonDefId"];
			JObject def = Server.defs.Find("DungeonDefs", "dungeonDefs", "dungeonId", dungeonId);
			JArray insts = Array(DungeonData(player), "dungeonInsts");
			JObject inst = FindIn(insts, "dungeonDefId", dungeonId);
			if (def == null || ((bool?)def["disabled"] ?? false))
			{
				return Result(false);
			}
			if (inst == null)
			{
				inst = new JObject { ["dungeonDefId"] = dungeonId, ["completedTimes"] = 0, ["attempts"] = 0, ["fastestTimeMiliseconds"] = 0, ["rank"] = 0, ["prevRank"] = 0 };
				insts.Add(inst);
			}
			JObject response = Result(true);
			response["dungeonInst"] = inst;
			return response;
		}

		// A dungeon found on the way is free and open at any level (the player's road leads into it); otherwise it needs
		// the DungeonDef's requiredPlayerLevel and the cooldown (its minuteCooldown) over or a bonus play, and starts the
		// cooldown again.
		static JObject StartDungeon(JObject request, JObject player)
		{
			int dungeonId = (int)request["dungeonDefId"];
			JObject def = Server.defs.Find("DungeonDefs", "dungeonDefs", "dungeonId", dungeonId);
			JObject dungeons = DungeonData(player);
			JObject inst = FindIn(Array(dungeons, "dungeonInsts"), "dungeonDefId", dungeonId);
			bool foundNaturally = (bool?)request["foundNaturally"] ?? false;
			if (def == null || inst == null || !foundNaturally && Level((JObject)player["playerData"]) < ((int?)def["requiredPlayerLevel"] ?? 0))
			{
				return Result(false);
			}
			if (!foundNaturally)
			{
				if (Server.Now < (int)dungeons["freePlayTimestampUnix"])
				{
					if ((int)dungeons["bonusPlayCount"] <= 0)
					{
						return Result(false);
					}
					dungeons["bonusPlayCount"] = (int)dungeons["bonusPlayCount"] - 1;
				}
				else
				{
					dungeons["freePlayTimestampUnix"] = Server.Now + ((int?)def["minuteCooldown"] ?? 30) * 60;
				}
			}
			inst["attempts"] = (int)inst["attempts"] + 1;
			JObject response = Result(true);
			response["freePlayTimestampUnix"] = dungeons["freePlayTimestampUnix"];
			return response;
		}

		// fastestTimeMiliseconds is the new record, or -1 when there is none.
		static JObject EndDungeon(JObject request, JObject player)
		{
			int dungeonId = (int)request["dungeonDefId"];
			JObject inst = FindIn(Array(DungeonData(player), "dungeonInsts"), "dungeonDefId", dungeonId);
			if (inst == null)
			{
				return Result(false);
			}
			long time = (long)request["runTimeInMiliseconds"];
			long fastest = -1;
			if ((bool?)request["completed"] ?? false)
			{
				inst["completedTimes"] = (int)inst["completedTimes"] + 1;
				Social.Made(Loot.Data(player), Social.BOARD_DUNGEON, dungeonId, (int)time);
				long previous = (long)inst["fastestTimeMiliseconds"];
				if (time > 0 && (previous <= 0 || time < previous))
				{
					inst["fastestTimeMiliseconds"] = time;
					fastest = time;
				}
			}
			JObject response = Result(true);
			response["dungeonDefId"] = dungeonId;
			response["fastestTimeMiliseconds"] = fastest;
			response["completedTimes"] = inst["completedTimes"];
			response["attempts"] = inst["attempts"];
			return response;
		}

		// Opening the dungeons early costs DungeonDefsFile.gemCostPerSecond for each second left (at least 1 gem).
		static JObject SpeedUpDungeon(JObject request, JObject player)
		{
			JObject data = (JObject)player["playerData"];
			JObject dungeons = DungeonData(player);
			int secondsLeft = (int)dungeons["freePlayTimestampUnix"] - Server.Now;
			JObject response = Result(true);
			response["purchasedSpeedUp"] = secondsLeft > 0;
			if (secondsLeft > 0)
			{
				float perSecond = (float?)Server.defs.File("DungeonDefs")["gemCostPerSecond"] ?? 1f;
				if (!Pay(data, Math.Max(1, (int)Math.Ceiling(perSecond * secondsLeft)), true))
				{
					return Result(false);
				}
				dungeons["freePlayTimestampUnix"] = Server.Now;
			}
			response["newGemBalance"] = data["gems"];
			response["openedAfterUnixTimestamp"] = dungeons["freePlayTimestampUnix"];
			return response;
		}

		#endregion
	}
}
