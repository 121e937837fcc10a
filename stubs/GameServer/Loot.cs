// Stands in for the game's server: what every service gives and takes. Items, key items, tools, gear and chests
// added to or taken from the stored PlayerData, xp and its level-ups, the rewards of a RewardDef gathered into a
// RewardData as the game's Game.HandleRewards reads it, and the rolls and time spans the defs describe.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Loot
	{
		// RewardType
		public const int REWARD_GEMS = 1;
		public const int REWARD_GOLD = 2;
		const int REWARD_KEY_ITEM = 3;
		const int REWARD_ITEM = 4;
		const int REWARD_XP = 5;
		const int REWARD_RARE_GEAR = 6;
		const int REWARD_RANDOM_ITEM = 7;
		const int REWARD_GEAR_DEF = 8;
		const int REWARD_SERVER_GEAR = 9;
		const int REWARD_TOOL = 11;
		const int REWARD_CHEST = 12;
		const int RARITY_RARE = 2;
		const int KEY_ITEM_CATEGORY_INV_EXPANSION = 3;
		// PlayerManager.MaxGearInventorySpace: five slots a row.
		const int GEAR_SLOTS_PER_ROW = 5;

		// Where gear and chests wait that found no room in the inventory: the battle's loot (BattleService.SaveClaimedLoot)
		// and the rewards' gear (RewardsService.SaveRewardGear).
		public const string BATTLE_GEAR = "pendingBattleGear";
		public const string BATTLE_CHESTS = "pendingBattleChests";
		public const string REWARD_GEAR = "pendingRewardGear";

		// The objects of an array field, none if it is missing.
		public static IEnumerable<JObject> Each(JToken array)
		{
			JArray objects = array as JArray;
			return objects != null ? objects.Children<JObject>() : Enumerable.Empty<JObject>();
		}

		public static JObject Data(JObject player)
		{
			return (JObject)player["playerData"];
		}

		public static JObject CurrentClass(JObject data)
		{
			return Play.ClassInst(data, (int)data["currentClass"]);
		}

		public static JObject NewRewardData()
		{
			return new JObject
			{
				["valid"] = true, ["gold"] = 0, ["gems"] = 0, ["xp"] = 0,
				["items"] = new JArray(), ["gear"] = new JArray(), ["pendingGear"] = new JArray()
			};
		}

		public static void AddTo(JObject o, string field, long amount)
		{
			o[field] = ((long?)o[field] ?? 0) + amount;
		}

		// Adds the items (up to the def's maxQuantity, as PlayerManager.AddItems does); the ItemInst given, or null.
		public static JObject AddItem(JObject data, int itemDefId, int count)
		{
			JObject def = Server.defs.Find("ItemDefs", "itemDefs", "id", itemDefId);
			if (def == null || count <= 0)
			{
				return null;
			}
			JObject owned = Play.FindIn(Play.Array(data, "itemData"), "itemDefId", itemDefId);
			if (owned == null)
			{
				owned = new JObject { ["itemDefId"] = itemDefId, ["count"] = 0 };
				Play.Array(data, "itemData").Add(owned);
			}
			int max = (int?)def["maxQuantity"] ?? 0;
			owned["count"] = max > 0 ? Math.Min((int)owned["count"] + count, max) : (int)owned["count"] + count;
			return new JObject { ["itemDefId"] = itemDefId, ["count"] = count };
		}

		public static int ItemCount(JObject data, int itemDefId)
		{
			JObject owned = Play.FindIn(Play.Array(data, "itemData"), "itemDefId", itemDefId);
			return owned != null ? (int)owned["count"] : 0;
		}

		// ItemIdCountPair[]: whether the player has them all.
		public static bool HasItems(JObject data, JToken pairs)
		{
			return Each(pairs).All(p => ItemCount(data, (int)p["itemDefId"]) >= (int)p["count"]);
		}

		// Takes the items away (never below none); an item used up leaves the item slots it was in.
		public static void RemoveItem(JObject data, int itemDefId, int count)
		{
			JObject owned = Play.FindIn(Play.Array(data, "itemData"), "itemDefId", itemDefId);
			if (owned == null || count <= 0)
			{
				return;
			}
			owned["count"] = (int)owned["count"] - count;
			if ((int)owned["count"] <= 0)
			{
				owned.Remove();
				Play.Unequip(data, itemDefId, 4);
			}
		}

		public static void RemoveItems(JObject data, JToken pairs)
		{
			foreach (JObject pair in Each(pairs))
			{
				RemoveItem(data, (int)pair["itemDefId"], (int)pair["count"]);
			}
		}

		// A key item of a def the player lacks, active; null if it is owned or has no def.
		public static JObject AddKeyItem(JObject data, int keyItemId)
		{
			JArray owned = Play.Array(data, "keyItemData");
			if (Play.FindIn(owned, "keyItemId", keyItemId) != null || Server.defs.Find("KeyItemDefs", "defs", "id", keyItemId) == null)
			{
				return null;
			}
			JObject keyItem = new JObject { ["keyItemId"] = keyItemId, ["status"] = 1, ["createdAtUnixTime"] = Server.Now };
			owned.Add(keyItem);
			return keyItem;
		}

		// A tool the player lacks, at level 1 with its def's first mod (ToolDef.DefaultModDefId); null if owned or unknown.
		public static JObject AddTool(JObject data, int toolDefId)
		{
			JObject def = Server.defs.Find("ToolDefs", "toolDefs", "id", toolDefId);
			JArray tools = Play.Array(data, "tools");
			if (def == null || Play.FindIn(tools, "toolDefId", toolDefId) != null)
			{
				return null;
			}
			JArray mods = def["modificationDefIds"] as JArray;
			JObject tool = new JObject
			{
				["toolDefId"] = toolDefId, ["level"] = 1, ["equippedModDefId"] = mods != null && mods.Count > 0 ? (int)mods[0] : -1,
				["createdAtUnixTime"] = Server.Now
			};
			tools.Add(tool);
			return tool;
		}

		public static JObject BestKeyItemDef(JObject data, int category)
		{
			return Play.Array(data, "keyItemData").Children<JObject>()
				.Select(k => Server.defs.Find("KeyItemDefs", "defs", "id", (int)k["keyItemId"]))
				.Where(d => d != null && ((int?)d["category"] ?? -1) == category)
				.OrderByDescending(d => (int?)d["categoryPosition"] ?? 0).FirstOrDefault();
		}

		// PlayerManager.HasEnoughRoomForNewGear: the rows' slots and the best inventory expansion, less the gear and chests held.
		public static int GearSpace(JObject data)
		{
			JObject expansion = BestKeyItemDef(data, KEY_ITEM_CATEGORY_INV_EXPANSION);
			int space = ((int?)data["gearInventoryRows"] ?? 1) * GEAR_SLOTS_PER_ROW + (expansion != null ? (int)((float?)expansion["value"] ?? 0f) : 0);
			return space - Play.Array(data, "gear").Count - Play.Array(data, "chests").Count;
		}

		// New gear goes into the inventory if there is room (savedToInventory), else it waits in the player's pending list.
		public static bool StoreGear(JObject player, JObject gear, string pending)
		{
			JObject data = Data(player);
			bool saved = GearSpace(data) > 0;
			gear["savedToInventory"] = saved;
			Play.Array(saved ? data : player, saved ? "gear" : pending).Add(gear);
			return saved;
		}

		public static void StoreRewardGear(JObject player, JObject gear, JObject rewardData)
		{
			Play.Array(rewardData, StoreGear(player, gear, REWARD_GEAR) ? "gear" : "pendingGear").Add(gear);
		}

		// Gear of a rarity made for the level: a generated gear def of that rarity whose level range holds the level (any
		// generated def if none is of that rarity), made at that rarity.
		public static JObject GearOfRarity(int rarity, int level)
		{
			List<JObject> defs = Server.defs.List("GearDefs", "gearDefs").Where(d => ((bool?)d["includeInGearGeneration"] ?? false)
				&& ((int?)d["minLevel"] ?? 0) <= level && (((int?)d["maxLevel"] ?? 0) == 0 || level <= (int)d["maxLevel"])).ToList();
			List<JObject> ofRarity = defs.Where(d => ((int?)d["rarity"] ?? 0) == rarity).ToList();
			defs = ofRarity.Count > 0 ? ofRarity : defs;
			return defs.Count == 0 ? null : Play.NewGear((int)defs[Play.random.Next(defs.Count)]["id"], level, rarity);
		}

		// A chest of a def for the player's current class at its level, locked (openedAfterUnixTime -1).
		public static JObject NewChest(JObject data, int chestDefId, int classDefId)
		{
			return new JObject
			{
				["id"] = Server.store.Next("lastChestId"), ["defId"] = chestDefId, ["areaId"] = -1, ["level"] = Play.Level(data),
				["classDefId"] = classDefId == -1 ? (int)data["currentClass"] : classDefId,
				["createdAtUnixTime"] = Server.Now, ["openedAfterUnixTime"] = -1
			};
		}

		// CharacterClassInst.AddXp: xp (none at the max level) into levels by CharacterLevelDefs, with SkillDefs'
		// skillPointsPerLevel for each; the CharacterLevelUpData of what came with the levels.
		public static JObject GainXp(JObject data, JObject inst, double xp)
		{
			int maxLevel = (int?)Server.defs.File("GlobalPlayerData")["maxLevel"] ?? 50;
			int level = (int)inst["level"];
			double current = ((double?)inst["currentXp"] ?? 0) + (level < maxLevel ? xp : 0);
			int levels = 0;
			while (level < maxLevel)
			{
				JObject levelDef = Server.defs.Find("CharacterLevelDefs", "characterLevelDefs", "level", level);
				int needed = levelDef != null ? (int?)levelDef["xp"] ?? 0 : 0;
				if (needed <= 0 || current < needed)
				{
					break;
				}
				current -= needed;
				level++;
				levels++;
			}
			if (level >= maxLevel)
			{
				level = maxLevel;
				current = 0;
			}
			int skillPoints = levels * ((int?)Server.defs.File("SkillDefs")["skillPointsPerLevel"] ?? 0);
			inst["level"] = level;
			inst["currentXp"] = current;
			inst["skillPoints"] = ((int?)inst["skillPoints"] ?? 0) + skillPoints;
			JArray newSkills = new JArray();
			JArray newAbilities = new JArray();
			if (levels > 0)
			{
				OpenSkillNodes(inst, newSkills, newAbilities);
			}
			// Other abilities come from ability books, not with levels. A class whose
			// CharacterClassDef asks for a level (CanEquip checks its own instance's level) joins at that level once a
			// class reaches it, with its required key item.
			JArray newClasses = new JArray();
			foreach (JObject def in Server.defs.List("CharacterClassDefs", "characterClassDefs"))
			{
				int keyItemId = (int?)def["requiredKeyItemDefId"] ?? -1;
				int required = (int?)def["requiredLevel"] ?? 0;
				if (levels > 0 && !((bool?)def["disabled"] ?? false) && required <= level && Play.ClassInst(data, (int)def["id"]) == null
					&& (keyItemId == -1 || Play.FindIn(Play.Array(data, "keyItemData"), "keyItemId", keyItemId) != null))
				{
					JObject newClass = Play.NewClass((int)def["id"]);
					newClass["level"] = Math.Max(1, required);
					Play.Array(data, "characterData").Add(newClass);
					newClasses.Add(newClass);
				}
			}
			Play.RefreshDisplayData(data);
			return new JObject
			{
				["skillPoints"] = skillPoints, ["newSkills"] = newSkills, ["newAbilities"] = newAbilities, ["newEquipSlots"] = new JArray(),
				["specialGearData"] = new JArray(), ["newCharacters"] = newClasses
			};
		}

		// The class's skill tree opens the nodes that need no skill points spent once the class's level reaches them (their
		// parent taken to its level), with the abilities they grant; what opened goes into the arrays given.
		public static void OpenSkillNodes(JObject inst, JArray newSkills, JArray newAbilities)
		{
			foreach (JObject node in Each(Server.defs.Find("SkillTreeDefs", "skillTreeDefs", "classDefId", (int)inst["classDefId"])?["nodes"]))
			{
				int parentId = (int?)node["parentSkillDefId"] ?? -1;
				JObject parent = parentId == -1 ? null : Play.FindIn(Play.Array(inst, "skills"), "skillDefId", parentId);
				if (((int?)node["totalSkillPoints"] ?? 0) == 0 && ((int?)node["requiredLevel"] ?? 0) <= (int)inst["level"]
					&& Play.FindIn(Play.Array(inst, "skills"), "skillDefId", (int)node["skillDefId"]) == null
					&& (parentId == -1 || parent != null && (int)parent["level"] >= ((int?)node["parentSkillRequiredLevel"] ?? 0)))
				{
					JObject skill = new JObject { ["skillDefId"] = node["skillDefId"], ["level"] = 1 };
					Play.Array(inst, "skills").Add(skill);
					newSkills.Add(skill.DeepClone());
					if (((int?)node["grantAbilityDefId"] ?? -1) != -1)
					{
						JObject ability = new JObject { ["abilityDefId"] = node["grantAbilityDefId"], ["level"] = 1, ["xp"] = 0 };
						Play.Array(inst, "abilities").Add(ability);
						newAbilities.Add(ability.DeepClone());
					}
				}
			}
		}

		// What a RewardDef gives, to the player and into the RewardData. Key items, tools and chests have no place in a
		// RewardData: the game learns of them with the next login.
		public static void Grant(JObject player, JObject reward, JObject rewardData)
		{
			JObject data = Data(player);
			int type = (int?)reward["rewardType"] ?? 0;
			int defId = (int?)reward["defId"] ?? 0;
			int amount = (int?)reward["amount"] ?? 0;
			int level = Play.Level(data);
			switch (type)
			{
				case REWARD_GEMS:
				case REWARD_GOLD:
					AddTo(data, type == REWARD_GEMS ? "gems" : "gold", amount);
					AddTo(rewardData, type == REWARD_GEMS ? "gems" : "gold", amount);
					break;
				case REWARD_XP:
					GainXp(data, CurrentClass(data), amount);
					AddTo(rewardData, "xp", amount);
					break;
				case REWARD_ITEM:
				case REWARD_RANDOM_ITEM:
					JArray choices = reward["itemDefIds"] as JArray;
					int itemDefId = type == REWARD_ITEM || choices == null || choices.Count == 0 ? defId : (int)choices[Play.random.Next(choices.Count)];
					JObject item = AddItem(data, itemDefId, Math.Max(1, amount));
					if (item != null)
					{
						Play.Array(rewardData, "items").Add(item);
					}
					break;
				case REWARD_RARE_GEAR:
				case REWARD_GEAR_DEF:
				case REWARD_SERVER_GEAR:
					bool forOtherClass = type == REWARD_GEAR_DEF && ((bool?)reward["grantForSpecificClass"] ?? false)
						&& (int?)reward["specificClass"] != (int)data["currentClass"];
					JObject gear = type == REWARD_RARE_GEAR ? GearOfRarity(RARITY_RARE, level)
						: type == REWARD_GEAR_DEF ? Play.NewGear(defId, level) : reward["serverGearInstance"] as JObject;
					if (gear != null && !forOtherClass)
					{
						StoreRewardGear(player, gear, rewardData);
					}
					break;
				case REWARD_KEY_ITEM:
					AddKeyItem(data, defId);
					break;
				case REWARD_TOOL:
					AddTool(data, defId);
					break;
				case REWARD_CHEST:
					if (Server.defs.Find("ChestDefs", "chestDefs", "id", defId) != null)
					{
						Play.Array(data, "chests").Add(NewChest(data, defId, (int?)reward["chestClassDefId"] ?? -1));
					}
					break;
			}
		}

		public static void GrantAll(JObject player, JToken rewards, JObject rewardData)
		{
			foreach (JObject reward in Each(rewards))
			{
				Grant(player, reward, rewardData);
			}
		}

		// A value of the defs' min/max/growth kind at a level: a roll between min and max, and growth for each level past the
		// first (as ChestDef's cost grows with baseCost + (level - 1) * growthCost).
		public static int Roll(int min, int max, float growth, int level)
		{
			return Play.random.Next(min, Math.Max(min, max) + 1) + (int)(growth * (level - 1));
		}

		// One entry, by its weight field.
		public static JObject Weighted(JToken entries, string weightField)
		{
			List<JObject> list = Each(entries).Where(e => ((int?)e[weightField] ?? 0) > 0).ToList();
			int roll = Play.random.Next(Math.Max(1, list.Sum(e => (int)e[weightField])));
			foreach (JObject entry in list)
			{
				roll -= (int)entry[weightField];
				if (roll < 0)
				{
					return entry;
				}
			}
			return null;
		}

		// ServerTimeSpan: within its start and end (UTC), a weekly or monthly span moved into this week or month.
		public static bool SpanActive(JObject span, out int endUnix)
		{
			DateTime start;
			DateTime end;
			endUnix = 0;
			if (span == null || !DateTime.TryParse((string)span["startTime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
				|| !DateTime.TryParse((string)span["endTime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
			{
				return false;
			}
			DateTime now = DateTime.UtcNow;
			TimeSpan length = end - start;
			if ((bool?)span["isWeekly"] ?? false)
			{
				DateTime day = now.AddDays((int)start.DayOfWeek - (int)now.DayOfWeek);
				start = new DateTime(day.Year, day.Month, day.Day, start.Hour, start.Minute, start.Second);
				if (start > now && start.AddDays(-7) + length > now)
				{
					start = start.AddDays(-7);
				}
			}
			else if ((bool?)span["isMonthly"] ?? false)
			{
				start = new DateTime(now.Year, now.Month, Math.Min(start.Day, DateTime.DaysInMonth(now.Year, now.Month)), start.Hour, start.Minute, start.Second);
			}
			end = start + length;
			endUnix = (int)Math.Min(int.MaxValue, new DateTimeOffset(DateTime.SpecifyKind(end, DateTimeKind.Utc)).ToUnixTimeSeconds());
			return start < now && end > now;
		}

		// ServerTimeSpans: the first of its spans that is active.
		public static bool SpansActive(JToken spans, out int endUnix)
		{
			endUnix = 0;
			foreach (JObject span in Each(spans?["timeSpans"]))
			{
				if (SpanActive(span, out endUnix))
				{
					return true;
				}
			}
			return false;
		}

		// SaleDef: the active sale of a SalesDef takes its saleAmount percent off a price (at least 1 left).
		public static int SalePrice(JToken salesDef, int cost)
		{
			int end;
			JObject sale = Each(salesDef?["sales"]).FirstOrDefault(s => SpansActive(s["timeSpans"], out end));
			int percent = sale != null ? (int?)sale["saleAmount"] ?? 20 : 0;
			return percent > 0 ? Math.Max(1, cost - cost * percent / 100) : cost;
		}
	}
}
