using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class GuildData
	{
		public int id;
		public GuildMemberData[] members;
		public GuildPowerupInst[] activePowerups;

		public GuildMemberData GetCommander()
		{
			for (int i = 0; i < members.Length; ++i)
			{
				if (members[i].rank == GuildRank.Commander)
				{
					return members[i];
				}
			}
			return null;
		}

		private GuildMemberData GetMember(int playerId)
		{
			for (int i = 0; i < members.Length; ++i)
			{
				if (members[i].playerId == playerId)
				{
					return members[i];
				}
			}
			return null;
		}

		public GuildMemberData[] UpdateGuildMemberRankDifferences(ChangeMemberRankRequestData[] changedMembers)
		{
			GuildMemberData[] updated = new GuildMemberData[changedMembers.Length];
			for (int i = 0; i < changedMembers.Length; ++i)
			{
				ChangeMemberRankRequestData change = changedMembers[i];
				GuildMemberData member = GetMember(change.memberId);
				if (member != null)
				{
					member.rank = (GuildRank)change.newMemberRank;
				}
				if (change.memberId == PlayerManager.PlayerId && PlayerManager.GuildMemberData != null)
				{
					PlayerManager.GuildMemberData.rank = (GuildRank)change.newMemberRank;
				}
				updated[i] = member;
			}
			return updated;
		}

		public void UpdateGuildMemberRemoval(int memberId)
		{
			List<GuildMemberData> remaining = new List<GuildMemberData>(members);
			remaining.RemoveAll(member => member.playerId == memberId);
			members = remaining.ToArray();
		}

		public void UpdateAccruedInformation()
		{
			if (activePowerups == null)
			{
				activePowerups = new GuildPowerupInst[0];
				return;
			}
			List<GuildPowerupInst> stillActive = new List<GuildPowerupInst>(activePowerups);
			stillActive.RemoveAll(powerup => powerup.IsActiveEffectExpired());
			activePowerups = stillActive.ToArray();
		}

		public void AddGuildPowerups(Attributes attribs)
		{
			for (int i = 0; i < activePowerups.Length; ++i)
			{
				GuildPowerupInst powerup = activePowerups[i];
				if (!powerup.IsActiveEffectExpired())
				{
					powerup.ApplyBonus(attribs);
				}
			}
		}
	}
}
