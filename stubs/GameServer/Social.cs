// Stands in for the game's server: what players share. Mail (MailDefs' templates delivered to every player, their
// rewards retrieved once), guilds (kept beside the players; a player out of any guild is invited at sign-in to the
// first guild with room, one opening when none has) and the leaderboards, ranked over every stored player's records
// (the weekly boards over each player's best of the week, kept with when it was made).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Social
	{
		// MailType.GuildInvite; GuildRank Leader, Commander, Member
		const int MAIL_GUILD_INVITE = 2;
		const int RANK_LEADER = 0;
		const int RANK_COMMANDER = 1;
		const int RANK_MEMBER = 3;
		// GuildBannerUnlockSubTypes.Default: a banner every member has
		const int BANNER_DEFAULT = 0;
		// LeaderboardType, and LeaderboardTimeframe.Overall and Weekly
		public const int BOARD_MINIGAME = 0;
		public const int BOARD_DUNGEON = 1;
		public const int BOARD_FISHING = 2;
		public const int BOARD_DISTANCE = 3;
		const int TIMEFRAME_OVERALL = 1;
		const int TIMEFRAME_WEEKLY = 2;
		// The week begins on Monday at 00:00 UTC: the first Monday of Unix time (1970-01-05), and a week's length.
		const int FIRST_MONDAY_UNIX = 4 * 86400;
		const int WEEK_SECONDS = 7 * 86400;
		// How many entries a leaderboard shows.
		const int LEADERBOARD_ENTRIES = 100;

		public static void Register()
		{
			Server.authenticated["MailService.RetrieveReward"] = RetrieveReward;
			Server.authenticated["GuildService.RSVPToInvite"] = RSVPToInvite;
			Server.authenticated["GuildService.ChangeMembersRank"] = ChangeMembersRank;
			Server.authenticated["GuildService.RemoveMember"] = RemoveMember;
			Server.authenticated["GuildService.GetApplicants"] = GetApplicants;
			Server.authenticated["GuildService.RespondToApplicant"] = RespondToApplicant;
			Server.authenticated["GuildService.ChangeMemberBanner"] = ChangeMemberBanner;
			Server.authenticated["LeaderboardService.GetLeaderboard"] = GetLeaderboard;
		}

		#region Mail

		// At sign-in: each mail template (but guild invites, which a guild sends) the player has not had yet arrives once;
		// a player out of any guild is invited to the first guild with room, once a guild; mail older than
		// mailRetentionDays is gone. An invite not yet answered offers the rank accepting it now gives, and a member is
		// given their guild as it now is (how long each member has been in it).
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
			foreach (JObject open in mail.Children<JObject>().Where(m => (int)m["mailType"] == MAIL_GUILD_INVITE && !((bool?)m["dataManaged"] ?? false)))
			{
				JObject invited = Guild((int?)JObject.Parse((string)open["rawJSONAttachmentData"] ?? "{}")["guildId"] ?? -1);
				if (invited != null)
				{
					open["rawJSONAttachmentData"] = InviteData(invited).ToString(Newtonsoft.Json.Formatting.None);
				}
			}
			JObject memberOf = Server.store.Guilds.Children<JObject>().FirstOrDefault(g => Asking(g, player) != null);
			if (memberOf != null)
			{
				Publish(memberOf);
			}
			JArray delivered = Play.Array(player, "deliveredMailDefIds");
			foreach (JObject def in Server.defs.List("MailDefs", "mailTemplates"))
			{
				int defId = (int)def["id"];
				if (((int?)def["type"] ?? 0) != MAIL_GUILD_INVITE && !delivered.Any(id => (int)id == defId))
				{
					delivered.Add(defId);
					mail.Add(NewMail(def, string.Empty));
				}
			}
			JObject invite = Server.defs.List("MailDefs", "mailTemplates").FirstOrDefault(m => ((int?)m["type"] ?? 0) == MAIL_GUILD_INVITE);
			JArray invitedTo = Play.Array(player, "invitedGuildIds");
			if (invite != null && !((bool?)data["inGuild"] ?? false))
			{
				JObject guild = GuildWithRoom();
				if (!invitedTo.Any(id => (int)id == (int)guild["id"]))
				{
					invitedTo.Add(guild["id"]);
					mail.Add(NewMail(invite, InviteData(guild).ToString(Newtonsoft.Json.Formatting.None)));
				}
			}
		}

		static JObject NewMail(JObject def, string attachment)
		{
			return new JObject
			{
				["id"] = Server.store.Next("lastMailId"), ["defId"] = def["id"], ["mailType"] = (int?)def["type"] ?? 0,
				["createdAtUnixTimestamp"] = Server.Now, ["rawJSONAttachmentData"] = attachment, ["dataManaged"] = false
			};
		}

		// GuildInviteData, and beside it the guild's id: from its leader (none while the guild has no members), offering the
		// rank the player would join at.
		static JObject InviteData(JObject guild)
		{
			JObject leader = Play.Array(guild, "members").Children<JObject>().FirstOrDefault(m => (int)m["rank"] == RANK_LEADER);
			JObject leaderPlayer = leader != null ? Server.store.FindPlayer("playerId", (string)leader["playerId"]) : null;
			return new JObject
			{
				["guildId"] = guild["id"], ["guildName"] = guild["name"],
				["memberOriginName"] = leaderPlayer != null ? (string)Loot.Data(leaderPlayer)["displayData"]["name"] : string.Empty,
				["memberRank"] = JoiningRank(guild)
			};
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

		static int MaxMembers(JObject guild)
		{
			JObject level = Server.defs.List("GuildData", "levels").FirstOrDefault(l => (int)l["level"] == ((int?)guild["level"] ?? 1));
			return level != null ? (int)level["maxMembers"] : 0;
		}

		// The first guild with room; when every guild is full (or there is none yet), a new level 1 guild opens, named by
		// its number.
		static JObject GuildWithRoom()
		{
			JObject guild = Server.store.Guilds.Children<JObject>().FirstOrDefault(g => Play.Array(g, "members").Count < MaxMembers(g));
			if (guild == null)
			{
				long id = Server.store.Next("lastGuildId");
				guild = new JObject { ["id"] = id, ["name"] = "Guild " + id, ["level"] = 1, ["members"] = new JArray(), ["activePowerups"] = new JArray() };
				Server.store.Guilds.Add(guild);
			}
			return guild;
		}

		// A guild's first member leads it; the others join as members.
		static int JoiningRank(JObject guild)
		{
			return Play.Array(guild, "members").Count == 0 ? RANK_LEADER : RANK_MEMBER;
		}

		static JObject Join(JObject guild, JObject player)
		{
			JObject member = new JObject { ["playerId"] = player["playerId"], ["rank"] = JoiningRank(guild), ["joinedUnixTime"] = Server.Now, ["bannerId"] = 0 };
			Play.Array(guild, "members").Add(member);
			return member;
		}

		// GuildMemberData as the game reads it, with the member's PlayerDisplayData.
		static JObject MemberView(JObject member, int rank)
		{
			JObject memberPlayer = Server.store.FindPlayer("playerId", (string)member["playerId"]);
			return new JObject
			{
				["playerId"] = member["playerId"], ["rank"] = rank,
				["displayData"] = memberPlayer != null ? Loot.Data(memberPlayer)["displayData"] : new JObject(),
				["membershipLengthInSeconds"] = member["joinedUnixTime"] != null ? Server.Now - (int)member["joinedUnixTime"] : 0,
				["trophies"] = 0, ["goldContributed"] = 0, ["raidsStarted"] = 0, ["powerupsBought"] = 0, ["bannerId"] = (int?)member["bannerId"] ?? 0
			};
		}

		// GuildData as the game reads it: each member's GuildMemberData.
		static JObject GuildView(JObject guild)
		{
			JArray members = new JArray(Play.Array(guild, "members").Children<JObject>().Select(m => MemberView(m, (int)m["rank"])));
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

		// A guild invite mail carries its guild's id beside the GuildInviteData; accepting joins the guild if it has room.
		static JObject RSVPToInvite(JObject request, JObject player)
		{
			JObject mail = Mail(player, request);
			JObject invite = mail == null || (int)mail["mailType"] != MAIL_GUILD_INVITE ? null : JObject.Parse((string)mail["rawJSONAttachmentData"] ?? "{}");
			JObject guild = invite == null ? null : Guild((int?)invite["guildId"] ?? -1);
			bool accept = (bool?)request["accept"] ?? false;
			if (invite == null || (accept && (guild == null || ((bool?)Loot.Data(player)["inGuild"] ?? false) || Play.Array(guild, "members").Count >= MaxMembers(guild))))
			{
				return Play.Result(false);
			}
			mail["dataManaged"] = true;
			JObject response = Play.Result(true);
			response["mailId"] = mail["id"];
			if (accept)
			{
				Join(guild, player);
				Publish(guild);
				response["guildData"] = Loot.Data(player)["guildData"];
				response["guildMemberData"] = Loot.Data(player)["guildMemberData"];
			}
			return response;
		}

		// The one asking, in the guild named (else null: notInGuild).
		static JObject Asking(JObject guild, JObject player)
		{
			return guild == null ? null : Play.FindIn(Play.Array(guild, "members"), "playerId", (int)player["playerId"]);
		}

		static bool IsAdmin(JObject member)
		{
			return (int)member["rank"] <= RANK_COMMANDER;
		}

		static JObject NotInGuild()
		{
			return new JObject { ["notInGuild"] = true };
		}

		// A leader or commander moves members below them to ranks no higher than their own, and may step down themselves
		// (handing their rank on); afterwards the guild has one leader and at most one commander.
		static JObject ChangeMembersRank(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			JObject asking = Asking(guild, player);
			if (asking == null)
			{
				return NotInGuild();
			}
			int askingRank = (int)asking["rank"];
			Dictionary<JObject, int> ranks = Play.Array(guild, "members").Children<JObject>().ToDictionary(m => m, m => (int)m["rank"]);
			List<JObject> changes = Loot.Each(request["changedMembers"]).ToList();
			foreach (JObject change in changes)
			{
				JObject member = Play.FindIn(Play.Array(guild, "members"), "playerId", (int?)change["memberId"] ?? -1);
				int rank = (int?)change["newMemberRank"] ?? -1;
				bool allowed = member == asking ? rank > askingRank && rank <= RANK_MEMBER
					: member != null && (int)member["rank"] > askingRank && rank >= askingRank && rank <= RANK_MEMBER;
				if (!IsAdmin(asking) || !allowed)
				{
					return Play.Result(false);
				}
				ranks[member] = rank;
			}
			if (ranks.Values.Count(r => r == RANK_LEADER) != 1 || ranks.Values.Count(r => r == RANK_COMMANDER) > 1)
			{
				return Play.Result(false);
			}
			foreach (KeyValuePair<JObject, int> rank in ranks)
			{
				rank.Key["rank"] = rank.Value;
			}
			Publish(guild);
			JObject response = Play.Result(true);
			response["changedMembers"] = new JArray(changes);
			response["wasWarned"] = (bool?)request["wasWarned"] ?? false;
			return response;
		}

		// A leader or commander removes a member of a lower rank.
		static JObject RemoveMember(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			int memberId = (int?)request["memberId"] ?? -1;
			JObject asking = Asking(guild, player);
			if (asking == null)
			{
				return NotInGuild();
			}
			JObject member = Play.FindIn(Play.Array(guild, "members"), "playerId", memberId);
			if (member == null || !IsAdmin(asking) || (int)member["rank"] <= (int)asking["rank"])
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

		// The players out of any guild whose pending application (GuildApplicantData) names this guild.
		static List<JObject> Applicants(JObject guild)
		{
			return Server.store.Players.Children<JObject>().Where(p => !((bool?)Loot.Data(p)["inGuild"] ?? false)
				&& ((int?)(Loot.Data(p)["pendingApplication"] as JObject)?["guildId"] ?? -1) == (int)guild["id"]).ToList();
		}

		// The guild's applicants (as members would be, at the rank they would join) and its members as they now are.
		static JObject ApplicantsAnswer(JObject guild)
		{
			JObject response = Play.Result(true);
			response["applicants"] = new JArray(Applicants(guild).Select(p => MemberView(new JObject { ["playerId"] = p["playerId"] }, JoiningRank(guild))));
			response["members"] = GuildView(guild)["members"];
			return response;
		}

		static JObject GetApplicants(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			return Asking(guild, player) == null ? NotInGuild() : ApplicantsAnswer(guild);
		}

		// A leader or commander lets an applicant in (while the guild has room) or turns them away; either way the
		// application is done with.
		static JObject RespondToApplicant(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			JObject asking = Asking(guild, player);
			if (asking == null)
			{
				return NotInGuild();
			}
			JObject applicant = Applicants(guild).FirstOrDefault(p => (int)p["playerId"] == ((int?)request["applicantId"] ?? -1));
			bool accept = (bool?)request["accept"] ?? false;
			if (applicant == null || !IsAdmin(asking) || (accept && Play.Array(guild, "members").Count >= MaxMembers(guild)))
			{
				return Play.Result(false);
			}
			JObject data = Loot.Data(applicant);
			data["pendingApplication"] = null;
			data["pendingApplicationGuildData"] = null;
			if (accept)
			{
				Join(guild, applicant);
				Publish(guild);
			}
			return ApplicantsAnswer(guild);
		}

		// A member shows a banner they have: a default one, or one of their unlocked banners (PlayerData.bannerData).
		static JObject ChangeMemberBanner(JObject request, JObject player)
		{
			JObject guild = Guild((int?)request["guildId"] ?? -1);
			JObject asking = Asking(guild, player);
			if (asking == null)
			{
				return NotInGuild();
			}
			int bannerId = (int?)request["bannerId"] ?? -1;
			JObject banner = Server.defs.Find("GuildData", "banners", "id", bannerId);
			if (banner == null || (((int?)banner["unlockType"] ?? 0) != BANNER_DEFAULT && !((Loot.Data(player)["bannerData"] as JArray) ?? new JArray()).Any(id => (int)id == bannerId)))
			{
				return Play.Result(false);
			}
			asking["bannerId"] = bannerId;
			Publish(guild);
			JObject response = Play.Result(true);
			response["bannerId"] = bannerId;
			return response;
		}

		#endregion

		#region Leaderboards

		// Each stored player's record on the board: a minigame's best score, a dungeon's fastest time (lowest first), a
		// fishing nook's best score (all nooks' added up for defId -1), the furthest distance, or the xp of all classes.
		// The weekly board ranks the week's bests instead (WeekScore); the other timeframes, the records as they stand.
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

		// When this week began (see FIRST_MONDAY_UNIX).
		static int WeekStart()
		{
			return Server.Now - (Server.Now - FIRST_MONDAY_UNIX) % WEEK_SECONDS;
		}

		// A score made now (a run's distance, a minigame's score, a dungeon's time, a fish's score at its nook) is kept, with
		// when it was made, as the player's best of the week on its board when it beats the one kept or that one was made
		// before this week began. Answers the score.
		public static int Made(JObject data, int type, int defId, int score)
		{
			JObject week = Play.Object(data, "weekScores");
			JObject kept = week[type + ":" + defId] as JObject;
			if (score > 0 && (kept == null || (int)kept["madeUnixTime"] < WeekStart() || (type == BOARD_DUNGEON ? score < (int)kept["score"] : score > (int)kept["score"])))
			{
				week[type + ":" + defId] = new JObject { ["score"] = score, ["madeUnixTime"] = Server.Now };
			}
			return score;
		}

		// The player's best on the board made this week (each nook's added up for the fishing board of all nooks).
		static int? WeekScore(JObject data, int type, int defId)
		{
			List<int> made = ((data["weekScores"] as JObject) ?? new JObject()).Properties()
				.Where(p => p.Name == type + ":" + defId || (type == BOARD_FISHING && defId == -1 && p.Name.StartsWith(type + ":")))
				.Where(p => (int)p.Value["madeUnixTime"] >= WeekStart()).Select(p => (int)p.Value["score"]).ToList();
			return made.Count > 0 ? made.Sum() : (int?)null;
		}

		// The stored players with a score on the board in the timeframe, best first.
		static List<KeyValuePair<JObject, int>> Ranked(int type, int defId, int timeframe)
		{
			List<KeyValuePair<JObject, int>> scored = new List<KeyValuePair<JObject, int>>();
			foreach (JObject other in Server.store.Players)
			{
				int? score = timeframe == TIMEFRAME_WEEKLY ? WeekScore(Loot.Data(other), type, defId) : Score(Loot.Data(other), type, defId);
				if (score.HasValue)
				{
					scored.Add(new KeyValuePair<JObject, int>(other, score.Value));
				}
			}
			return (type == BOARD_DUNGEON ? scored.OrderBy(s => s.Value) : scored.OrderByDescending(s => s.Value)).ToList();
		}

		// The player's (their data's) overall rank on the board; 0 without a score on it.
		public static int Rank(JObject data, int type, int defId)
		{
			return Ranked(type, defId, TIMEFRAME_OVERALL).FindIndex(s => Loot.Data(s.Key) == data) + 1;
		}

		// The top entries and the asker's own; prevRank is the rank each player was last shown. An overall rank is also
		// written where the game keeps it (the minigame, dungeon or nook record, or the angler's overall rank).
		static JObject GetLeaderboard(JObject request, JObject player)
		{
			int type = (int?)request["type"] ?? 0;
			int defId = (int?)request["defId"] ?? -1;
			int timeframe = (int?)request["timeframe"] ?? TIMEFRAME_OVERALL;
			string key = type + ":" + defId + ":" + timeframe;
			List<KeyValuePair<JObject, int>> scored = Ranked(type, defId, timeframe);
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
