using System;
using System.Linq;
using CALNEVEL;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Guilds: the invite mail the server sends at sign-in (a guild's first member leads it, the others join as members),
	// and what the guild screens let a member do: ranks, removal, applicants and banners.
	[Collection("Game")]
	public class GuildTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		// A fresh server world: no guild yet, so the next player invited founds one.
		static void NoGuilds()
		{
			GameRun.StartServer();
			GameServer.Server.store.Guilds.Clear();
		}

		static JObject StoredMember(int playerId)
		{
			return GameServer.Server.store.Guilds.Children<JObject>().SelectMany(g => g["members"].Children<JObject>())
				.FirstOrDefault(m => (int)m["playerId"] == playerId);
		}

		static MailInstance Invite()
		{
			return PlayerManager.MailBox.Last(m => m.mailType == MailType.GuildInvite);
		}

		// A new player in the game screen who accepted the invite from their mailbox.
		static void JoinFromMailbox()
		{
			GameRun.ToGameScreen();
			Mailbox.Open(Invite());
			Assert.True(GameRun.Tap("Action1Button"));
			Assert.True(GameRun.Until(PlayerManager.IsInGuild));
		}

		static void OpenMember(int playerId)
		{
			int n = Array.FindIndex(PlayerManager.GuildData.members, m => m.playerId == playerId) + 1;
			Assert.True(GameRun.Until(() => GameRun.Tap("Member", n)));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupMemberDetails && UI.activePopup.state == UIBase.State.Active));
		}

		static GuildRank ShownRank(int playerId)
		{
			return PlayerManager.GuildData.members.Single(m => m.playerId == playerId).rank;
		}

		[Fact]
		public void InviteAcceptedFromTheMailboxMakesTheGuildsFirstMemberItsLeader()
		{
			NoGuilds();
			GameRun.ToGameScreen();
			Assert.Contains("as Leader", Invite().Body);
			Mailbox.Open(Invite());
			Assert.True(GameRun.Tap("Action1Button"));
			Assert.True(GameRun.Until(PlayerManager.IsInGuild));

			Assert.Equal(GuildRank.Leader, PlayerManager.GuildMemberData.rank);
			Assert.Equal(PlayerManager.PlayerId, Assert.Single(PlayerManager.GuildData.members).playerId);
			Assert.True((bool)ProgressRun.ServerPlayer()["playerData"]["inGuild"]);
			// the invite is answered: its buttons no longer act, and the guild screen lists the member
			Assert.True(GameRun.Until(() => InnerScreenGuild.instance.NoGuild_T.gameObject.activeSelf == false));
			Assert.Null(InnerScreenBook.instance.Action1Button_TinyButton.clickCallback);
			Assert.Null(InnerScreenBook.instance.Action2Button_TinyButton.clickCallback);
			// renamed, the player's own entry shows the new name at once
			UI.ShowPopup(UISubType.PopupGuildMemberNameEntry);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupGuildMemberNameEntry && UI.activePopup.state == UIBase.State.Active));
			((PopupGuildMemberNameEntry)UI.activePopup).NameInput_UIInput.value = "Renamed";
			Assert.True(GameRun.Tap("SaveButton"));
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			Assert.StartsWith("Renamed", EngineLoop.SceneObjects().Single(go => go.name == "Member" && go.activeInHierarchy).GetComponent<UILabel>().text);
			Assert.True(GameRun.Tap("Member"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupMemberDetails));
		}

		[Fact]
		public void LeaderPromotesDemotesAndRemovesAMemberFromTheirDetails()
		{
			NoGuilds();
			JoinFromMailbox();
			OtherPlayer member = OtherPlayer.SignUp();
			Assert.True((bool)member.AnswerInvite()["success"]);
			GameRun.Relaunch();
			Assert.Equal(GuildRank.Member, ShownRank(member.id));

			OpenMember(member.id);
			Assert.True(GameRun.Tap("PromoteButton"));
			Assert.True(GameRun.Until(() => ShownRank(member.id) == GuildRank.Captain));
			Assert.Equal((int)GuildRank.Captain, (int)StoredMember(member.id)["rank"]);
			Assert.True(GameRun.Tap("DemoteButton"));
			Assert.True(GameRun.Until(() => ShownRank(member.id) == GuildRank.Member));

			Assert.True(GameRun.Tap("KickButton"));
			Assert.True(GameRun.Until(() => GameRun.Tap("YesButton")));
			Assert.True(GameRun.Until(() => PlayerManager.GuildData.members.Length == 1));
			Assert.Null(StoredMember(member.id));
			Assert.False((bool)member.Stored["playerData"]["inGuild"]);
		}

		[Fact]
		public void LeaderHandsTheGuildToTheCommanderOnceTheWarningIsConfirmed()
		{
			NoGuilds();
			JoinFromMailbox();
			OtherPlayer member = OtherPlayer.SignUp();
			member.AnswerInvite();
			GameRun.Relaunch();
			OpenMember(member.id);
			Assert.True(GameRun.Tap("PromoteButton"));
			Assert.True(GameRun.Until(() => ShownRank(member.id) == GuildRank.Captain));
			Assert.True(GameRun.Tap("PromoteButton"));
			Assert.True(GameRun.Until(() => ShownRank(member.id) == GuildRank.Commander));

			// a commander promoted takes the lead: the leader is warned, and steps down to commander
			Assert.True(GameRun.Tap("PromoteButton"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm && GameRun.Tap("YesButton")));
			Assert.True(GameRun.Until(() => ShownRank(member.id) == GuildRank.Leader));
			Assert.Equal(GuildRank.Commander, PlayerManager.GuildMemberData.rank);
			Assert.Equal((int)GuildRank.Leader, (int)StoredMember(member.id)["rank"]);
			Assert.Equal((int)GuildRank.Commander, (int)StoredMember(PlayerManager.PlayerId)["rank"]);
			// the details come back, without the admin buttons over a leader
			Assert.True(GameRun.Until(() => UI.activePopup is PopupMemberDetails && UI.activePopup.state == UIBase.State.Active));
			Assert.False(((PopupMemberDetails)UI.activePopup).AdminContent_UIWidget.gameObject.activeSelf);
		}

		[Fact]
		public void LeaderLetsOneApplicantInAndTurnsAnotherAway()
		{
			NoGuilds();
			JoinFromMailbox();
			int guildId = PlayerManager.GuildData.id;
			OtherPlayer accepted = OtherPlayer.SignUp();
			OtherPlayer rejected = OtherPlayer.SignUp();
			// what applying to the guild would have recorded for each
			foreach (OtherPlayer applicant in new[] { accepted, rejected })
			{
				applicant.Stored["playerData"]["pendingApplication"] = new JObject { ["guildId"] = guildId, ["playerId"] = applicant.id };
			}

			UI.ShowGuildApplicantsPopup(guildId);
			Assert.True(GameRun.Until(() => EngineLoop.SceneObjects().Count(go => go.name == "Applicant" && go.activeInHierarchy) == 2));
			Assert.True(GameRun.Tap("AcceptButton", 1));
			Assert.True(GameRun.Until(() => PlayerManager.GuildData.members.Any(m => m.playerId == accepted.id)));
			Assert.Equal(GuildRank.Member, ShownRank(accepted.id));
			Assert.True((bool)accepted.Stored["playerData"]["inGuild"]);

			Assert.True(GameRun.Until(() => EngineLoop.SceneObjects().Count(go => go.name == "Applicant" && go.activeInHierarchy) == 1));
			Assert.True(GameRun.Tap("RejectButton", 1));
			Assert.True(GameRun.Until(() => !EngineLoop.SceneObjects().Any(go => go.name == "Applicant" && go.activeInHierarchy)));
			Assert.Equal(JTokenType.Null, rejected.Stored["playerData"]["pendingApplication"].Type);
			Assert.Null(StoredMember(rejected.id));
			Assert.Equal(2, PlayerManager.GuildData.members.Length);
		}

		[Fact]
		public void GuildThatFilledUpRefusesTheInviteAndTheNextSignInBringsAnotherGuildsInvite()
		{
			NoGuilds();
			GameRun.ToGameScreen();
			MailInstance first = Invite();
			// GuildData's level 1 holds 10 members
			for (int i = 0; i < 10; i++)
			{
				Assert.True((bool)OtherPlayer.SignUp().AnswerInvite()["success"]);
			}
			Mailbox.Open(first);
			Assert.True(GameRun.Tap("Action1Button"));
			Rules.Settle();
			Assert.False(PlayerManager.IsInGuild());
			// the refusal lets the mail be answered again: its spinner gone and its request over
			Assert.False(InnerScreenBook.instance.Spinner_TinyUIAnim.gameObject.activeSelf);
			Assert.False(first.makingServerRequest);

			GameRun.Relaunch();
			MailInstance second = Invite();
			Assert.NotEqual(first.id, second.id);
			Assert.NotEqual(first.Body, second.Body);
			Mailbox.Open(second);
			Assert.True(GameRun.Tap("Action2Button"));
			Assert.True(GameRun.Until(() => second.dataManaged));
			Assert.False(PlayerManager.IsInGuild());
			// each guild invites a player once
			GameRun.Relaunch();
			Assert.Equal(second.id, Invite().id);
		}

		[Fact]
		public void MemberShowsABannerTheyHaveAndLosesTheGuildOnceRemoved()
		{
			NoGuilds();
			GameRun.ToGameScreen();
			Assert.Contains("as Leader", Invite().Body);
			// another player invited to the same guild accepts first: the next sign-in's invite offers what accepting gives
			OtherPlayer leader = OtherPlayer.SignUp();
			leader.AnswerInvite();
			GameRun.Relaunch();
			Assert.Contains("as Member", Invite().Body);
			Mailbox.Open(Invite());
			Assert.True(GameRun.Tap("Action1Button"));
			Assert.True(GameRun.Until(PlayerManager.IsInGuild));
			Assert.Equal(GuildRank.Member, PlayerManager.GuildMemberData.rank);
			// three days on, the details say how long the player has been a member
			StoredMember(PlayerManager.PlayerId)["joinedUnixTime"] = (int)StoredMember(PlayerManager.PlayerId)["joinedUnixTime"] - 3 * 86400;
			GameRun.Relaunch();
			OpenMember(PlayerManager.PlayerId);
			Assert.Equal("3 days", ((PopupMemberDetails)UI.activePopup).MembershipLengthLabel_UILabel.text);
			Assert.True(GameRun.Tap("CustomizeButton"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupBannerSelect && UI.activePopup.state == UIBase.State.Active));

			// GuildData's banner 1 is bought with gold: refused until the player has it
			Assert.True(GameRun.Tap("Banner", 2));
			Rules.Settle();
			Assert.Equal(0, PlayerManager.GuildMemberData.bannerId);
			ProgressRun.ServerPlayer()["playerData"]["bannerData"] = new JArray(1);
			Assert.True(GameRun.Tap("Banner", 2));
			Assert.True(GameRun.Until(() => PlayerManager.GuildMemberData.bannerId == 1));
			Assert.Equal(1, (int)StoredMember(PlayerManager.PlayerId)["bannerId"]);

			// removed by the leader, the next guild call finds the player out of the guild
			Assert.True((bool)leader.Call("GuildService.RemoveMember", new JObject { ["guildId"] = PlayerManager.GuildData.id, ["memberId"] = PlayerManager.PlayerId })["success"]);
			OpenMember(PlayerManager.PlayerId);
			Assert.True(GameRun.Tap("CustomizeButton"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupBannerSelect && UI.activePopup.state == UIBase.State.Active));
			Assert.True(GameRun.Tap("Banner", 1));
			Assert.True(GameRun.Until(() => !PlayerManager.IsInGuild()));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm));
			Assert.True(InnerScreenGuild.instance.NoGuild_T.gameObject.activeSelf);
		}
	}
}
