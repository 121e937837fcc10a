// Stands in for the game's server: the side activities. Minigames (archery, minecart and the rest of MinigameDefs:
// free-play charges, bonus plays, score prizes), fishing nooks (FishingDefs), rushes (RushDefs), Rydian's trades
// (RydianDefs) and quests (QuestDefs), kept in the stored PlayerData where the game reads them back at login.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Activities
	{
		// KeyItemCategory.FishingRod, and KeyItemTypes.WoodenRod whose RodUpgradeDef a player without a rod fishes with.
		const int KEY_ITEM_CATEGORY_FISHING_ROD = 2;
		const int WOODEN_ROD = 10;
		// KeyItemTypes.Fishing: held once the player has fished, so the nook's instructions are shown no more.
		const int FISHING = 20;
		// How many fish a nook is stocked with, and how long an emptied nook takes to fill again by itself.
		const int FISH_PER_NOOK = 5;
		const int NOOK_REFILL_SECONDS = 24 * 60 * 60;
		// How long Rydian's trades last, and how many times each can be made in that time.
		const int RYDIAN_REFRESH_SECONDS = 24 * 60 * 60;
		const int RYDIAN_TRADES_EACH = 1;

		public static void Register()
		{
			Server.authenticated["MinigameService.DiscoveredMinigame"] = DiscoveredMinigame;
			Server.authenticated["MinigameService.StartMinigame"] = StartMinigame;
			Server.authenticated["MinigameService.EndMinigame"] = EndMinigame;
			Server.authenticated["MinigameService.SpeedUpUnlocking"] = SpeedUpMinigame;
			Server.authenticated["FishingService.UpdateVisitedNook"] = VisitNook;
			Server.authenticated["FishingService.FishingDataUpdate"] = (request, player) =>
			{
				RodWear(request, Loot.Data(player));
				JObject response = Play.Result(true);
				response["newKeyItemInst"] = Loot.AddKeyItem(Loot.Data(player), FISHING) ?? new JObject { ["keyItemId"] = -1 };
				return FishingUpdate(request, player, response);
			};
			Server.authenticated["FishingService.RestockNookRequest"] = RestockNook;
			Server.authenticated["FishingService.RepairRod"] = RepairRod;
			Server.authenticated["RushService.PayToStartRush"] = PayToStartRush;
			Server.authenticated["RushService.EndRush"] = EndRush;
			Server.authenticated["RydianService.LoadData"] = (request, player) =>
			{
				JObject response = Play.Result(true);
				response["rydianData"] = Rydian(player, false);
				return response;
			};
			Server.authenticated["RydianService.Trade"] = RydianTrade;
			Server.authenticated["QuestService.SubmitStepComplete"] = (request, player) => Quests(request, player, true);
			Server.authenticated["QuestService.TurnInQuestItems"] = (request, player) => Quests(request, player, false);
		}

		#region Minigames

		static JObject MinigameFile()
		{
			return Server.defs.File("MinigameDefs");
		}

		static int Cooldown()
		{
			return Math.Max(60, ((int?)MinigameFile()["cooldownTimeMinutes"] ?? 0) * 60);
		}

		// The free plays: a charge comes back every cooldownTimeMinutes (freePlayTimestampUnix is when the next one comes),
		// up to maxFreeCharges; the claimed score prizes are cleared every prizeResetTimeHours.
		static JObject MinigameData(JObject player)
		{
			JObject file = MinigameFile();
			JObject minigames = Play.Object(Loot.Data(player), "minigameData");
			Play.Array(minigames, "minigameInsts");
			int max = (int?)file["maxFreeCharges"] ?? 0;
			int charges = minigames["freePlayTimestampUnix"] == null ? max : (int?)minigames["freePlayCharges"] ?? 0;
			int next = (int?)minigames["freePlayTimestampUnix"] ?? 0;
			while (charges < max && Server.Now >= next)
			{
				charges++;
				next += Cooldown();
			}
			minigames["freePlayCharges"] = charges;
			minigames["freePlayTimestampUnix"] = next;
			minigames["bonusPlayCount"] = (int?)minigames["bonusPlayCount"] ?? 0;
			if (Server.Now >= ((int?)minigames["prizeResetTimestampUnix"] ?? 0))
			{
				foreach (JObject inst in Play.Array(minigames, "minigameInsts"))
				{
					inst["claimedPrizeIds"] = new JArray();
				}
				minigames["prizeResetTimestampUnix"] = Server.Now + Math.Max(1, (int?)file["prizeResetTimeHours"] ?? 24) * 3600;
			}
			return minigames;
		}

		static JObject MinigameDef(JObject request)
		{
			JObject def = Server.defs.Find("MinigameDefs", "minigames", "id", (int?)request["minigameDefId"] ?? -1);
			return def != null && !((bool?)def["disabled"] ?? false) ? def : null;
		}

		static JObject DiscoveredMinigame(JObject request, JObject player)
		{
			JObject def = MinigameDef(request);
			JObject minigames = MinigameData(player);
			if (def == null)
			{
				return Play.Result(false);
			}
			JObject inst = Play.FindIn(Play.Array(minigames, "minigameInsts"), "minigameDefId", (int)def["id"]);
			if (inst == null)
			{
				inst = new JObject
				{
					["minigameDefId"] = (int)def["id"], ["highestScore"] = 0, ["rank"] = 0, ["prevRank"] = 0,
					["claimedPrizeIds"] = new JArray(), ["oneTimePrizeIds"] = new JArray()
				};
				Play.Array(minigames, "minigameInsts").Add(inst);
			}
			JObject response = Play.Result(true);
			response["minigameInst"] = inst;
			response["freePlayCharges"] = minigames["freePlayCharges"];
			return response;
		}

		// A play takes a free charge, else a bonus play; taking a charge from full starts the wait for the next one.
		static JObject StartMinigame(JObject request, JObject player)
		{
			JObject def = MinigameDef(request);
			JObject minigames = MinigameData(player);
			if (def == null || Play.FindIn(Play.Array(minigames, "minigameInsts"), "minigameDefId", (int)def["id"]) == null)
			{
				return Play.Result(false);
			}
			int charges = (int)minigames["freePlayCharges"];
			if (charges > 0)
			{
				if (charges >= ((int?)MinigameFile()["maxFreeCharges"] ?? 0))
				{
					minigames["freePlayTimestampUnix"] = Server.Now + Cooldown();
				}
				minigames["freePlayCharges"] = charges - 1;
			}
			else if ((int)minigames["bonusPlayCount"] > 0)
			{
				minigames["bonusPlayCount"] = (int)minigames["bonusPlayCount"] - 1;
			}
			else
			{
				return Play.Result(false);
			}
			JObject response = Play.Result(true);
			response["freePlayTimestampUnix"] = minigames["freePlayTimestampUnix"];
			response["bonusPlayCount"] = minigames["bonusPlayCount"];
			response["freePlayCharges"] = minigames["freePlayCharges"];
			return response;
		}

		// The score's prizes: each prize whose score is reached, once per prize reset, and each one-time prize once ever.
		static JObject EndMinigame(JObject request, JObject player)
		{
			JObject def = MinigameDef(request);
			JObject minigames = MinigameData(player);
			JObject inst = def == null ? null : Play.FindIn(Play.Array(minigames, "minigameInsts"), "minigameDefId", (int)def["id"]);
			if (inst == null)
			{
				return Play.Result(false);
			}
			int score = (int?)request["score"] ?? 0;
			inst["highestScore"] = Math.Max((int?)inst["highestScore"] ?? 0, score);
			Social.Made(Loot.Data(player), Social.BOARD_MINIGAME, (int)def["id"], score);
			JObject rewardData = Loot.NewRewardData();
			foreach (string[] prizes in new string[][] { new[] { "prizes", "claimedPrizeIds" }, new[] { "oneTimePrizes", "oneTimePrizeIds" } })
			{
				JArray claimed = Play.Array(inst, prizes[1]);
				foreach (JObject prize in Loot.Each(def[prizes[0]]))
				{
					if (score >= ((int?)prize["score"] ?? 0) && !claimed.Any(id => (int)id == (int)prize["id"]))
					{
						claimed.Add((int)prize["id"]);
						Loot.Grant(player, prize["reward"] as JObject ?? new JObject(), rewardData);
					}
				}
			}
			JObject response = Play.Result(true);
			response["minigameDefId"] = (int)def["id"];
			response["prizeResetTimestampUnix"] = minigames["prizeResetTimestampUnix"];
			response["claimedPrizeIds"] = inst["claimedPrizeIds"];
			response["oneTimePrizeInsts"] = inst["oneTimePrizeIds"];
			response["rewardData"] = rewardData;
			return response;
		}

		// MinigameDataFile.GemCost buys a charge now: gemCostPerSecond for the wait left, or gemChargeCost.
		static JObject SpeedUpMinigame(JObject request, JObject player)
		{
			JObject file = MinigameFile();
			JObject data = Loot.Data(player);
			JObject minigames = MinigameData(player);
			int charges = (int)minigames["freePlayCharges"];
			bool buy = charges < ((int?)file["maxFreeCharges"] ?? 0);
			int cost = ((bool?)file["useTimeScalingCost"] ?? false)
				? Math.Max(1, (int)Math.Ceiling(((float?)file["gemCostPerSecond"] ?? 1f) * ((int)minigames["freePlayTimestampUnix"] - Server.Now)))
				: (int?)file["gemChargeCost"] ?? 10;
			if (buy && !Play.Pay(data, cost, true))
			{
				return Play.Result(false);
			}
			if (buy)
			{
				minigames["freePlayCharges"] = charges + 1;
				minigames["freePlayTimestampUnix"] = Server.Now + Cooldown();
			}
			JObject response = Play.Result(true);
			response["purchasedSpeedUp"] = buy;
			response["newGemBalance"] = data["gems"];
			response["freePlayCharges"] = minigames["freePlayCharges"];
			return response;
		}

		#endregion

		#region Fishing

		static JObject FishingFile()
		{
			return Server.defs.File("FishingDefs");
		}

		// The RodUpgradeDef of the player's best rod (the wooden rod's without one).
		static float MaxDurability(JObject data)
		{
			JObject rod = Loot.BestKeyItemDef(data, KEY_ITEM_CATEGORY_FISHING_ROD);
			int keyItem = rod != null ? (int)rod["id"] : WOODEN_ROD;
			JObject upgrade = Server.defs.Find("FishingDefs", "rodUpgradeDefs", "keyItem", keyItem);
			return upgrade != null ? (float?)upgrade["durability"] ?? 100f : 100f;
		}

		// AnglerData: a new angler starts with a whole rod and the default lure; the rod mends by durabilityReplenish each
		// durabilityReplenishIntervalSeconds.
		static JObject Angler(JObject data)
		{
			JObject file = FishingFile();
			JObject angler = data["anglerData"] as JObject;
			if (angler == null)
			{
				angler = new JObject
				{
					["rodDurability"] = MaxDurability(data), ["equippedLureId"] = (int?)file["defaultLureDefId"] ?? 0,
					["lastRodRepairTickUnixTimestamp"] = Server.Now, ["overallRank"] = 0, ["overallPrevRank"] = 0, ["nookInstances"] = new JArray()
				};
				data["anglerData"] = angler;
			}
			int interval = Math.Max(1, (int?)file["durabilityReplenishIntervalSeconds"] ?? 60);
			int ticks = (Server.Now - ((int?)angler["lastRodRepairTickUnixTimestamp"] ?? Server.Now)) / interval;
			if (ticks > 0)
			{
				angler["rodDurability"] = Math.Min(MaxDurability(data), (float)angler["rodDurability"] + ticks * ((float?)file["durabilityReplenish"] ?? 0f));
				angler["lastRodRepairTickUnixTimestamp"] = (int)angler["lastRodRepairTickUnixTimestamp"] + ticks * interval;
			}
			// each nook's record ranked among every player's at that nook (its overall leaderboard rank)
			foreach (JObject nook in Play.Array(angler, "nookInstances").Children<JObject>())
			{
				nook["rank"] = Social.Rank(data, Social.BOARD_FISHING, (int)nook["id"]);
			}
			return angler;
		}

		// The rod's wear from casting and broken lines is counted by the game (FishingBehaviorData's castDamage) and sent
		// with each fishing update; it can only lower the durability the rod has mended to here.
		static void RodWear(JObject request, JObject data)
		{
			JObject angler = Angler(data);
			float sent = (float?)request["rodDurability"] ?? (float)angler["rodDurability"];
			angler["rodDurability"] = Math.Max(0f, Math.Min((float)angler["rodDurability"], sent));
		}

		// The nook's fish: FISH_PER_NOOK of FishingDefs' fish, each of a size between half and one and a half.
		static void Stock(JObject nook)
		{
			List<JObject> fish = Server.defs.List("FishingDefs", "fishDefs").ToList();
			JArray existing = new JArray();
			for (int i = 0; i < FISH_PER_NOOK && fish.Count > 0; i++)
			{
				existing.Add(new JObject
				{
					["id"] = Server.store.Next("lastFishId"), ["fishDefId"] = (int)fish[Play.random.Next(fish.Count)]["id"],
					["sizeModifier"] = Math.Round(0.5 + Play.random.NextDouble(), 2)
				});
			}
			nook["existingFish"] = existing;
			nook["stockedAtUnixTime"] = Server.Now;
		}

		static JObject Nook(JObject player, JObject request)
		{
			int nookId = (int?)request["nookId"] ?? -1;
			if (Server.defs.Find("FishingDefs", "fishingNookDefs", "id", nookId) == null)
			{
				return null;
			}
			JArray nooks = Play.Array(Angler(Loot.Data(player)), "nookInstances");
			JObject nook = Play.FindIn(nooks, "id", nookId);
			if (nook == null)
			{
				nook = new JObject { ["id"] = nookId, ["score"] = 0, ["rank"] = 0, ["prevRank"] = 0 };
				Stock(nook);
				nooks.Add(nook);
			}
			else if (Play.Array(nook, "existingFish").Count == 0 && Server.Now - ((int?)nook["stockedAtUnixTime"] ?? 0) >= NOOK_REFILL_SECONDS)
			{
				Stock(nook);
			}
			return nook;
		}

		static JObject VisitNook(JObject request, JObject player)
		{
			JObject nook = Nook(player, request);
			JObject response = Play.Result(nook != null);
			response["nookInstance"] = nook;
			response["anglerData"] = Loot.Data(player)["anglerData"];
			return response;
		}

		// The fish caught leave the nook for the inventory (their FishDef's item) and may raise the nook's best score; the
		// ones that got away leave it too; the lures' counts come down to what the game counted.
		static JObject FishingUpdate(JObject request, JObject player, JObject response)
		{
			JObject data = Loot.Data(player);
			JObject nook = Nook(player, request);
			if (nook == null)
			{
				return Play.Result(false);
			}
			JArray items = new JArray();
			foreach (string field in new string[] { "caughtFish", "fledFish" })
			{
				foreach (JObject sent in Loot.Each(request[field]))
				{
					JObject fish = Play.FindIn(Play.Array(nook, "existingFish"), "id", (long?)sent["id"] ?? -1);
					JObject def = fish == null ? null : Server.defs.Find("FishingDefs", "fishDefs", "id", (int)fish["fishDefId"]);
					fish?.Remove();
					JObject item = field == "caughtFish" && def != null ? Loot.AddItem(data, (int?)def["itemDefId"] ?? -1, 1) : null;
					if (item != null)
					{
						items.Add(item);
						nook["score"] = Math.Max((int?)nook["score"] ?? 0, Social.Made(data, Social.BOARD_FISHING, (int)nook["id"], (int)Math.Round((float)(((int?)def["score"] ?? 0) * (float)((double?)fish["sizeModifier"] ?? 1)))));
					}
				}
			}
			foreach (JObject lure in Loot.Each(request["lures"]))
			{
				JObject lureDef = Server.defs.Find("FishingDefs", "lureDefs", "id", (int?)lure["defId"] ?? -1);
				if (lureDef != null && (int?)lureDef["id"] != (int?)FishingFile()["defaultLureDefId"])
				{
					int itemDefId = (int?)lureDef["itemDefId"] ?? -1;
					Loot.RemoveItem(data, itemDefId, Loot.ItemCount(data, itemDefId) - Math.Max(0, (int?)lure["lureCount"] ?? 0));
				}
			}
			response["anglerData"] = Angler(data);
			response["newFishItemInsts"] = items;
			return response;
		}

		// Paying gems instead of watching an ad (no ad is ever shown, so only gems are taken); what is paid for is done
		// before the update is answered.
		static JObject PayForFishing(JObject request, JObject player, int cost, string balanceField, Action<JObject> paidFor)
		{
			JObject data = Loot.Data(player);
			JObject nook = Nook(player, request);
			if (!((bool?)request["forGems"] ?? false) || nook == null || !Play.Pay(data, cost, true))
			{
				return Play.Result(false);
			}
			RodWear(request, data);
			paidFor(nook);
			JObject response = Play.Result(true);
			response["forGems"] = true;
			response[balanceField] = data["gems"];
			return FishingUpdate(request, player, response);
		}

		// FishingDefs' restockGemCost fills the nook again.
		static JObject RestockNook(JObject request, JObject player)
		{
			JObject response = PayForFishing(request, player, (int?)FishingFile()["restockGemCost"] ?? 0, "gemBalance", Stock);
			response["nookInstance"] = (bool)response["success"] ? Nook(player, request) : null;
			return response;
		}

		// Mending the rod now costs FishingDefs' gemCostPerSecond for the time it would take to mend by itself.
		static JObject RepairRod(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject file = FishingFile();
			RodWear(request, data);
			JObject angler = Angler(data);
			float missing = MaxDurability(data) - (float)angler["rodDurability"];
			float perTick = Math.Max(0.001f, (float?)file["durabilityReplenish"] ?? 0f);
			int seconds = (int)Math.Ceiling(missing / perTick) * Math.Max(1, (int?)file["durabilityReplenishIntervalSeconds"] ?? 60);
			return PayForFishing(request, player, Math.Max(1, (int)Math.Ceiling(((float?)file["gemCostPerSecond"] ?? 1f) * seconds)), "newGemBalance", nook =>
			{
				angler["rodDurability"] = MaxDurability(data);
				angler["lastRodRepairTickUnixTimestamp"] = Server.Now;
			});
		}

		#endregion

		#region Rushes

		// The rush must be on (its RushDef's time span); the player's wait after a rush is kept beside the PlayerData.
		static JObject RushInst(JObject player, JObject request, out JObject def)
		{
			int rushId = (int?)request["rushId"] ?? -1;
			int end;
			def = Server.defs.Find("RushDefs", "rushDefs", "rushId", rushId);
			if (def == null || !Loot.SpanActive(def["timeSpan"] as JObject, out end))
			{
				return null;
			}
			JObject rushes = Play.Object(player, "rushes");
			JObject inst = rushes[rushId.ToString()] as JObject;
			if (inst == null)
			{
				inst = new JObject { ["rushId"] = rushId, ["freePlayTimeStampUnix"] = 0 };
				rushes[rushId.ToString()] = inst;
			}
			return inst;
		}

		// PlayerRushInst.GemCost: gemCostPerSecond for the wait left (at least 1 gem) opens the rush now.
		static JObject PayToStartRush(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject def;
			JObject inst = RushInst(player, request, out def);
			int secondsLeft = inst == null ? 0 : (int)inst["freePlayTimeStampUnix"] - Server.Now;
			float perSecond = (float?)Server.defs.File("RushDefs")["gemCostPerSecond"] ?? 1f;
			if (inst == null || (secondsLeft > 0 && !Play.Pay(data, Math.Max(1, (int)Math.Ceiling(perSecond * secondsLeft)), true)))
			{
				return Play.Result(false);
			}
			inst["freePlayTimeStampUnix"] = Server.Now;
			JObject response = Play.Result(true);
			response["newGemBalance"] = data["gems"];
			response["freePlayTimestampUnix"] = Server.Now;
			return response;
		}

		// A rush ended starts the RushDef's minuteCooldown; its record (completions, best time) is kept with it. The game
		// asks no leave to start one, so a run that began while the rush was on its wait is refused at its end. A completed
		// rush gives one of the def's rushRewardGear, picked by weight, at the player's level.
		static JObject EndRush(JObject request, JObject player)
		{
			JObject def;
			JObject inst = RushInst(player, request, out def);
			int time = (int?)request["runTimeInMiliseconds"] ?? 0;
			if (inst == null || Server.Now - time / 1000 < (int)inst["freePlayTimeStampUnix"])
			{
				return Play.Result(false);
			}
			inst["freePlayTimeStampUnix"] = Server.Now + ((int?)def["minuteCooldown"] ?? 30) * 60;
			JObject response = Play.Result(true);
			if ((bool?)request["completed"] ?? false)
			{
				Loot.AddTo(inst, "completedTimes", 1);
				inst["fastestTimeMiliseconds"] = Math.Min((int?)inst["fastestTimeMiliseconds"] ?? int.MaxValue, time);
				List<JObject> rewards = (def["rushRewardGear"] as JArray ?? new JArray()).OfType<JObject>().ToList();
				int roll = Play.random.Next(Math.Max(1, rewards.Sum(r => (int?)r["weight"] ?? 0)));
				JObject reward = rewards.FirstOrDefault(r => (roll -= (int?)r["weight"] ?? 0) < 0);
				JObject rewardData = Loot.NewRewardData();
				if (reward != null)
				{
					Loot.StoreRewardGear(player, Play.NewGear((int)reward["gearDefId"], Play.Level(Loot.Data(player))), rewardData);
				}
				response["rewardData"] = rewardData;
			}
			Loot.AddTo(inst, "monsterKills", (int?)request["monsterKills"] ?? 0);
			Loot.AddTo(inst, "bossKills", (int?)request["bossKills"] ?? 0);
			response["freePlayTimestampUnix"] = inst["freePlayTimeStampUnix"];
			return response;
		}

		// What the player's data carries at sign-in beside what is stored in it: their wait on the rush that is on, the Rydian
		// nodes (all of RydianDefs') where he may show up, and the minigames' free plays as they stand.
		public static void SignIn(JObject player)
		{
			JObject data = Loot.Data(player);
			JObject active = Server.defs.List("RushDefs", "rushDefs").FirstOrDefault(d => { int end; return Loot.SpanActive(d["timeSpan"] as JObject, out end); });
			data["rushData"] = active == null ? null : Play.Object(player, "rushes")[((int)active["rushId"]).ToString()];
			data["availableRydianNodeDefIds"] = new JArray(Server.defs.List("RydianDefs", "nodes").Select(n => (int)n["id"]));
			MinigameData(player);
		}

		#endregion

		#region Rydian

		// Rydian's trades: every trade of RydianDefs, in their sort order, RYDIAN_TRADES_EACH times each until the refresh.
		static JObject Rydian(JObject player, bool refresh)
		{
			JObject rydian = player["rydian"] as JObject;
			if (rydian == null || refresh || Server.Now >= (int)rydian["refreshTimestampUnix"])
			{
				List<JObject> trades = Server.defs.List("RydianDefs", "trades").OrderBy(t => (int?)t["sortOrder"] ?? 0).ToList();
				rydian = new JObject
				{
					["tradeId"] = Server.store.Next("lastRydianTradeId"), ["refreshTimestampUnix"] = Server.Now + RYDIAN_REFRESH_SECONDS,
					["availableTradeDefIds"] = new JArray(trades.Select(t => (int)t["id"])),
					["trades"] = new JArray(trades.Select(t => new JObject { ["defId"] = (int)t["id"], ["remaining"] = RYDIAN_TRADES_EACH }))
				};
				player["rydian"] = rydian;
			}
			return rydian;
		}

		// A trade of the current offer: the def's items and price for its reward. A trade of an offer that has since
		// been refreshed answers with the new offer.
		static JObject RydianTrade(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject rydian = Rydian(player, false);
			JObject response = Play.Result(false);
			if ((long)rydian["tradeId"] != ((long?)request["tradeId"] ?? -1))
			{
				response["refreshed"] = true;
				response["rydianData"] = rydian;
				return response;
			}
			int defId = (int?)request["tradeDefId"] ?? -1;
			JObject def = Server.defs.Find("RydianDefs", "trades", "id", defId);
			JObject trade = Play.FindIn(Play.Array(rydian, "trades"), "defId", defId);
			int itemId = def != null ? (int?)def["itemId"] ?? -1 : -1;
			int itemCount = def != null ? (int?)def["itemCount"] ?? 0 : 0;
			if (def == null || trade == null || (int)trade["remaining"] <= 0 || Loot.ItemCount(data, itemId) < itemCount
				|| !Play.Pay(data, (int?)def["cost"] ?? 0, ((int?)def["currencyType"] ?? 0) == 1))
			{
				return response;
			}
			Loot.RemoveItem(data, itemId, itemCount);
			trade["remaining"] = (int)trade["remaining"] - 1;
			JObject rewardData = Loot.NewRewardData();
			Loot.Grant(player, def["reward"] as JObject ?? new JObject(), rewardData);
			// the game applies only the reward to its balances, so the reward carries the price paid as a negative amount
			Loot.AddTo(rewardData, ((int?)def["currencyType"] ?? 0) == 1 ? "gems" : "gold", -((int?)def["cost"] ?? 0));
			response["success"] = true;
			response["trade"] = trade;
			response["reward"] = rewardData;
			response["refreshed"] = false;
			response["rydianData"] = rydian;
			return response;
		}

		#endregion

		#region Quests

		// The quests as the game moved them (new ones, tasks' progress, steps done) into the PlayerData's questData, and
		// the items turned in taken away. The rewards are the QuestDef's: those of every step a quest has moved past.
		static JObject Quests(JObject request, JObject player, bool stepsComplete)
		{
			JObject data = Loot.Data(player);
			JArray quests = Play.Array(Play.Object(data, "questData"), "quests");
			JObject rewardData = Loot.NewRewardData();
			List<JObject> changed = new List<JObject>();
			changed.AddRange(Loot.Each(request["newQuests"]));
			if (stepsComplete)
			{
				changed.AddRange(Loot.Each(request["stepsCompleteQuestInst"]));
			}
			foreach (JObject sent in changed)
			{
				int questId = (int?)sent["questId"] ?? -1;
				JObject def = Server.defs.Find("QuestDefs", "quests", "questId", questId);
				if (def == null)
				{
					continue;
				}
				JObject stored = Play.FindIn(quests, "questId", questId);
				List<JObject> steps = Loot.Each(def["allSteps"]).ToList();
				int from = stored == null ? -1 : steps.FindIndex(s => (int?)s["stepId"] == (int?)stored["currentStepId"]);
				from = from >= 0 ? from : steps.FindIndex(s => (s["tasks"] as JArray)?.Count > 0);
				bool completed = ((int?)sent["completeCount"] ?? 0) > (stored != null ? (int?)stored["completeCount"] ?? 0 : 0);
				int to = completed ? steps.Count : steps.FindIndex(s => (int?)s["stepId"] == (int?)sent["currentStepId"]);
				for (int i = Math.Max(0, from); i < to; i++)
				{
					Loot.GrantAll(player, steps[i]["rewards"], rewardData);
				}
				JObject quest = new JObject();
				foreach (string field in new string[] { "questId", "currentStepId", "completeCount", "inProgressCount", "completedUnixTimestamp", "currentStepTasks" })
				{
					quest[field] = sent[field];
				}
				if (completed)
				{
					quest["completedUnixTimestamp"] = Server.Now;
				}
				stored?.Remove();
				quests.Add(quest);
			}
			foreach (JObject task in Loot.Each(request["dirtyTasks"]))
			{
				JObject quest = Play.FindIn(quests, "questId", (int?)task["questId"] ?? -1);
				JObject stored = quest == null ? null : Play.FindIn(Play.Array(quest, "currentStepTasks"), "defId", (int?)task["defId"] ?? -1);
				if (stored != null)
				{
					stored["progress"] = Math.Min((int?)task["progress"] ?? 0, (int?)stored["goal"] ?? int.MaxValue);
				}
			}
			Loot.RemoveItems(data, request["usedItems"]);
			// the game takes the current steps' tasks from activeTasks, each quest's in a row
			Play.Object(data, "questData")["activeTasks"] = new JArray(quests.SelectMany(q => Loot.Each(q["currentStepTasks"])));
			JObject response = Play.Result(true);
			response["rewardData"] = rewardData;
			return response;
		}

		#endregion
	}
}
