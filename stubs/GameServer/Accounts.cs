// Stands in for the game's server: accounts. A device is known by the guid it keeps in its save file, a social
// account by its Google Play or Game Center id; a login that finds no player hands out a sign-up token, and creating
// the character makes the player from GlobalPlayerData's startingPlayerData and the looks chosen. A found or new player
// gets a fresh session token (newAuthToken), which the game sends with every later request.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Accounts
	{
		public static void Register()
		{
			Server.open["AndroidPlatformService.Login"] = (request, player) => Login(request, "googlePlayerId");
			Server.open["IOSPlatformService.Login"] = (request, player) => Login(request, "gameCenterId");
			Server.open["EditorPlatformService.Login"] = (request, player) => Login(request, null);
			Server.open["AndroidPlatformService.CheckForAccount"] = (request, player) => CheckForAccount(request, "googlePlayerId");
			Server.open["IOSPlatformService.CheckForAccount"] = (request, player) => CheckForAccount(request, "gameCenterId");
			Server.open["AndroidPlatformService.CreatePlayer"] = CreatePlayer;
			Server.open["IOSPlatformService.CreatePlayer"] = CreatePlayer;
			Server.open["EditorPlatformService.CreatePlayer"] = CreatePlayer;
			Server.open["PlayerService.LogError"] = Log;
			Server.open["PlayerService.LogMemoryWarning"] = Log;
			// No store receipt can be checked here: a purchase is never verified.
			Server.open["AndroidPlatformService.VerifyPurchasePayload"] = (request, player) => new JObject { ["success"] = false };
			Server.open["IOSPlatformService.VerifyPurchasePayload"] = (request, player) => new JObject { ["success"] = false };
			Server.authenticated["EditorPlatformService.VerifyPurchasePayload"] = (request, player) => new JObject { ["success"] = false };
			Server.authenticated["AndroidPlatformService.LinkSocial"] = LinkSocial;
			Server.authenticated["PlayerService.TimeSync"] = (request, player) => new JObject { ["success"] = true };
		}

		static JObject Login(JObject request, string socialKey)
		{
			string guid = (string)request["guid"];
			string socialId = socialKey != null ? (string)request[socialKey] : null;
			JObject player = Server.store.FindPlayer("guid", guid);
			JObject socialPlayer = Server.store.FindPlayer(socialKey ?? "guid", socialId);
			JObject response = new JObject
			{
				["notFound"] = player == null,
				["platformAccountFound"] = socialPlayer != null,
				["mismatch"] = socialPlayer != null && socialPlayer != player,
				["guid"] = socialPlayer != null ? (string)socialPlayer["guid"] : guid
			};
			if (socialKey != null)
			{
				response[socialKey] = player != null ? (string)player[socialKey] ?? string.Empty : socialId ?? string.Empty;
				response["linked"] = player != null && !string.IsNullOrEmpty((string)player[socialKey]);
			}
			if (player == null)
			{
				string token = Guid.NewGuid().ToString("N");
				Server.store.RegisterTokens[token] = new JObject { ["guid"] = guid, ["socialKey"] = socialKey, ["socialId"] = socialId };
				response["token"] = token;
				return response;
			}
			return SignIn(player, response);
		}

		static JObject CheckForAccount(JObject request, string socialKey)
		{
			JObject player = Server.store.FindPlayer(socialKey, (string)request[socialKey]);
			JObject response = new JObject { ["success"] = true, ["foundAccount"] = player != null };
			if (player == null)
			{
				return response;
			}
			response["guid"] = (string)player["guid"];
			response[socialKey] = (string)player[socialKey];
			return SignIn(player, response);
		}

		static JObject CreatePlayer(JObject request, JObject none)
		{
			string guid = (string)request["guid"];
			string socialKey = null;
			string socialId = null;
			string token = (string)request["registerToken"];
			if (guid == null)
			{
				JObject registration = token != null ? Server.store.RegisterTokens[token] as JObject : null;
				if (registration == null)
				{
					return Server.Error("This sign-up has expired: restart the game to sign up again.");
				}
				guid = (string)registration["guid"];
				socialKey = (string)registration["socialKey"];
				socialId = (string)request["gameCenterId"] ?? (string)registration["socialId"];
				Server.store.RegisterTokens.Remove(token);
			}
			if (Server.store.FindPlayer("guid", guid) != null)
			{
				return new JObject { ["alreadyExists"] = true };
			}
			int playerId = (int)Server.store.Next("lastPlayerId");
			JObject player = new JObject
			{
				["playerId"] = playerId,
				["guid"] = guid,
				["merchants"] = new JObject(),
				["playerData"] = NewPlayerData(playerId, request)
			};
			if (socialKey != null && Server.store.FindPlayer(socialKey, socialId) == null)
			{
				player[socialKey] = socialId;
			}
			Server.store.Players.Add(player);
			return SignIn(player, new JObject { ["alreadyExists"] = false });
		}

		// A new player: GlobalPlayerData's starting gold, gems and class, wearing its starting weapon and armor, with the
		// first wallet.
		public static JObject NewPlayerData(int playerId, JObject looks)
		{
			JObject global = Server.defs.File("GlobalPlayerData");
			JObject start = global["startingPlayerData"] as JObject ?? new JObject();
			int classId = (int?)start["classDefId"] ?? 0;
			int rows = 0;
			foreach (JToken row in (global["gearInventoryRows"] as JArray) ?? new JArray())
			{
				if (((int?)row["cost"] ?? 0) == 0)
				{
					rows++;
				}
			}
			JObject data = new JObject
			{
				["playerId"] = playerId,
				["registerUnixTimestamp"] = Server.Now,
				["displayData"] = new JObject
				{
					["name"] = string.Empty,
					["gender"] = (string)looks["gender"] ?? string.Empty,
					["skinColorId"] = (int?)looks["skinColorId"] ?? 0,
					["hairColorId"] = (int?)looks["hairColorId"] ?? 0,
					["hairStyleId"] = (int?)looks["hairStyleId"] ?? 0,
					["favouriteColorId"] = (int?)looks["favouriteColorId"] ?? 0
				},
				["currentClass"] = classId,
				["gold"] = (long?)start["gold"] ?? 0,
				["gems"] = (long?)start["gems"] ?? 0,
				["gearInventoryRows"] = Math.Max(rows, 1),
				["characterData"] = new JArray(Play.NewClass(classId)),
				["gear"] = new JArray(),
				["itemData"] = new JArray(),
				["tools"] = new JArray(),
				["keyItemData"] = new JArray(),
				["dungeonData"] = new JObject { ["dungeonInsts"] = new JArray(), ["bonusPlayCount"] = 0, ["freePlayTimestampUnix"] = 0 },
				["emberPrint"] = new JObject { ["startingNodeId"] = -1 },
				["returnRewardData"] = new JObject { ["valid"] = false }
			};
			// StartingPlayerData.armorId is 288 unless the file says otherwise.
			foreach (int gearDefId in new int[] { (int?)start["weaponId"] ?? 0, (int?)start["armorId"] ?? 288 })
			{
				JObject gear = Play.NewGear(gearDefId, 1);
				if (gear != null)
				{
					((JArray)data["gear"]).Add(gear);
					Play.Equip(data, classId, Play.SlotOf(gear), 0, (long)gear["id"]);
				}
			}
			Play.RefreshDisplayData(data);
			return data;
		}

		static JObject SignIn(JObject player, JObject response)
		{
			string token = Guid.NewGuid().ToString("N");
			player["authToken"] = token;
			// the first wallet and rod, held by every player (and so by one made before they were given)
			foreach (int keyItemId in Play.FirstKeyItems())
			{
				Loot.AddKeyItem(Loot.Data(player), keyItemId);
			}
			Social.DeliverMail(player);
			Activities.SignIn(player);
			response["newAuthToken"] = token;
			response["playerData"] = player["playerData"];
			return response;
		}

		static JObject LinkSocial(JObject request, JObject player)
		{
			string socialId = (bool?)request["link"] == true ? (string)request["googlePlayerId"] : string.Empty;
			JObject owner = Server.store.FindPlayer("googlePlayerId", socialId);
			if (owner != null && owner != player)
			{
				return new JObject { ["success"] = false };
			}
			player["googlePlayerId"] = socialId;
			return new JObject { ["success"] = true };
		}

		static JObject Log(JObject request, JObject player)
		{
			Console.WriteLine("[" + (string)request["function"] + "] " + request.ToString(Newtonsoft.Json.Formatting.None));
			return new JObject();
		}
	}
}
