// Stands in for the game's server: the DebugService calls of the game's debug screen (ScreenDebug), which change the
// stored player directly: xp, items, gear, currencies, key items, perks, and the account itself.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class DebugCalls
	{
		const int KEY_ITEM_CATEGORY_FISHING_ROD = 2;
		// The key item ScreenDebug gives for rescuing Dash (KeyItems.RescueDash), locked as it gives it.
		const int RESCUE_DASH_KEY_ITEM = 0;
		// PlatformType Editor, Android, IOS: what a platform id is on the stored player.
		static readonly string[] PLATFORM_ID_FIELDS = { "guid", "googlePlayerId", "gameCenterId" };

		public static void Register()
		{
			Server.authenticated["DebugService.GiveXp"] = GiveXp;
			Server.authenticated["DebugService.GiveItem"] = GiveItem;
			Server.authenticated["DebugService.GiveGear"] = GiveGear;
			Server.authenticated["DebugService.ModifyCurrency"] = ModifyCurrency;
			Server.authenticated["DebugService.GiveAllGear"] = GiveAllGear;
			Server.authenticated["DebugService.DeleteAllGear"] = DeleteAllGear;
			Server.authenticated["DebugService.GiveAllKeyItems"] = GiveAllKeyItems;
			Server.authenticated["DebugService.GiveAllPlayerPerks"] = GiveAllPlayerPerks;
			Server.authenticated["DebugService.BecomeAnAngler"] = BecomeAnAngler;
			Server.authenticated["DebugService.UnlockDashTown"] = UnlockDashTown;
			Server.authenticated["DebugService.ResetAccount"] = ResetAccount;
			Server.authenticated["DebugService.DeleteAccount"] = DeleteAccount;
			Server.authenticated["DebugService.LinkAccount"] = LinkAccount;
		}

		static JObject GiveXp(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			int xp = Math.Max(0, (int?)request["xp"] ?? 0);
			JObject response = Play.Result(true);
			response["levelUpData"] = Loot.GainXp(data, Loot.CurrentClass(data), xp);
			response["xp"] = (float)xp;
			return response;
		}

		static JObject GiveItem(JObject request, JObject player)
		{
			JObject item = Loot.AddItem(Loot.Data(player), (int?)request["itemDefId"] ?? -1, (int?)request["count"] ?? 0);
			JObject response = Play.Result(item != null);
			response["itemInst"] = item;
			return response;
		}

		// Straight into the inventory, room or not.
		static JObject AddGear(JObject player, int gearDefId, int level, int rarity)
		{
			JObject gear = Play.NewGear(gearDefId, level, rarity);
			if (gear != null)
			{
				Play.Array(Loot.Data(player), "gear").Add(gear);
			}
			return gear;
		}

		static JObject GiveGear(JObject request, JObject player)
		{
			JObject gear = AddGear(player, (int?)request["gearDefId"] ?? -1, Math.Max(1, (int?)request["level"] ?? 1), (int?)request["rarity"] ?? -1);
			JObject response = Play.Result(gear != null);
			response["gearInst"] = gear;
			return response;
		}

		static JObject ModifyCurrency(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			data["gold"] = ((bool?)request["zeroGold"] ?? false) ? 0 : Math.Max(0, (long)data["gold"] + ((long?)request["goldToAdd"] ?? 0));
			data["gems"] = ((bool?)request["zeroGems"] ?? false) ? 0 : Math.Max(0, (long)data["gems"] + ((long?)request["gemsToAdd"] ?? 0));
			return new JObject { ["serverGoldBalance"] = data["gold"], ["serverGemBalance"] = data["gems"] };
		}

		static JObject GiveAllGear(JObject request, JObject player)
		{
			foreach (JObject def in Server.defs.List("GearDefs", "gearDefs"))
			{
				AddGear(player, (int)def["id"], Play.Level(Loot.Data(player)), -1);
			}
			return Play.Result(true);
		}

		// All gear, worn or waiting, is gone; the gear slots of every class are left empty.
		static JObject DeleteAllGear(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			foreach (JObject gear in Play.Array(data, "gear"))
			{
				Play.Unequip(data, (long)gear["id"], 0, 1, 2, 3);
			}
			data["gear"] = new JArray();
			player[Loot.BATTLE_GEAR] = new JArray();
			player[Loot.REWARD_GEAR] = new JArray();
			Play.RefreshDisplayData(data);
			return Play.Result(true);
		}

		static JObject GiveAllKeyItems(JObject request, JObject player)
		{
			foreach (JObject def in Server.defs.List("KeyItemDefs", "defs").Where(d => !((bool?)d["disable"] ?? false)))
			{
				Loot.AddKeyItem(Loot.Data(player), (int)def["id"]);
			}
			return Play.Result(true);
		}

		static JObject GiveAllPlayerPerks(JObject request, JObject player)
		{
			JArray perks = Play.Array(Loot.Data(player), "perks");
			foreach (JObject def in Server.defs.List("PlayerPerkDefs", "perkDefs").Where(d => !((bool?)d["disable"] ?? false)))
			{
				if (Play.FindIn(perks, "perkDefId", (int)def["id"]) == null)
				{
					perks.Add(new JObject { ["perkDefId"] = (int)def["id"], ["active"] = false });
				}
			}
			return Play.Result(true);
		}

		// The first fishing rod, and a fresh AnglerData (made at the next nook visited).
		static JObject BecomeAnAngler(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			JObject rod = Server.defs.List("KeyItemDefs", "defs").Where(d => ((int?)d["category"] ?? -1) == KEY_ITEM_CATEGORY_FISHING_ROD)
				.OrderBy(d => (int?)d["categoryPosition"] ?? 0).FirstOrDefault();
			if (rod != null)
			{
				Loot.AddKeyItem(data, (int)rod["id"]);
			}
			data.Remove("anglerData");
			return Play.Result(rod != null);
		}

		static JObject UnlockDashTown(JObject request, JObject player)
		{
			JObject data = Loot.Data(player);
			data["npcStateJSON"] = (string)request["json"] ?? string.Empty;
			JObject keyItem = Loot.AddKeyItem(data, RESCUE_DASH_KEY_ITEM);
			if (keyItem != null)
			{
				keyItem["status"] = 0;
			}
			return Play.Result(true);
		}

		// A new character with the same looks, and nothing kept beside it; out of any guild.
		static JObject ResetAccount(JObject request, JObject player)
		{
			int playerId = (int)player["playerId"];
			foreach (JObject guild in Server.store.Guilds)
			{
				Play.FindIn(Play.Array(guild, "members"), "playerId", playerId)?.Remove();
			}
			foreach (string field in player.Properties().Select(p => p.Name).ToList())
			{
				if (!new string[] { "playerId", "guid", "googlePlayerId", "gameCenterId", "authToken", "playerData" }.Contains(field))
				{
					player.Remove(field);
				}
			}
			player["merchants"] = new JObject();
			player["playerData"] = Accounts.NewPlayerData(playerId, (JObject)Loot.Data(player)["displayData"]);
			return Play.Result(true);
		}

		static JObject DeleteAccount(JObject request, JObject player)
		{
			foreach (JObject guild in Server.store.Guilds)
			{
				Play.FindIn(Play.Array(guild, "members"), "playerId", (int)player["playerId"])?.Remove();
			}
			player.Remove();
			return new JObject { ["success"] = true, ["deleteOldData"] = (bool?)request["deleteOldData"] ?? false };
		}

		// The device's platform id moves to the other player: the next sign-in there finds that player.
		static JObject LinkAccount(JObject request, JObject player)
		{
			int platform = (int?)request["platformType"] ?? -1;
			string platformId = (string)request["platformId"];
			JObject target = Server.store.FindPlayer("playerId", ((int?)request["newPlayerId"] ?? -1).ToString());
			if (target == null || target == player || platform < 0 || platform >= PLATFORM_ID_FIELDS.Length || string.IsNullOrEmpty(platformId))
			{
				return Play.Result(false);
			}
			string field = PLATFORM_ID_FIELDS[platform];
			JObject owner = Server.store.FindPlayer(field, platformId);
			if (owner != null)
			{
				owner[field] = field == "guid" ? Guid.NewGuid().ToString("N") : string.Empty;
			}
			target[field] = platformId;
			return Play.Result(true);
		}
	}
}
