// Stands in for the game's server: the in-game shop (IAPShopService). What is bought with gold or gems is sold here:
// its stock (items, chests and the special gear) is kept beside the PlayerData and restocked each day; what costs real
// money (an IAPShopDefs entry with a store identifier) goes through VerifyPurchasePayload, which never finds it paid,
// and no ad is ever shown for an ad bonus.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Shop
	{
		// IAPShopSectionType
		const int SECTION_ITEMS = 1;
		const int SECTION_GEAR = 2;
		const int SECTION_GEM_BUNDLES = 3;
		const int SECTION_CHESTS = 5;
		const int SECTION_SPECIAL_GEAR = 8;
		const int KEY_ITEM_INVENTORY_EXPANSION = 1;
		const int CURRENCY_GOLD = 0;
		const int CURRENCY_GEM = 1;
		const int ITEM_TYPE_BATTLE = 0;
		// How long the shop's stock lasts.
		const int RESTOCK_SECONDS = 24 * 60 * 60;

		public static void Register()
		{
			Server.authenticated["IAPShopService.GetAllIAPShopData"] = GetAll;
			Server.authenticated["IAPShopService.GetIAPSectionData"] = GetSection;
			Server.authenticated["IAPShopService.PurchaseItem"] = PurchaseItem;
			Server.authenticated["IAPShopService.PurchaseSpecialGear"] = PurchaseSpecialGear;
			Server.authenticated["IAPShopService.PurchaseChest"] = PurchaseChest;
			Server.authenticated["IAPShopService.PurchaseGoldItem"] = PurchaseGoldItem;
			Server.authenticated["IAPShopService.PurchaseKeyItem"] = PurchaseKeyItem;
			Server.authenticated["IAPShopService.FollowedOnSocialMedia"] = FollowedOnSocialMedia;
			Server.authenticated["IAPShopService.ActivateBlessing"] = ActivateBlessing;
			Server.authenticated["IAPShopService.AdWatchedForBonus"] = (request, player) =>
			{
				JObject response = Play.Result(false);
				response["adBonusData"] = AdBonus();
				return response;
			};
		}

		static JObject File()
		{
			return Server.defs.File("IAPShopDefs");
		}

		static JObject SalesDef()
		{
			return new JObject { ["sales"] = new JArray() };
		}

		// The stock of a section, restocked once it has run out of time.
		static JObject Section(JObject player, string name)
		{
			JObject shop = Play.Object(player, "iapShop");
			JObject section = shop[name] as JObject;
			if (section == null || Server.Now >= (int)section["expire"])
			{
				section = Restock(Loot.Data(player), name);
				shop[name] = section;
			}
			return section;
		}

		// Items: every battle item with a price, its maxQuantity of them, sold one at a time. Chests: one of each chest
		// with a price, and the chest that costs nothing as the free chest. Special gear: while IAPShopDefs' specialGear
		// time span is on, a piece of each gear def that costs gems, made for the player's level and class.
		static JObject Restock(JObject data, string name)
		{
			JObject section = new JObject { ["expire"] = Server.Now + RESTOCK_SECONDS };
			JArray list = new JArray();
			if (name == "items")
			{
				foreach (JObject def in Server.defs.List("ItemDefs", "itemDefs").Where(d => !((bool?)d["disabled"] ?? false) && ((int?)d["cost"] ?? 0) > 0
					&& ((bool?)d["showInInventory"] ?? true) && ((int?)d["type"] ?? 0) == ITEM_TYPE_BATTLE))
				{
					int amount = Math.Max(1, (int?)def["maxQuantity"] ?? 1);
					list.Add(new JObject
					{
						["itemDefId"] = def["id"], ["currentAmount"] = amount, ["maxStackAmount"] = amount, ["stackQuantity"] = 1,
						["index"] = list.Count, ["salesDef"] = SalesDef()
					});
				}
			}
			else if (name == "chests")
			{
				foreach (JObject def in Server.defs.List("ChestDefs", "chestDefs"))
				{
					bool free = ((int?)def["baseCost"] ?? 0) <= 0 && ((float?)def["growthCost"] ?? 0f) <= 0f;
					JObject chest = new JObject { ["defId"] = def["id"], ["currentAmount"] = 1, ["maxAmount"] = 1, ["index"] = free ? -1 : list.Count, ["salesDef"] = SalesDef() };
					if (!free)
					{
						list.Add(chest);
					}
					else if (section["freeChest"] == null)
					{
						section["freeChest"] = chest;
					}
				}
			}
			else
			{
				int end;
				if (Loot.SpansActive(File()["specialGear"]?["timeSpans"], out end))
				{
					section["expire"] = end;
					foreach (JObject def in Server.defs.List("GearDefs", "gearDefs").Where(d => (bool?)d["costsGems"] ?? false))
					{
						JObject gear = Play.NewGear((int)def["id"], Play.Level(data));
						bool gems;
						gear["cost"] = Play.GearCost(gear, out gems);
						gear["currencyType"] = gems ? CURRENCY_GEM : CURRENCY_GOLD;
						gear["currentAmount"] = 1;
						gear["maxAmount"] = 1;
						gear["index"] = list.Count;
						gear["classDefId"] = data["currentClass"];
						gear["salesDef"] = SalesDef();
						list.Add(gear);
					}
				}
			}
			section["list"] = list;
			return section;
		}

		// AdBonusData: the day's IAPShopDefs.adStackSize ad bonuses, none of which can be watched.
		static JObject AdBonus()
		{
			return new JObject
			{
				["adsLeft"] = (int?)File()["adStackSize"] ?? 0, ["expiresUnixTimestamp"] = (Server.Now / RESTOCK_SECONDS + 1) * RESTOCK_SECONDS,
				["regenerated"] = false
			};
		}

		static JObject GetAll(JObject request, JObject player)
		{
			JObject items = Section(player, "items");
			JObject chests = Section(player, "chests");
			JObject gear = Section(player, "specialGear");
			JObject response = Play.Result(true);
			response["itemExpireUnixTime"] = items["expire"];
			response["items"] = items["list"];
			response["gearExpireUnixTime"] = gear["expire"];
			response["gear"] = gear["list"];
			response["specialGear"] = gear["list"];
			response["chestExpireUnixTime"] = chests["expire"];
			response["chests"] = chests["list"];
			response["freeChest"] = chests["freeChest"];
			response["adsData"] = AdBonus();
			return response;
		}

		static JObject GetSection(JObject request, JObject player)
		{
			int type = (int?)request["sectionType"] ?? -1;
			string name = type == SECTION_ITEMS ? "items" : type == SECTION_CHESTS ? "chests" : type == SECTION_GEAR || type == SECTION_SPECIAL_GEAR ? "specialGear" : null;
			if (name == null && type != SECTION_GEM_BUNDLES)
			{
				return Play.Result(false);
			}
			JObject response = Play.Result(true);
			response["sectionType"] = type;
			response["adsData"] = AdBonus();
			response["expireUnixTime"] = response["adsData"]["expiresUnixTimestamp"];
			if (name != null)
			{
				JObject section = Section(player, name);
				response["expireUnixTime"] = section["expire"];
				response[name == "items" ? "items" : name == "chests" ? "chests" : "gear"] = section["list"];
				response["freeChest"] = section["freeChest"];
			}
			return response;
		}

		// The offer at an index of a section's stock (the free chest at -1); a section restocked since answers with the
		// new stock (regenerated) instead.
		static JObject Offer(JObject player, string name, string listField, int index, JObject response)
		{
			JObject section = Play.Object(player, "iapShop")[name] as JObject;
			if (section == null || Server.Now >= (int)section["expire"])
			{
				section = Section(player, name);
				response["regenerated"] = true;
				response["expireUnixTimestamp"] = section["expire"];
				response[listField] = section["list"];
				response["freeChest"] = section["freeChest"];
				return null;
			}
			JObject offer = index == -1 ? section["freeChest"] as JObject : Play.FindIn(Play.Array(section, "list"), "index", index);
			return offer != null && ((int?)offer["currentAmount"] ?? 0) > 0 ? offer : null;
		}

		static bool PayIn(JObject data, int currencyType, int cost)
		{
			return (currencyType == CURRENCY_GOLD || currencyType == CURRENCY_GEM) && Play.Pay(data, cost, currencyType == CURRENCY_GEM);
		}

		// The callers apply only the RewardData to the balances, so it carries the price paid as a negative amount.
		static void Charge(JObject rewardData, int currencyType, int cost)
		{
			Loot.AddTo(rewardData, currencyType == CURRENCY_GEM ? "gems" : "gold", -cost);
		}

		static JObject PurchaseItem(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject response = Play.Result(false);
			JObject offer = Offer(player, "items", "items", (int?)request["itemIndex"] ?? -2, response);
			JObject def = offer == null ? null : Server.defs.Find("ItemDefs", "itemDefs", "id", (int)offer["itemDefId"]);
			int quantity = offer == null ? 0 : (int)offer["stackQuantity"];
			int currency = def != null ? (int?)def["currencyType"] ?? CURRENCY_GOLD : CURRENCY_GOLD;
			int cost = def != null ? quantity * ((int?)def["cost"] ?? 0) : 0;
			if (def == null || !PayIn(data, currency, cost))
			{
				return response;
			}
			offer["currentAmount"] = (int)offer["currentAmount"] - 1;
			JObject rewardData = Loot.NewRewardData();
			Play.Array(rewardData, "items").Add(Loot.AddItem(data, (int)def["id"], quantity));
			Charge(rewardData, currency, cost);
			response["success"] = true;
			response["rewardData"] = rewardData;
			return response;
		}

		static JObject PurchaseSpecialGear(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject response = Play.Result(false);
			JObject offer = Offer(player, "specialGear", "gear", (int?)request["gearIndex"] ?? -2, response);
			if (offer == null || Loot.GearSpace(data) <= 0 || !PayIn(data, (int)offer["currencyType"], (int)offer["cost"]))
			{
				return response;
			}
			offer["currentAmount"] = (int)offer["currentAmount"] - 1;
			JObject gear = (JObject)offer.DeepClone();
			foreach (string shopField in new string[] { "cost", "currencyType", "currentAmount", "maxAmount", "index", "classDefId", "salesDef" })
			{
				gear.Remove(shopField);
			}
			gear["id"] = Server.store.Next("lastGearId");
			gear["savedToInventory"] = true;
			Play.Array(data, "gear").Add(gear);
			response["success"] = true;
			response["newGoldBalance"] = data["gold"];
			response["newGemBalance"] = data["gems"];
			response["newGear"] = gear;
			return response;
		}

		// IAPShopChestInst.ChestCost (baseCost + growthCost a level), opened at once: ChestDef's gold and gems for the level
		// and a piece of gear of the chest's rarity.
		static JObject PurchaseChest(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int level = Play.Level(data);
			JObject response = Play.Result(false);
			JObject offer = Offer(player, "chests", "chests", (int?)request["chestIndex"] ?? -2, response);
			JObject def = offer == null ? null : Server.defs.Find("ChestDefs", "chestDefs", "id", (int)offer["defId"]);
			int currency = def != null ? (int?)def["currencyType"] ?? CURRENCY_GOLD : CURRENCY_GOLD;
			int cost = def == null || (int)offer["index"] == -1 ? 0 : (int)Math.Ceiling(((int?)def["baseCost"] ?? 0) + (level - 1) * ((float?)def["growthCost"] ?? 0f));
			if (def == null || (cost > 0 && !PayIn(data, currency, cost)))
			{
				return response;
			}
			offer["currentAmount"] = (int)offer["currentAmount"] - 1;
			JObject rewards = Loot.NewRewardData();
			int gold = Math.Max(0, Loot.Roll((int?)def["minGold"] ?? 0, (int?)def["maxGold"] ?? 0, (float?)def["goldGrowth"] ?? 0f, level));
			int gems = Math.Max(0, Loot.Roll((int?)def["minGems"] ?? 0, (int?)def["maxGems"] ?? 0, (float?)def["gemGrowth"] ?? 0f, level));
			Loot.Grant(player, new JObject { ["rewardType"] = Loot.REWARD_GOLD, ["amount"] = gold }, rewards);
			Loot.Grant(player, new JObject { ["rewardType"] = Loot.REWARD_GEMS, ["amount"] = gems }, rewards);
			JObject gear = Loot.GearOfRarity((int?)def["rarity"] ?? 0, level);
			if (gear != null)
			{
				Loot.StoreRewardGear(player, gear, rewards);
			}
			Charge(rewards, currency, cost);
			response["success"] = true;
			response["newGoldBalance"] = data["gold"];
			response["newGemBalance"] = data["gems"];
			response["rewards"] = rewards;
			return response;
		}

		// An IAPShopDefs entry sold for gold or gems (none with a store identifier), at its sale price.
		static JObject ShopDef(JToken defs, int id)
		{
			JObject def = Loot.Each(defs).FirstOrDefault(d => (int?)d["id"] == id);
			return def != null && ((bool?)def["enabled"] ?? false) && string.IsNullOrEmpty((string)def["identifier"]) ? def : null;
		}

		static JObject PurchaseGoldItem(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject def = ShopDef(File()["goldItems"], (int?)request["goldItemId"] ?? -1);
			int currency = def != null ? (int?)def["currencyType"] ?? CURRENCY_GEM : CURRENCY_GEM;
			int cost = def != null ? Loot.SalePrice(def["salesDef"], (int?)def["cost"] ?? 0) : 0;
			if (def == null || !PayIn(data, currency, cost))
			{
				return Play.Result(false);
			}
			JObject rewardData = Loot.NewRewardData();
			Loot.Grant(player, new JObject { ["rewardType"] = Loot.REWARD_GOLD, ["amount"] = (int?)def["goldAmount"] ?? 0 }, rewardData);
			Charge(rewardData, currency, cost);
			JObject response = Play.Result(true);
			response["rewardData"] = rewardData;
			return response;
		}

		// A wallet or inventory expansion (goldExpansionDefs or invExpansionDefs) the player does not have yet.
		static JObject PurchaseKeyItem(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			string list = ((int?)request["iapType"] ?? 0) == KEY_ITEM_INVENTORY_EXPANSION ? "invExpansionDefs" : "goldExpansionDefs";
			JObject def = ShopDef(File()[list], (int?)request["iapId"] ?? -1);
			int keyItemId = def != null ? (int?)def["keyItemId"] ?? -1 : -1;
			if (def == null || Play.FindIn(Play.Array(data, "keyItemData"), "keyItemId", keyItemId) != null
				|| Server.defs.Find("KeyItemDefs", "defs", "id", keyItemId) == null
				|| !PayIn(data, (int?)def["currencyType"] ?? CURRENCY_GEM, Loot.SalePrice(def["salesDef"], (int?)def["cost"] ?? 0)))
			{
				return Play.Result(false);
			}
			JObject response = Play.Result(true);
			response["newKeyItemInst"] = Loot.AddKeyItem(data, keyItemId);
			response["newGoldBalance"] = data["gold"];
			response["newGemBalance"] = data["gems"];
			return response;
		}

		// A blessing the shop sells (IAPShopDefs' blessings): BlessingDefs' price at the entry's sale, or nothing when its free
		// use is due (allowFreeUse, every freeUseIntervalHours); it lasts durationMinutes more than any time it has left.
		static JObject ActivateBlessing(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int blessingId = (int?)request["blessingId"] ?? -1;
			JObject entry = Loot.Each(File()["blessings"]).FirstOrDefault(d => (int?)d["blessingId"] == blessingId && ((bool?)d["enabled"] ?? false));
			JObject def = Server.defs.Find("BlessingDefs", "blessings", "id", blessingId);
			JArray blessings = Play.Array(data, "blessingData");
			JObject inst = Play.FindIn(blessings, "blessingDefId", blessingId);
			bool free = def != null && ((bool?)def["allowFreeUse"] ?? false) && (inst == null || Server.Now >= ((int?)inst["freeUseExpireUnixTimestamp"] ?? 0));
			if (entry == null || def == null || ((bool?)def["disabled"] ?? false) || Play.Level(data) < ((int?)def["requiredLevel"] ?? -1)
				|| ((bool?)request["freeUse"] ?? false) != free
				|| (!free && !PayIn(data, (int?)def["currencyType"] ?? CURRENCY_GEM, Loot.SalePrice(entry["salesDef"], (int?)def["cost"] ?? 0))))
			{
				return Play.Result(false);
			}
			if (inst == null)
			{
				inst = new JObject { ["blessingDefId"] = blessingId, ["expirationUnixTimestamp"] = 0, ["freeUseExpireUnixTimestamp"] = 0 };
				blessings.Add(inst);
			}
			inst["expirationUnixTimestamp"] = Math.Max(Server.Now, (int)inst["expirationUnixTimestamp"]) + ((int?)def["durationMinutes"] ?? 0) * 60;
			if (free)
			{
				inst["freeUseExpireUnixTimestamp"] = Server.Now + ((int?)def["freeUseIntervalHours"] ?? 0) * 3600;
			}
			JObject response = Play.Result(true);
			response["goldBalance"] = data["gold"];
			response["gemBalance"] = data["gems"];
			response["blessingId"] = blessingId;
			response["activeBlessings"] = blessings;
			return response;
		}

		// The facebookBonus or twitterBonus gems, once for each platform.
		static JObject FollowedOnSocialMedia(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int platform = (int?)request["socialMediaPlatform"] ?? -1;
			JObject def = File()[platform == 0 ? "facebookBonus" : "twitterBonus"] as JObject;
			JArray followed = Play.Array(data, "socialMediaData");
			if (def == null || platform < 0 || platform > 1 || Play.FindIn(followed, "platform", platform) != null)
			{
				return Play.Result(false);
			}
			followed.Add(new JObject { ["platform"] = platform, ["followed"] = true });
			JObject rewardData = Loot.NewRewardData();
			Loot.Grant(player, new JObject { ["rewardType"] = Loot.REWARD_GEMS, ["amount"] = (int?)def["gemAmount"] ?? 0 }, rewardData);
			JObject response = Play.Result(true);
			response["rewardData"] = rewardData;
			response["socialMediaPlatform"] = platform;
			return response;
		}
	}
}
