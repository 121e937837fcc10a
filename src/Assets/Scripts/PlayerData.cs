using System;

namespace CALNEVEL
{
	[Serializable]
	public class PlayerData
	{
		public int playerId;
		public int registerUnixTimestamp;

		public PlayerDisplayData displayData;
		public CharacterClass currentClass;
		public long gold;
		public long gems;
		public int gearInventoryRows;

		public CharacterClassInst[] characterData;
		public GearInstance[] gear;
		public ItemInst[] itemData;
		public PlayerPerkInst[] perks;
		public ToolInst[] tools;
		public KeyItemInst[] keyItemData;
		public PurchaseData[] purchases;
		public ChestInst[] chests;
		public BlacksmithForgeInst[] forges;
		public BlessingInst[] blessingData;
		public PlayerStatInst[] stats;

		public AreaData areaData;
		public MinigameData minigameData;
		public DungeonData dungeonData;
		public QuestData questData;
		public AnglerData anglerData;
		public MonsterStatInst[] monsterStats;
		public PlayerAchievementInst[] achievementData;
		public int[] bannerData;
		public Emberprint emberPrint;
		public string npcStateJSON;

		public MailInstance[] mailData;

		public bool inGuild;
		public GuildData guildData;
		public GuildMemberData guildMemberData;
		public GuildInitialMessageData guildInitialMessages;
		public long[] claimedEventBonusIds;
		public GuildApplicantData pendingApplication;
		public GuildData pendingApplicationGuildData;

		public int distanceRank;
		public int prevDistanceRank;
		public int furthestDistance;

		public SocialMediaData[] socialMediaData;

		public ChestDistanceEventInst[] chestDistanceEvents;
		public ProgressChestInst[] progressChests;
		public MysteryChestInst[] mysteryChests;
		public MysteryChestsDropData mysteryChestDropData;

		public PlayerRushInst rushData;
		public int[] availableRydianNodeDefIds;

		public RewardData returnRewardData;
	}
}
