// Stands in for the game's server: what players share. Mail (MailDefs' templates delivered to every player, their
// rewards retrieved once), guilds (kept beside the players; joined by accepting a guild invite mail) and the
// leaderboards, ranked over every stored player's records.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Social
	{
		// MailType.GuildInvite; GuildRank Leader, Commander
		const int MAIL_GUILD_INVITE = 2;
		const int RANK_LEADER = 0;
		const int RANK_COMMANDER = 1;
		// LeaderboardType, and LeaderboardTimeframe.Overall
		const int BOARD_MINIGAME = 0;
		const int BOARD_DUNGEON = 1;
		const int BOARD_FISHING = 2;
		const int BOARD_DISTANCE = 3;
		const int TIMEFRAME_OVERALL = 1;
		// How many entries a leaderboard shows.
		const int LEADERBOARD_ENTRIES = 100;

		public static void Register()
		{
			Server.authenticated["MailService.RetrieveReward"] = RetrieveReward;
			Server.authenticated["GuildService.RSVPToInvite"] = RSVPToInvite;
			Server.authenticated["GuildService.ChangeMembersRank"] = ChangeMembersRank;
			Server.authenticated["GuildService.RemoveMember"] = RemoveMember;
			Server.authenticated["LeaderboardService.GetLeaderboard"] = GetLeaderboard;
		}

		#region Mail

		// At sign-in: each mail template (but guild invites, which a guild sends) the player has not had yet arrives once;
		// mail older than mailRetentionDays is gone.
		public static void DeliverMail(JObject player)
		{
			JObject data = Loot.Data(player);
			JObject file = Server.defs.File("MailDefs");
			JArray mail = Play.Array(data, "mailData");
			int retention = (int?)file["mailRetentionDays"] ?? 0;
			foreach (JObject old in mail.Children<JObject>().Where(m => retention > 0 && Server.Now - (int)m["createdAtUnixTimestamp"] > retention * 86400).ToList())
			{
				old.Remove();
			}
			JArray delivered = Play.Array(player, "deliveredMailDefIds");
			foreach (JObject def in Server.defs.List("MailDefs", "mailTemplates"))
			{
				int defId = (int)def["id"];
				if (((int?)def["type"] ?? 0) != MAIL_GUILD_INVITE && !delivered.Any(id => (int)id == defId))
				{
					delivered.Add(defId);
					mail.Add(new JObject
					{
						["id"] = Server.store.Next("lastMailId"), ["defId"] = defId, ["mailType"] = (int?)def["type"] ?? 0,
						["createdAtUnixTimestamp"] = Server.Now, ["rawJSONAttachmentData"] = string.Empty, ["dataManaged"] = false
					});
				}
			}
		}

		static JObject Mail(JObject player, JObject request)
		{
			JObject mail = Play.FindIn(Play.Array(Loot.Data(player), "mailData"), "id", (long?)request["mailId"] ?? -1);
			return mail != null && !((bool?)mail["dataManaged"] ?? false) ? mail : null;
		}

		// The MailDef's rewards, once.
		static JObject RetrieveReward(JObject request, JObject player)
		{
			JObject mail = Mail(player, request);
			JObject def = mail == null ? null : Server.defs.Find("MailDefs", "mailTemplates", "id", (int)mail["defId"]);
			if (def == null || (int)mail["mailType"] == MAIL_GUILD_INVITE)
			{
				return Play.Result(false);
			}
			JObject rewardData = Loot.NewRewardData();
			Loot.GrantAll(player, def["rewards"], rewardData);
			mail["dataManaged"] = true;
			JObject response = Play.Result(true);
			response["mailId"] = mail["id"];
			response["rewardData"] = rewardData;
			return response;
		}

		#endregion

		#region Guilds

		static JObject Guild(int guildId)
		{
			return Play.FindIn(Server.store.Guilds, "id", guildId);
		}

		// GuildData as the game reads it: each member's GuildMemberData with their PlayerDisplayData.
		static JObject GuildView(JObject guild)
		{
			JArray members = new JArray();
			foreach (JObject member in Play.Array(guild, "members"))
			{
				JObject memberPlayer = Server.store.FindPlayer("playerId", (string)member["playerId"]);
				members.Add(new JObject
				{
					["playerId"] = member["playerId"], ["rank"] = member["rank"],
					["displayData"] = memberPlayer != null ? Loot.Data(memberPlayer)["displayData"] : new JObject(),
					["membershipLengthInSeconds"] = Server.Now - (int)member["joinedUnixTime"], ["trophies"] = 0, ["goldContributed"] = 0,
					["raidsStarted"] = 0, ["powerupsBought"] = 0, ["bannerId"] = 0
				});
			}
			return new JObject { ["id"] = guild["id"], ["members"] = members, ["activePowerups"] = Play.Array(guild, "activePowerups") };
		}

		// Every member's PlayerData is given the guild as it now is; a player no longer in it is given none.
		static void Publish(JObject guild, params JObject[] leavers)
		{
			JObject view = GuildView(guild);
			foreach (JObject member in view["members"].Children<JObject>())
			{
				JObject memberPlayer = Server.store.FindPlayer("playerId", (string)member["playerId"]);
				if (memberPlayer != null)
				{
					JObject data = Loot.Data(memberPlayer);
					data["inGuild"] = true;
					data["guildData"] = view;
					data["guildMemberData"] = member;
				}
			}
			foreach (JObject leaver in leavers)
			{
				JObject data = Loot.Data(leaver);
				data["inGuild"] = false;
				data["guildData"] = null;
				data["guildMemberData"] = null;
			}
		}

		// A guild invite mail carries its guild's id beside the GuildInviteData; accepting joins at the rank it names.
		static JObject RSVPToInvite(JObject request, JObject player)
		{
			JObject mail = Mail(player, request);
			JObject invite = mail == null || (int)mail["mailType"] != MAIL_GUILD_INVITE ? null : JObject.Parse((string)mail["rawJSONAttachmentData"] ?? "{}");
			JObject guild = invite == null ? null : Guild((int?)invite["guildId"] ?? -1);
			bool accept = (bool?)request["accept"] ?? false;
			if (invite == null || (accept && (guild == null || ((bool?)Loot.Data(player)["inGuild"] ?? false))))
			{
				return Play.Result(false);
			}
			mail["dataManaged"] = true;
			JObject response = Play.Result(true);
			response["mailId"] = mail["id"];
			if (accept)
			{
				Play.Array(guild, "members").Add(new JObject { ["playerId"] = player["playerId"], ["rank"] = (int?)invite["memberRank"] ?? 3, ["joinedUnixTime"] = Server.Now });
				Publish(guild);
				response["guildData"] = Loot.Data(player)["guildData"];
				response["guildMemberData"] = Loot.Data(player)["guildMemberData"];
			}
			return response;
		}

		// The one asking must be in the guild (else notInGuild) and above the member's rank.
		static JObject Member(JObject guild, JObject player, int memberId, out JObject asking)
		{
			asking = guild == null ? null : Play.FindIn(Play.Array(guild, "members"), "playerId", (int)player["playerId"]);
			JObject member = guild == null ? null : Play.FindIn(Play.Array(guild, "members"), "playerId", memberId);
			return asking != null && member != null && (int)asking["rank"] < (int)member["rank"] ? member : null;
		}

		// Members are moved to ranks no higher than the asker's; a leader making another the leader steps down to commander.
		static JObject ChangeMembersRank(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			JObject asking;
			Member(guild, player, -1, out asking);
			if (asking == null)
			{
				return new JObject { ["notInGuild"] = true };
			}
			JArray changed = new JArray();
			foreach (JObject change in Loot.Each(request["changedMembers"]))
			{
				JObject member = Member(guild, player, (int?)change["memberId"] ?? -1, out asking);
				int rank = (int?)change["newMemberRank"] ?? -1;
				if (member == null || rank < (int)asking["rank"] || rank > 3)
				{
					return Play.Result(false);
				}
				member["rank"] = rank;
				changed.Add(change);
				if (rank == RANK_LEADER)
				{
					asking["rank"] = RANK_COMMANDER;
					changed.Add(new JObject { ["memberId"] = asking["playerId"], ["newMemberRank"] = RANK_COMMANDER });
				}
			}
			Publish(guild);
			JObject response = Play.Result(true);
			response["changedMembers"] = changed;
			response["wasWarned"] = (bool?)request["wasWarned"] ?? false;
			return response;
		}

		static JObject RemoveMember(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			int memberId = (int?)request["memberId"] ?? -1;
			JObject asking;
			JObject member = Member(guild, player, memberId, out asking);
			if (asking == null)
			{
				return new JObject { ["notInGuild"] = true };
			}
			if (member == null)
			{
				return Play.Result(false);
			}
			member.Remove();
			JObject removed = Server.store.FindPlayer("playerId", memberId.ToString());
			Publish(guild, removed != null ? new[] { removed } : new JObject[0]);
			JObject response = Play.Result(true);
			response["memberId"] = memberId;
			return response;
		}

		#endregion

		#region Leaderboards

		// Each stored player's record on the board: a minigame's best score, a dungeon's fastest time (lowest first), a
		// fishing nook's best score (all nooks' added up for defId -1), the furthest distance, or the xp of all classes.
		// Every timeframe ranks the records as they stand.
		static int? Score(JObject data, int type, int defId)
		{
			JObject inst;
			switch (type)
			{
				case BOARD_MINIGAME:
					inst = Play.FindIn(Records(data, "minigameData", "minigameInsts"), "minigameDefId", defId);
					return inst != null ? (int?)inst["highestScore"] : null;
				case BOARD_DUNGEON:
					inst = Play.FindIn(Records(data, "dungeonData", "dungeonInsts"), "dungeonDefId", defId);
					return inst != null && (long)inst["fastestTimeMiliseconds"] > 0 ? (int?)(long)inst["fastestTimeMiliseconds"] : null;
				case BOARD_FISHING:
					List<JObject> counted = Records(data, "anglerData", "nookInstances").Children<JObject>().Where(n => defId == -1 || (int)n["id"] == defId).ToList();
					return counted.Count > 0 ? counted.Sum(n => (int?)n["score"] ?? 0) : null;
				case BOARD_DISTANCE:
					return (int?)data["furthestDistance"];
			}
			int xp = 0;
			foreach (JObject classInst in Play.Array(data, "characterData"))
			{
				xp += (int)((double?)classInst["currentXp"] ?? 0);
				xp += Server.defs.List("CharacterLevelDefs", "characterLevelDefs").Where(l => (int)l["level"] < (int)classInst["level"]).Sum(l => (int?)l["xp"] ?? 0);
			}
			return xp;
		}

		// The top entries and the asker's own; prevRank is the rank each player was last shown. An overall rank is also
		// written where the game keeps it (the minigame, dungeon or nook record, or the angler's overall rank).
		static JObject GetLeaderboard(JObject request, JObject player)
		{
			int type = (int?)request["type"] ?? 0;
			int defId = (int?)request["defId"] ?? -1;
			int timeframe = (int?)request["timeframe"] ?? TIMEFRAME_OVERALL;
			string key = type + ":" + defId + ":" + timeframe;
			List<KeyValuePair<JObject, int>> scored = new List<KeyValuePair<JObject, int>>();
			foreach (JObject other in Server.store.Players)
			{
				int? score = Score(Loot.Data(other), type, defId);
				if (score.HasValue)
				{
					scored.Add(new KeyValuePair<JObject, int>(other, score.Value));
				}
			}
			scored = (type == BOARD_DUNGEON ? scored.OrderBy(s => s.Value) : scored.OrderByDescending(s => s.Value)).ToList();
			JArray entries = new JArray();
			for (int i = 0; i < scored.Count; i++)
			{
				JObject ranks = Play.Object(scored[i].Key, "leaderboardRanks");
				int rank = i + 1;
				if (rank <= LEADERBOARD_ENTRIES || scored[i].Key == player)
				{
					entries.Add(new JObject
					{
						["playerId"] = scored[i].Key["playerId"], ["score"] = scored[i].Value, ["rank"] = rank,
						["prevRank"] = (int?)ranks[key] ?? rank, ["displayData"] = Loot.Data(scored[i].Key)["displayData"], ["defId"] = defId
					});
				}
				if (scored[i].Key == player)
				{
					ranks[key] = rank;
					if (timeframe == TIMEFRAME_OVERALL)
					{
						KeepRank(Loot.Data(player), type, defId, rank, (int)entries.Last["prevRank"]);
					}
				}
			}
			JObject response = Play.Result(true);
			response["leaderboardData"] = new JObject
			{
				["type"] = type, ["defId"] = defId, ["timeframe"] = timeframe, ["lastUpdateTimeUnix"] = Server.Now,
				["maxEntries"] = LEADERBOARD_ENTRIES, ["entries"] = entries
			};
			return response;
		}

		static void KeepRank(JObject data, int type, int defId, int rank, int prevRank)
		{
			string prefix = string.Empty;
			JObject inst = null;
			if (type == BOARD_MINIGAME || type == BOARD_DUNGEON)
			{
				inst = type == BOARD_MINIGAME ? Play.FindIn(Records(data, "minigameData", "minigameInsts"), "minigameDefId", defId)
					: Play.FindIn(Records(data, "dungeonData", "dungeonInsts"), "dungeonDefId", defId);
			}
			else if (type == BOARD_FISHING)
			{
				inst = defId != -1 ? Play.FindIn(Records(data, "anglerData", "nookInstances"), "id", defId) : data["anglerData"] as JObject;
				prefix = defId != -1 ? string.Empty : "overall";
			}
			if (inst != null)
			{
				inst[prefix == string.Empty ? "rank" : "overallRank"] = rank;
				inst[prefix == string.Empty ? "prevRank" : "overallPrevRank"] = prevRank;
			}
		}

		static JArray Records(JObject data, string container, string field)
		{
			return (data[container] as JObject)?[field] as JArray ?? new JArray();
		}

		#endregion
	}
}
