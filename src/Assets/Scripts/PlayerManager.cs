/*
 * Holds the logged-in player's state in static fields. SetData takes one server PlayerData
 * snapshot and fills currencies, class instances, gear, items, perks, tools, chests, guild, mail,
 * blessing, dungeon and minigame data; the rest of the game then reads and changes that state
 * through these methods. Most collections are dictionaries keyed by instance or def id and are
 * rebuilt outright on each SetData, so SetData has to run before most other members. Local methods
 * such as ModifyGold, AddItems or DeleteGearInstance change the cached state and refresh UI.
 * Server-facing methods (class switch, dungeons, minigames, tool mods) send requests through
 * ServerManager and apply the response in callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALNEVEL
{
	public static class PlayerManager {
		#region Constants

		public const string ACTORPLAYER_RESOURCE_PATH = "Prefabs/Player";

		public const string BODY_RESOURCE_PATH = "Prefabs/Bodies/Body";
		public const string HAIR_RESOURCE_PATH = "Prefabs/Hair/Hair";
		public const string HELMET_RESOURCE_PATH = "Prefabs/Helmets/Helmet";
		public const string ARMOR_RESOURCE_PATH = "Prefabs/Armor/Armor";
		public const string WEAPON_RESOURCE_PATH = "Prefabs/Weapon/Weapon";
		public const string OFFHAND_RESOURCE_PATH = "Prefabs/Offhand/Offhand";

		public const string DEFAULT_PLAYER_NAME = "Player";

		/// <summary>
		/// Integer division by this turns guild membership seconds into whole months in SetData:
		/// 5,256,000 seconds gives 2, and anything under 2,628,000 gives 0.
		/// </summary>
		private const int SECONDS_IN_A_MONTH = 2628000;

		/// <summary>
		/// Delay in seconds that EndDungeon adds before the completion circle wipe when the server
		/// response carries a fastest time other than -1; with -1 the delay is 0.
		/// </summary>
		private const float DUNGEON_NEW_FAST_TIME_WAIT = 3.0f;
		/// <summary>
		/// Written into an ability's displaySortUnlocked by GetAbilityInventory when the class owns
		/// that ability, and 0 otherwise, so Game.SortAbilities can order owned abilities apart
		/// from the rest.
		/// </summary>
		private const int UNLOCKED_SORT_BONUS = -10000;

		#endregion

		#region Public Variables
		/// <summary>
		/// Becomes true in SetData once currencies, inventories, quests, stats and favourite data
		/// are loaded; NPC tracking, distance ranks, social media, chest events, rush and
		/// return-reward data are assigned only after it is set.
		/// </summary>
		public static bool initialized = false;

		/// <summary>
		/// Raised by TrySwitchCharacter and lowered in HandleSwitchResponse whether or not the
		/// response parses, so it spans one class-switch round trip.
		/// </summary>
		public static bool processingRequest = false;
		public static int PlayerId
		{
			get
			{
				return _playerId;
			}
		}

		public static int RegisterUnixTimestamp
		{
			get
			{
				return _registerUnixTimestamp;
			}
		}

		public static List<MailInstance> MailBox
		{
			get
			{
				return _mailbox;
			}
		}

		public static GuildData GuildData
		{
			get
			{
				return _guildData;
			}
		}

		public static GuildMemberData GuildMemberData
		{
			get
			{
				return _guildMemberData;
			}
		}

		/// <summary>
		/// Invoked by HandleSwitchResponse after the new class is applied to Game.player and before
		/// the screens refresh; null means no listeners.
		/// </summary>
		public static System.Action OnClassSwitch;

		public static GuildApplicantData PendingApplication
		{
			get
			{
				return _pendingApplicationData;
			}
		}

		public static GuildData PendingApplicationGuildData
		{
			get
			{
				return _pendingApplicationGuildData;
			}
		}

		/// <summary>
		/// Read-once: the getter hands back the stored messages and clears the field, so a second
		/// read returns null until SetData stores a new set.
		/// </summary>
		public static GuildInitialMessageData GuildInitialMessages
		{
			get
			{
				GuildInitialMessageData toReturn = _guildInitialMessages;
				_guildInitialMessages = null;
				return toReturn;
			}
		}

		/// <summary>
		/// Returns string.Empty when displayData is null; otherwise whatever name it holds.
		/// </summary>
		public static string DisplayName
		{
			get
			{
				string tempName = string.Empty;
				if (displayData != null)
				{
					tempName = displayData.name;
				}
				return tempName;
			}
		}

		/// <summary>
		/// True when display data is missing, as well as when its name is null or empty according
		/// to TT_StringExtension.
		/// </summary>
		public static bool DisplayNameIsEmptyOrNull()
		{
			bool toReturn = true;
			if (displayData != null)
			{
				toReturn = TT_StringExtension.IsNullOrEmpty(displayData.name);
			}
			return toReturn;
		}

		/// <summary>
		/// Rebuilds the player's state from one server snapshot. Order matters: IsInGuild below
		/// reads the guild fields set earlier, and the banner tracking reads _guildMemberData. The
		/// class goes into the private field rather than through CurrentCharacterClass, so
		/// RefreshDisplayData does not run before class and gear instances exist.
		/// </summary>
		public static void SetData(PlayerData playerData)
		{
			// Set player info
			_playerId = playerData.playerId;
			_registerUnixTimestamp = playerData.registerUnixTimestamp;

			// Each of these sub-objects is taken by reference from playerData and then initialised
			// in place.
			areaData = playerData.areaData;
			areaData.Init();

			minigameData = playerData.minigameData;
			minigameData.Initialize();

			dungeonData = playerData.dungeonData;
			dungeonData.Initialize();

			monsterMastery = new MonsterMastery();
			monsterMastery.Init(playerData.monsterStats);

			playerAchievements = new PlayerAchievements();
			playerAchievements.Init(playerData.achievementData);

			keyItems = new KeyItems();
			keyItems.Init(playerData.keyItemData);

			// Rebuilds the blessing list and the next-expiry time before anything else reads them.
			UpdateBlessings(playerData.blessingData);

			// A startingNodeId of -1 marks an empty emberprint, so in that case no clone is kept
			// and emberPrint becomes null.
			if (playerData.emberPrint != null && playerData.emberPrint.startingNodeId != -1)
			{
				emberPrint = Emberprint.GetClone(playerData.emberPrint);
			}
			else
			{
				emberPrint = null;
			}

			// A message counts as new when a mail notification is still recorded for its id, or
			// when it was created at or after the last mail check-in; with LastMailCheckIn 5000,
			// mail created at 5000 is new and mail created at 4999 is not unless it was notified.
			_mailbox = new List<MailInstance>(playerData.mailData);
			for(int i = 0; i < _mailbox.Count; ++i)
			{
				if(Game.localDataInstance.CheckForNotification(_mailbox[i].id, NotificationType.Mail))
				{
					_mailbox[i].isNew = true;
				}
				else if(_mailbox[i].createdAtUnixTimestamp >= Game.localDataInstance.LastMailCheckIn)
				{
					_mailbox[i].isNew = true;
				}
			}
			// Called only after every message has been compared against LastMailCheckIn.
			Game.localDataInstance.CheckedMail();

			// Guild fields are cleared when the snapshot says the player is not in a guild, even
			// if the payload carries guild objects.
			_guildData = playerData.inGuild ? playerData.guildData : null;
			_guildMemberData = playerData.inGuild ? playerData.guildMemberData : null;
			_guildInitialMessages = playerData.inGuild ? playerData.guildInitialMessages : null;
			// Claimed bonus ids go into a fresh set each time; a repeated id in the array would
			// make Dictionary.Add throw.
			_guildClaimedEventBonuses = new Dictionary<long, bool>();
			if (playerData.inGuild && playerData.claimedEventBonusIds != null)
			{
				for (int i = 0; i < playerData.claimedEventBonusIds.Length; i++)
				{
					long eventBonus = playerData.claimedEventBonusIds[i];
					_guildClaimedEventBonuses.Add(eventBonus, true);
				}
			}

			_pendingApplicationData = null;
			_pendingApplicationGuildData = null;
			// A pending application is kept only when it is present and IsValid; otherwise both
			// pending fields stay null from the reset above.
			if (playerData.pendingApplication != null && playerData.pendingApplication.IsValid())
			{
				_pendingApplicationData = playerData.pendingApplication;
				_pendingApplicationGuildData = playerData.pendingApplicationGuildData;
			}

			playerBanners = new PlayerBanners();
			playerBanners.Init(playerData.bannerData);
			if (IsInGuild())
			{
				// Whole months of membership feed the banner tracker: 7,900,000 seconds /
				// 2,628,000 gives 3 months.
				playerBanners.Track1DimensionalUnlockSubTypes(GuildBannerUnlockSubTypes.MonthsMembershipInGuild, _guildMemberData.membershipLengthInSeconds / SECONDS_IN_A_MONTH, false);
				_guildData.UpdateAccruedInformation();
			}


			// Set character info
			_currentClass = playerData.currentClass;

			displayData = playerData.displayData;
			_gold = playerData.gold;
			_gems = playerData.gems;
			_gearInventoryRows = playerData.gearInventoryRows;

			// Class instances are built before gear, items, perks, tools and chests. Each of these
			// setters replaces its dictionary outright and drops whatever an earlier SetData
			// loaded.
			SetClassInstanceData(playerData.characterData);
			SetGearInstances(playerData.gear);
			SetItemInstances(playerData.itemData);
			SetPlayerPerkInstances(playerData.perks);
			SetToolInstances(playerData.tools);
            SetPurchaseData(playerData.purchases);
			SetChestInstances(playerData.chests);
			SetForgeInstances(playerData.forges);

			QuestManager.ProcessNewData(playerData.questData);

			FishingManager.anglerData = playerData.anglerData;
			FishingManager.anglerData.Initialize();

			PlayerStatManager.InitializeStats(playerData.stats);

			//Grab local Favourite Data
			_favouriteData = Game.LoadDataFile<FavouriteData>(Game.GetFavouriteDataFilename());
			if(_favouriteData == null)
			{
				_favouriteData = new FavouriteData();
			}
			_favouriteData.Initialize();

			initialized = true;

			// Tutorial
			npcStateData = new NPCTracking();
			npcStateData.ReloadNPCTracking(playerData.npcStateJSON);

			distanceRank = playerData.distanceRank;
			prevDistanceRank = playerData.prevDistanceRank;
			furthestDistance = playerData.furthestDistance;

			// Social Media
			socialMediaData = playerData.socialMediaData;

			//Chest distance insts
			SetChestEventInstances(playerData.chestDistanceEvents, playerData.progressChests, playerData.mysteryChests);

			mysteryChestDropData = playerData.mysteryChestDropData;

			Rushes.playerRushInstance = playerData.rushData;
			availableRydianNodeDefIds = playerData.availableRydianNodeDefIds;

			// Return Rewards
			if (playerData.returnRewardData != null && playerData.returnRewardData.valid)
			{
				// Assigned only for a valid payload; an invalid or absent one leaves any earlier
				// value in place.
				pendingReturnRewardData = playerData.returnRewardData;
			}
		}

		/// <summary>
		/// Needs both a Facebook and a Twitter entry in socialMediaData; order and repeats do not
		/// matter and other platforms are ignored. socialMediaData must be non-null.
		/// </summary>
		public static bool FollowedAllSocialMedia()
		{
			bool toReturn = false;
			bool twitter = false;
			for (int i = 0; i < socialMediaData.Length; i++)
			{
				SocialMediaData data = socialMediaData[i];
				if (data.platform == SocialMediaPlatform.Facebook)
				{
					toReturn = true;
				}
				else if (data.platform == SocialMediaPlatform.Twitter)
				{
					twitter = true;
				}
			}
			return toReturn && twitter;
		}

		////////////////////////////////////////
		// Inventories
		////////////////////////////////////////
		public static int NumGearInventoryRows
		{
			get
			{
				// Clamps the stored row count to the length of the global row table; 12 stored
				// rows with a 10-entry table reports 10.
				return Mathf.Min(_gearInventoryRows, DefManager.globalPlayerDataFile.gearInventoryRows.Length);
			}
		}

		/// <summary>
		/// Five slots per row plus the value of the best inventory-expansion key item: 6 rows and
		/// an expansion worth 8 give 38. GetInvSize computes the same figure.
		/// </summary>
		public static int MaxGearInventorySpace()
		{
			int result = NumGearInventoryRows * 5;

			KeyItemInst bestInvInst = keyItems.BestItemInCategory(KeyItemCategory.InvExpansion);
			int additionalSpace = bestInvInst != null ? (int)bestInvInst.Def.value : 0;

			result += additionalSpace;
			return result;
		}

		/// <summary>
		/// Gear and chests share the same slots, so both counts are added. With 30 slots, 27 gear
		/// and 2 chests, one more piece fits and two do not.
		/// </summary>
		public static bool HasEnoughRoomForNewGear(int numNewGear)
		{
			int curMaxSpace = MaxGearInventorySpace();
			return (GetGearCount() + GetChestCount() + numNewGear <= curMaxSpace);
		}

		public static void SetGearInventoryRowCount(int newRowCount)
		{
			_gearInventoryRows = newRowCount;
		}

		/// <summary>
		/// Builds an unsorted list for the given tab. Tools and items are copied one by one because
		/// a List&lt;ToolInst&gt; or List&lt;ItemInst&gt; cannot be returned as a
		/// List&lt;IInventoryItem&gt;. Tab types not listed give an empty list.
		/// </summary>
		public static List<IInventoryItem> GetInventoryForType(InnerScreenInventory.InventoryType inventoryType, CharacterClassInst currentClass)
		{
			List<IInventoryItem> toReturn = new List<IInventoryItem>();
			switch (inventoryType)
			{
				case InnerScreenInventory.InventoryType.Weapons:
					toReturn = GetGearInventoryOfType(GearType.Weapon);
					break;
				case InnerScreenInventory.InventoryType.Armor:
					toReturn = GetGearInventoryOfType(GearType.Armor);
					break;
				case InnerScreenInventory.InventoryType.Helmets:
					toReturn = GetGearInventoryOfType(GearType.Helmet);
					break;
				case InnerScreenInventory.InventoryType.Accessories:
					toReturn = GetGearInventoryOfType(GearType.Accessory);
					break;
				case InnerScreenInventory.InventoryType.Tools:
					List<ToolInst> tools = GetAllTools();
					for (int i = 0; i < tools.Count; i++)
					{
						ToolInst tool = tools[i];
						toReturn.Add(tool);
					}
					break;
				case InnerScreenInventory.InventoryType.Items:
					List<ItemInst> items = GetAllItemInstances();
					for (int i = 0; i < items.Count; i++)
					{
						ItemInst item = items[i];
						toReturn.Add(item);
					}
					break;
				default:
					break;
			}
			return toReturn;
		}

		/// <summary>
		/// Filters all gear by the def's GearType; the result is left in dictionary enumeration
		/// order, unsorted.
		/// </summary>
		private static List<IInventoryItem> GetGearInventoryOfType(GearType type)
		{
			List<IInventoryItem> toReturn = new List<IInventoryItem>();
			List<GearInstance> gearInstList = GetAllGear();
			for (int i = 0; i < gearInstList.Count; i++)
			{
				GearInstance gearInst = gearInstList[i];
				if(gearInst.GearDef.type == type)
				{
					toReturn.Add(gearInst);
				}
			}
			return toReturn;
		}

		/// <summary>
		/// Unlike the tab overload, each branch here returns a sorted list from its own helper.
		/// Only Abilities uses currentClass, and unknown types give an empty list.
		/// </summary>
		public static List<IInventoryItem> GetInventoryForType(InvSlotsType inventoryType, CharacterClassInst currentClass)
		{
			List<IInventoryItem> toReturn = new List<IInventoryItem>();
			switch (inventoryType)
			{
				case InvSlotsType.Gear:
					return GetCurrentInventoryGear();
				case InvSlotsType.Items:
					return GetCurrentItemInventory();
				case InvSlotsType.Abilities:
					return GetAbilityInventory(currentClass);
				case InvSlotsType.Tools:
					return GetCurrentTools();
				default:
					break;
			}
			return toReturn;
		}

		/// <summary>
		/// Chests are mixed in with gear because they take gear slots, and Game.SortItemsForGearTab
		/// orders the combined list.
		/// </summary>
		public static List<IInventoryItem> GetCurrentInventoryGear()
		{
			List<IInventoryItem> result = new List<IInventoryItem>();

			List<GearInstance> gearInstList = GetAllGear();
			for (int i = 0; i < gearInstList.Count; i++)
			{
				result.Add(gearInstList[i]);
			}

			List<ChestInst> chestInstList = GetAllChests();
			for (int i = 0; i < chestInstList.Count; i++)
			{
				result.Add(chestInstList[i]);
			}

			result.Sort(Game.SortItemsForGearTab);
			return result;
		}
		public static List<IInventoryItem> GetCurrentTools()
		{
			List<IInventoryItem> result = new List<IInventoryItem>();

			List<ToolInst> tools = GetAllTools();
			for (int i = 0; i < tools.Count; i++)
			{
				ToolInst tool = tools[i];
				result.Add(tool);
			}

			result.Sort(Game.SortTools);
			return result;
		}

		/// <summary>
		/// Items whose def has showInInventory off are still held and counted but are not listed.
		/// </summary>
		public static List<IInventoryItem> GetCurrentItemInventory()
		{
			List<IInventoryItem> result = new List<IInventoryItem>();

			List<ItemInst> itemInstList = GetAllItemInstances();
			for (int i = 0; i < itemInstList.Count; i++)
			{
				ItemInst item = itemInstList[i];
				if (item.Def.showInInventory)
				{
					result.Add(itemInstList[i]);
				}
			}
			result.Sort(Game.SortItems);

			return result;
		}

		/// <summary>
		/// Drops entries whose unlocking item or skill-tree node needs a level above
		/// DefManager.MaxLevel, and any entry with another unlock type. Entries marked
		/// hideUntilUnlocked appear only when the class already owns the ability. The sort key of
		/// each entry that passes the level check is rewritten on every call, before sorting.
		/// </summary>
		public static List<IInventoryItem> GetAbilityInventory(CharacterClassInst classInst)
		{
			List<IInventoryItem> result = new List<IInventoryItem>();

			List<AbilityInventoryItem> aiiList = classInst.GetAllAbilityInventoryItems();
			// Looked up once per call; the skill-tree branch below dereferences it, so a class
			// with skill-tree unlocks needs a tree def.
			SkillTreeDef skillTree = DefManager.GetSkillTree(classInst.classDefId);
			for (int i = 0; i < aiiList.Count; ++i)
			{
				AbilityInventoryItem aii = aiiList[i];

				// Check for max level
				if(aii.availableAbility.unlockType == UnlockType.AbilityBookItem)
				{
					ItemDef def = DefManager.GetItemDef(aii.availableAbility.unlockDefId);
					if(def.useRequiredLevel > DefManager.MaxLevel)
					{
						continue;
					}
				}
				else if(aii.availableAbility.unlockType == UnlockType.SkillTree)
				{
					SkillTreeNodeDef def = skillTree.GetNodeDef(aii.availableAbility.unlockDefId);
					if(def.requiredLevel > DefManager.MaxLevel)
					{
						continue;
					}
				}
				else
				{
					// Unknown unlock type
					continue;
				}

				AbilityInst abilityInst = classInst.GetAbilityInstance(aii.def.id);
				if(aii.availableAbility.hideUntilUnlocked)
				{
					if(abilityInst != null)
					{
						result.Add(aii);
					}
				}
				else
				{
					result.Add(aii);
				}

				// Written to the shared availableAbility object, so the value lasts past this call
				// and is seen by any other list holding it.
				aii.availableAbility.displaySortUnlocked = abilityInst != null ? UNLOCKED_SORT_BONUS : 0;
			}
			result.Sort(Game.SortAbilities);

			return result;
		}

		////////////////////////////////////////
		// Requirements
		////////////////////////////////////////
		public static bool CanPassMaterialRequirements(List<ItemIdCountPair> requirements, out List<ItemIdCountPair> failedRequirements)
		{
			failedRequirements = new List<ItemIdCountPair>();
			for (int i = 0; i < requirements.Count; i++)
			{
				ItemIdCountPair itemCountPair = requirements[i];
				ItemInst itemInst = GetItemInstance(itemCountPair.itemDefId);
				if (itemInst != null)
				{
					if (itemInst.count < itemCountPair.count)
					{
						failedRequirements.Add(new ItemIdCountPair { itemDefId = itemCountPair.itemDefId, count = itemCountPair.count - itemInst.count });
					}
				}
				else
				{
					failedRequirements.Add(new ItemIdCountPair { itemDefId = itemCountPair.itemDefId, count = itemCountPair.count });
				}
			}

			return failedRequirements.Count == 0;
		}

		#region Gold
		/// <summary>
		/// Compares the sum with the goldLimit of the best wallet key item; that item is used
		/// without a null check, so a wallet must be owned. 900 gold plus 200 against a 1000 limit
		/// returns true.
		/// </summary>
		public static bool AddingAmountWillExceedWallet(long amnt)
		{
			KeyItemInst bestWalletInst = keyItems.BestItemInCategory(KeyItemCategory.Wallet);
			WalletDef curWallet = DefManager.GetWalletDef(bestWalletInst.keyItemId);
			return ((Gold + amnt) > curWallet.goldLimit);
		}

		public static long GetWalletSize()
		{
			KeyItemInst bestWalletInst = keyItems.BestItemInCategory(KeyItemCategory.Wallet);
			WalletDef curWallet = DefManager.GetWalletDef(bestWalletInst.keyItemId);
			return curWallet.goldLimit;
		}

		public static int GetInvSize()
		{
			// Same result as MaxGearInventorySpace, with the expansion added only when such a key
			// item is owned.
			KeyItemInst bestInvInst = keyItems.BestItemInCategory(KeyItemCategory.InvExpansion);
			int toReturn = NumGearInventoryRows * 5;
			if (bestInvInst != null)
			{
				toReturn += (int)bestInvInst.Def.value;
			}
			return toReturn;
		}


		public static void SetGoldFromServer(long gold, bool playSound = true)
		{
			// The server value overwrites the local balance; the spend sound plays only when the
			// balance went down.
			if (gold < _gold && playSound)
			{
				Audio.PlaySound(SoundFXType.UiSpendGold);
			}
			_gold = gold;
			RefreshCurrencyUI();
		}

		public static void SetGoldAndGemsFromServer(long gold, long gems, bool playSound = true)
		{
			// At most one sound plays: a gem decrease takes priority, and a gold decrease is
			// voiced only when gems did not drop.
			if (gems < _gems && playSound)
			{
				Audio.PlaySound(SoundFXType.UiSpendGems);
			}
			else if (gold < _gold && playSound)
			{
				Audio.PlaySound(SoundFXType.UiSpendGold);
			}
			_gold = gold;
			_gems = gems;
			RefreshCurrencyUI();
		}

		public static void SetGemsFromServer(long gems, bool playSound = true)
		{
			if (gems < _gems && playSound)
			{
				Audio.PlaySound(SoundFXType.UiSpendGems);
			}
			_gems = gems;
			RefreshCurrencyUI();
		}

		public static long Gold
		{
			get
			{
				return _gold;
			}
		}

		public static void ModifyGold(long amount)
		{
			// A gain cannot push gold past the wallet limit: with limit 1000 and 950 held, +100
			// becomes +50. If gold already sits above the limit, say 1200, +100 becomes -200 and
			// is raised to 0, so nothing is taken. A negative amount is unchanged while the result
			// stays within the limit. The adjusted amount is what goes into goldEarned.
			long curWalletSize = GetWalletSize();
			if(_gold + amount > curWalletSize)
			{
				amount = curWalletSize - _gold;
				if(amount < 0L)
				{
					amount = 0L;
				}
			}
			_gold += amount;
			Game.currentStats.goldEarned += (int)amount;
			RefreshCurrencyUI();
		}
		#endregion

		#region Gems
		public static long Gems
		{
			get
			{
				return _gems;
			}
		}

		public static void ModifyGems(long amount)
		{
			// Gems have no wallet cap; the full signed amount is added and recorded in gemsEarned.
			_gems += amount;
			Game.currentStats.gemsEarned += (int)amount;
			RefreshCurrencyUI();
		}
		#endregion

		public static void RefreshCurrencyUI()
		{
			CmpTopInfo.RefreshAll();
		}

		public static void SetDisplayDataFromClass(CharacterClass inClass)
		{
			// Fills displayData for any class, even one the player does not own: a missing
			// instance gives Adventurer, level 0 and -1 for every gear slot. Unlike
			// RefreshDisplayData it highlights nothing and leaves guild member copies alone.
			CharacterClassInst classInst = GetClassInstance(inClass);
			bool hasClassInst = classInst != null;

			displayData.classDefId = (int)(hasClassInst ? classInst.classDefId : CharacterClass.Adventurer);
			displayData.level = hasClassInst ? classInst.level : 0;

			GearInstance weapon = hasClassInst ? classInst.GetWeapon() : null;
			displayData.weaponDefId = (weapon != null && hasClassInst) ? weapon.gearDefId : -1;

			GearInstance armor = hasClassInst ? classInst.GetArmor() : null;
			displayData.armorDefId = (armor != null && hasClassInst) ? armor.gearDefId : -1;

			GearInstance helm = hasClassInst ? classInst.GetHelmet() : null;
			displayData.helmetDefId = (helm != null && hasClassInst) ? helm.gearDefId : -1;
		}

		public static void RefreshDisplayData()
		{
			// Copies the current class's level and equipped gear ids into displayData, with -1 for
			// empty slots; an owned current class is required. The old armor and helmet ids are
			// read before they are overwritten, so a change can flash the matching sprite on
			// Game.displayPlayer.
			CharacterClassInst currentClass = CurrentClassInst;
			displayData.classDefId = (int)currentClass.classDefId;
			displayData.level = currentClass.level;

			GearInstance weapon = currentClass.GetWeapon();
			displayData.weaponDefId = weapon != null ? weapon.gearDefId : -1;

			//
			// Armor
			//
			// armor should flash on screen
			int currentArmorId = displayData.armorDefId;
			GearInstance armor = currentClass.GetArmor();
			displayData.armorDefId = armor != null ? armor.gearDefId : -1;
			if (displayData.armorDefId != currentArmorId)
			{
				Game.displayPlayer.tinySpriteArmor.Highlight(Color.white, 0.8f, 0.35f, Game.def.curves.flashCurve);
			}

			//
			// Helmet
			//
			// helmet should flash on screen
			int currentHelmetId = displayData.helmetDefId;
			GearInstance helm = currentClass.GetHelmet();
			displayData.helmetDefId = helm != null ? helm.gearDefId : -1;
			if (displayData.helmetDefId != currentHelmetId)
			{
				Game.displayPlayer.tinySpriteHelmet.Highlight(Color.white, 0.8f, 0.35f, Game.def.curves.flashCurve);
			}

			//
			// Guild
			//
			if (_guildData != null)
			{
				// The member entry for this player is pointed at the same displayData object, so
				// later edits show through without another refresh.
				for (int i = 0; i < _guildData.members.Length; ++i)
				{
					GuildMemberData member = _guildData.members[i];
					if (member.playerId == _playerId)
					{
						member.displayData = displayData;
						break;
					}
				}
			}
			if (_guildMemberData != null)
			{
				_guildMemberData.displayData = displayData;
			}
		}

		public static int GetMaxCharacterLevel()
		{
			// Gives 0 when no classes are owned; HighestLevel does the same scan with a floor of
			// 1.
			int toReturn = 0;

			List<CharacterClassInst> allClasses = AllClassInstances();
			for (int i = 0; i < allClasses.Count; ++i)
			{
				CharacterClassInst checkedClass = allClasses[i];
				toReturn = Mathf.Max(checkedClass.level, toReturn);
			}

			return toReturn;
		}

		public static CharacterClass CurrentCharacterClass
		{
			get
			{
				return _currentClass;
			}
			set
			{
				// Setting the class also rewrites displayData, so the matching instance must
				// already be in _classInstances.
				_currentClass = value;
				RefreshDisplayData();
			}
		}

		public static CharacterClassInst CurrentClassInst
		{
			// A dictionary lookup on every read; null when the current class has no instance.
			get { return GetClassInstance(CurrentCharacterClass); }
		}

		public static CharacterClassDef PlayerClassDef
		{
			get { return DefManager.GetCharacterDefForClass(CurrentCharacterClass); }
		}

		public static string PlayerLevelString
		{
			// Replaces the {LEVEL} placeholder in the localised text with the current class level.
			get { return LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", PlayerLevel.ToString()); }
		}

		public static int PlayerLevel
		{
			 get { return CurrentClassInst.level; }
		}

		public static string PlayerClassNameString
		{
			get { return PlayerClassDef.Name; }
		}

		public static void AddXp(float xp, Vector3 spawnPosition, int areaId, bool syncBattleState = true, bool showEffect = true, bool doLootChecks = true, bool trackXp = false)
		{
			// XP is scaled by two percentage attributes in turn: 100 XP with XPRate 20 and
			// XPRateIncrease 10 becomes 100 × 1.2 × 1.1 = 132. With trackXp the scaled amount is
			// recorded even if the player cannot gain XP. Attributes, AP and optionally the battle
			// state are refreshed only when the class's AddXp returns true.
			xp = xp * (1f + Game.player.GetAttributeValue(Attrib.XPRate) / 100f);
			float xpRateIncrease = 1f + Game.player.GetAttributeValue(Attrib.XPRateIncrease) / 100f;
			xp = xp * xpRateIncrease;

			if(trackXp)
			{
				Game.currentStats.xpEarned += xp;
			}

			if (Game.player.CanGainXP() && CurrentClassInst.AddXp(xp, spawnPosition, areaId, showEffect, doLootChecks))
			{
				Game.player.RefreshAttributes();
				Game.player.ResetAP();

				if(syncBattleState)
				{
					Game.SyncCurrrentBattleState(null);
				}
			}
		}
		#endregion

		#region Monster Mastery
		public static void HandleMonsterDeath(MonsterDef monsterDef, DamageData causeOfDeath)
		{
			// Only the monster def is used; the kill is counted in monster mastery.
			monsterMastery.AddMonsterKill(monsterDef);
		}
		#endregion

		#region Inventory / Equipment Stuff
		public static bool IsInventoryItemCurrentlyEquipped(IInventoryItem item)
		{
			// Gear and items count as equipped if any owned class has them equipped; abilities,
			// tools, tool mods and chests are checked only against the current class. Any other
			// item kind returns false.
			if(item is GearInstance)
			{
				return IsGearCurrentlyEquipped(item as GearInstance);
			}
			else if (item is ItemInst)
			{
				return IsItemCurrentlyEquipped(item as ItemInst);
			}
			else if (item is AbilityInventoryItem)
			{
				return (item as AbilityInventoryItem).IsEquipped(CurrentClassInst);
			}
			else if (item is ToolInst)
			{
				return (item as ToolInst).IsEquipped(PlayerManager.CurrentClassInst);
			}
			else if (item is ToolModInst)
			{
				return (item as ToolModInst).IsEquipped(PlayerManager.CurrentClassInst);
			}
			else if (item is ChestInst)
			{
				return (item as ChestInst).IsEquipped(PlayerManager.CurrentClassInst);
			}
			return false;
		}
		#endregion

		public static bool IsAbilityInAbilitySlotIndex(int index)
		{
			bool toReturn = false;
			EquipSlot[] equipSlots = CurrentClassInst.GetEquipSlotsOfType(EquipSlotType.Ability);
			// A slot holding instance id -1 is empty; index must be within the current class's
			// ability slots or the array access throws.
			toReturn = (equipSlots[index].instanceId != -1L);
			return toReturn;
		}

		#region Shop
		public static bool IsDashTownUnlocked()
		{
			return keyItems.HasKeyItem(0);
		}
		#endregion

		#region Player Indicators

		//
		// Gold
		//
		public static bool IsGoldMaxed()
		{
			bool toReturn;
			long curWalletSize = GetWalletSize();
			// Gold at or above the wallet limit counts as maxed, which includes a server balance
			// above the limit.
			toReturn = Gold >= curWalletSize;

			return toReturn;
		}

		//
		// Skill Tree
		//
		public static bool AnyNewSkills()
		{
			bool toReturn = false;

			List<SkillInst> skillInst = CurrentClassInst.GetAllSkillInstances();
			for (int i = 0; i < skillInst.Count; i++)
			{
				if (skillInst[i].isNew)
				{
					toReturn = true;
					break;
				}
			}

			return toReturn;
		}

		//
		// Inventory
		//
		public static bool AnyNewItemsInInventoryType(InvSlotsType inventoryType, TinyUIAnim newIcon = null)
		{
			// Stops at the first new item. The icon plays its notification animation only in that
			// case, and whenever an icon is passed it is shown or hidden to match the result.
			bool anyItems = false;
			CharacterClassInst currentClass = CurrentClassInst;
			List<IInventoryItem> readyToTrain = GetInventoryForType(inventoryType, currentClass);
			for (int i = 0; i < readyToTrain.Count; i++)
			{
				IInventoryItem inventoryItem = readyToTrain[i];
				if (inventoryItem.IsNew(currentClass))
				{
					if (newIcon != null)
					{
						newIcon.PlayAnimation(UIAnimationType.NewNotification);
					}
					anyItems = true;
					break;
				}
			}
			if (newIcon != null)
			{
				newIcon.gameObject.SetActive(anyItems);
			}
			return anyItems;
		}

		#endregion

		#region Character Class

		public static void SetClassInstanceData(CharacterClassInst[] classData)
		{
			// Also Grab the class instances here just because it's also based on the player
			_classInstances = new Dictionary<CharacterClass, CharacterClassInst>(new CharacterClassComparer());
			for (int i = 0; i < classData.Length; ++i)
			{
				CharacterClassInst classInst = classData[i];
				if(!DefManager.IsCharacterClassDisabled(classInst.classDefId))
				{
					AddClassInstance(classInst);
					if (Game.localDataInstance.CheckForNotification((int)classInst.classDefId, NotificationType.Class))
					{
						classInst.isNew = true;
					}
				}
			}
		}

		public static CharacterClassInst GetClassInstance(CharacterClass classType)
		{
			CharacterClassInst toReturn;
			if(_classInstances.TryGetValue(classType, out toReturn))
			{
				return toReturn;
			}
			return null;
		}

		public static List<CharacterClassInst> GetAllClassInstances()
		{
			return new List<CharacterClassInst>(_classInstances.Values);
		}

		public static List<IInventoryItem> GetAllClassIItems()
		{
			List<IInventoryItem> allClasses = new List<IInventoryItem>();
			// Returns the defs for enum values 0 to 3, whether or not the player owns an instance
			// of them.
			for (int i = 0; i < 4; i++)
			{
				CharacterClassDef characterClassDef = DefManager.GetCharacterDefForClass((CharacterClass)i);
				allClasses.Add(characterClassDef);
			}
			return allClasses;
		}

		public static bool AddNewClassInstances(CharacterClassInst[] newClasses)
		{
			// True whenever a non-empty array was passed. Each instance is initialised and added,
			// and a class already present makes Dictionary.Add throw.
			bool infoAdded = false;
			if (newClasses != null && newClasses.Length > 0)
			{
				for (int i = 0; i < newClasses.Length; ++i)
				{
					CharacterClassInst newCharacter = newClasses[i];
					AddClassInstance(newCharacter);
					infoAdded = true;
				}
			}
			return infoAdded;
		}

		public static void AddClassInstance(CharacterClassInst inst)
		{
			// Initialize runs before the instance is stored; unlike SetClassInstanceData, no
			// disabled-class check is made here.
			inst.Initialize();
			_classInstances.Add(inst.classDefId, inst);
		}

		public static void TrySwitchCharacter(CharacterClass toClass)
		{
			// Send request to server to create a new character
			SwitchCharacterClassRequest request = new SwitchCharacterClassRequest();
			request.function = "CharacterClassService.SwitchCharacterClass";
			request.classDefId = (int)toClass;

			processingRequest = true;
			ServerManager.SendRequest(request, HandleSwitchResponse);
		}

		public static void HandleSwitchResponse(string response)
		{
			SwitchCharacterClassResponse scResponse;
			// The CurrentCharacterClass setter runs first, so displayData matches the new class
			// before Game.player takes the instance and listeners and screens refresh. A response
			// that fails to parse changes nothing but still clears processingRequest.
			if (ServerManager.GetResponseOfType<SwitchCharacterClassResponse>(response, out scResponse))
			{
				CurrentCharacterClass = (CharacterClass)scResponse.newSelectedClass;

				if(scResponse.removedEmberprint)
				{
					emberPrint = null;
				}

				Game.player.SetClassInst(CurrentClassInst);

				if (OnClassSwitch != null)
				{
					OnClassSwitch.Invoke();
				}

				if (ScreenGame.instance != null)
				{
					ScreenGame.instance.RefreshUI();
				}

				if (Game.SanityCheck(InnerScreenInventory.instance))
				{
					InnerScreenInventory.instance.RefreshUI(false);
				}
			}
			processingRequest = false;
		}

		public static void EvaluateLevelUpAchievement(CharacterClassInst inst)
		{
			// Feeds the class level into that class's own mastery achievement, then counts every
			// owned class at DefManager.MaxLevel or above for JackofallTrades; two maxed classes
			// set that progress to 2.
			switch (inst.classDefId)
			{
				case CharacterClass.Adventurer:
				playerAchievements.ModProgress(Achieve.DashMaster, inst.level, true);
				break;
				case CharacterClass.Mage:
				playerAchievements.ModProgress(Achieve.ArcaneMaster, inst.level, true);
				break;
				case CharacterClass.Rogue:
				playerAchievements.ModProgress(Achieve.ShadowMaster, inst.level, true);
				break;
				case CharacterClass.Warrior:
				playerAchievements.ModProgress(Achieve.FuryMaster, inst.level, true);
				break;
			}
			int count = 0;
			foreach (KeyValuePair<CharacterClass, CharacterClassInst> pair in _classInstances)
			{
				if (pair.Value.level >= DefManager.MaxLevel)
				{
					count++;
				}
			}
			playerAchievements.ModProgress(Achieve.JackofallTrades, count, true);
		}

		public static List<CharacterClassInst> AllClassInstances()
		{
			// A fresh list on each call, so callers can change it without touching the dictionary.
			return new List<CharacterClassInst>(_classInstances.Values); ;
		}

		public static bool AnyNewClasses()
		{
			bool toReturn = false;

			List<CharacterClassInst> characterClasses = AllClassInstances();
			for (int i = 0; i < characterClasses.Count; ++i)
			{
				if (characterClasses[i].isNew)
				{
					toReturn = true;
					break;
				}
			}

			return toReturn;
		}

		public static int HighestLevel()
		{
			List<CharacterClassInst> classInsts = AllClassInstances();
			int toReturn = 1;
			for(int i = 0; i < classInsts.Count; i++)
			{
				toReturn = Mathf.Max(toReturn, classInsts[i].level);
			}
			return toReturn;
		}

		public static bool EquippableGearBetterThanEquipped(GearInstance thisGear, CharacterClassInst character)
		{
			// Weapons compare DPS, while armor and helmets compare Defense; other gear types
			// return false. For weapons, the DPS the player would have with each piece is first
			// written into that piece's attributes, so both gear objects are changed by this call
			// and an equipped weapon must exist. An empty armor or helmet slot compares as 0, so
			// defense 12 beats it, provided the class can equip the subtype.
			bool toReturn = false;
			GearInstance equippedGear = null;
			Attrib attrib = Attrib.None;

			if (thisGear.GearDef.type == GearType.Weapon)
			{
				attrib = Attrib.DPS;
				equippedGear = character.GetWeapon();
				Attributes playersAttributes = Game.player.GetPlayerAttributesWithOtherGear(thisGear);
				thisGear.attributes.SetBaseValue(Attrib.DPS, playersAttributes.GetAttributeValue(Attrib.DPS));
				Attributes equippedPlayersAttributes = Game.player.GetPlayerAttributesWithOtherGear(equippedGear);
				equippedGear.attributes.SetBaseValue(Attrib.DPS, equippedPlayersAttributes.GetAttributeValue(Attrib.DPS));
			}
			else if(thisGear.GearDef.type == GearType.Armor)
			{
				attrib = Attrib.Defense;
				equippedGear = character.GetArmor();
			}
			else if(thisGear.GearDef.type == GearType.Helmet)
			{
				attrib = Attrib.Defense;
				equippedGear = character.GetHelmet();
			}

			if(attrib != Attrib.None)
			{
				float compareVal = thisGear.attributes.GetAttributeValue(attrib);
				float equippedVal = equippedGear != null ? equippedGear.attributes.GetAttributeValue(attrib) : 0f;
				if (compareVal > equippedVal && character.CanEquipGearSubtype(thisGear.GearDef.subtype))
				{
					toReturn = true;
				}
			}

			return toReturn;
		}

		#endregion

		#region Gear Instance Object
		// Key is InstanceId
		public static void AddGearInstance(GearInstance gear)
		{
			// An id already present is ignored and the first instance is kept.
			if (!_gearInstances.ContainsKey(gear.id))
			{
				_gearInstances.Add(gear.id, gear);
			}
		}

		// Used only for initializing new player / player data
		public static void SetGearInstances(GearInstance[] gear)
		{
			// The dictionary is replaced, not merged, and each piece is initialised before it is
			// stored.
			_gearInstances = new Dictionary<long, GearInstance>();
			for (int i = 0; i < gear.Length; ++i)
			{
				GearInstance gearInst = gear[i];
				gearInst.Initialize();
				AddGearInstance(gearInst);
			}

			// Create unarmed gear
			_unarmedGearInst = new GearInstance();
			// The placeholder for an empty weapon slot gets id long.MinValue and stays outside
			// _gearInstances, so it is never counted, listed or deleted with the player's gear.
			_unarmedGearInst.id = long.MinValue;
			_unarmedGearInst.gearDefId = 229;
			_unarmedGearInst.rarity = Rarity.Basic;
			_unarmedGearInst.level = 1;
			_unarmedGearInst.randomRoll = 100;
			_unarmedGearInst.perk1DefId = -1;
			_unarmedGearInst.perk2DefId = -1;
			_unarmedGearInst.perk3DefId = -1;
			_unarmedGearInst.Initialize();
		}

		public static void DeleteGearInstance(GearInstance gear, string displayAnimation)
		{
			// Removes the gear and unequips it from every class, then rebuilds displayData so the
			// emptied slot reads -1 before the visible player refreshes with displayAnimation.
			// Game.player and Game.displayPlayer are refreshed only when a player exists.
			if (_gearInstances.ContainsKey(gear.id))
			{
				_gearInstances.Remove(gear.id);
			}

			List<CharacterClassInst> classInsts = new List<CharacterClassInst>(_classInstances.Values);
			for (int i = 0; i < classInsts.Count; ++i)
			{
				CharacterClassInst inst = classInsts[i];
				inst.UnequipGearInstance(gear);
			}
			RefreshDisplayData();

			if (Game.player != null)
			{
				Game.player.RefreshEquipment();
				Game.displayPlayer.SetDisplayData(PlayerManager.displayData, displayAnimation, 1f, false, true);
			}
		}

		public static bool IsGearCurrentlyEquipped(GearInstance gear)
		{
			List<CharacterClassInst> classInsts = new List<CharacterClassInst>(_classInstances.Values);
			for (int i = 0; i < classInsts.Count; ++i)
			{
				if (classInsts[i].IsGearCurrentlyEquipped(gear))
				{
					return true;
				}
			}
			return false;
		}

		//
		// Returns current instance of unarmed grear
		//
		public static GearInstance GetUnarmedGearInst()
		{
			return _unarmedGearInst;
		}

		public static GearInstance GetGearById(long gearId)
		{
			GearInstance toReturn;
			if(_gearInstances.TryGetValue(gearId, out toReturn))
			{
				return toReturn;
			}
			return null;
		}

		public static List<GearInstance> GetAllGear()
		{
			return new List<GearInstance>(_gearInstances.Values);
		}

		public static int GetGearCount()
		{
			return _gearInstances.Count;
		}
		#endregion

		public static int AddItems(ItemInst itemIn, bool setNewFlag = false, bool tryToEquip = false, bool refreshEquipCount = false)
		{
			// Items stack by def id. The first arrival is stored as the passed object itself, and
			// later arrivals add their count to it, capped at the def's maxQuantity: 95 held plus
			// 10 with a cap of 99 leaves 99 and drops the rest. setNewFlag affects only a first
			// arrival. Returns the equipped slot index or -1, and quest notifications are rebuilt
			// on every call.
			int slotIndex = -1;
			ItemInst curItemInst = null;
			if (!_itemInstances.TryGetValue(itemIn.itemDefId, out curItemInst))
			{
				curItemInst = itemIn;
				if (setNewFlag)
				{
					curItemInst.isNew = true;
				}
				_itemInstances.Add(curItemInst.itemDefId, curItemInst);
			}
			else
			{
				ItemDef def = curItemInst.Def;
				curItemInst.count = Mathf.Min(curItemInst.count + itemIn.count, def.maxQuantity);
			}

			if (tryToEquip)
			{
				slotIndex = TryEquipItem(curItemInst);
				// The battle item and HUD button are rebuilt only when equipping succeeded and the
				// HUD exists.
				if (slotIndex >= 0 && ScreenHUD.instance != null)
				{
					CreateBattleItem(slotIndex);
					ScreenHUD.instance.ResetItemButton(slotIndex);
				}
			}

			if (refreshEquipCount)
			{
				curItemInst.RefreshEquipCount(CurrentClassInst);
			}


			QuestManager.RebuildQuestNotifs();
			return slotIndex;
		}

		//Used for server data sync
		public static void SetItemCountFromSoldInstance(ItemInst item)
		{
			// Only items already held are touched: a positive server count overwrites the local
			// count, and 0 or less deletes the item and unequips it from every class.
			if (_itemInstances.ContainsKey(item.itemDefId))
			{
				if(item.count > 0)
				{
					_itemInstances[item.itemDefId].count = item.count;
				}
				else
				{
					DeleteItem(item);
				}
			}
		}

		private static void SetItemInstances(ItemInst[] items)
		{
			// Disabled items are skipped. AddItems runs with its defaults, so repeated def ids in
			// the array merge into one stack.
			_itemInstances = new Dictionary<int, ItemInst>();
			for (int i = 0; i < items.Length; ++i)
			{
				ItemInst item = items[i];
				if(!DefManager.IsItemDisabled(item.itemDefId))
				{
					item.Initialize();
					AddItems(item);
				}
			}
		}

		public static ItemInst GetItemInstance(int itemDefId)
		{
			ItemInst toReturn = null;

			if (_itemInstances.TryGetValue(itemDefId, out toReturn))
			{
				return toReturn;
			}
			return null;
		}

		public static bool HasItemCount(int itemDefId, int count)
		{
			ItemInst updatingItemInst = null;
			// An item not held returns false, even for a count of 0.
			if (_itemInstances.TryGetValue(itemDefId, out updatingItemInst))
			{
				return updatingItemInst.count >= count;
			}
			return false;
		}

		public static List<ItemInst> GetAllItemInstances()
		{
			return new List<ItemInst>(_itemInstances.Values);
		}

		public static void CreateBattleItems()
		{
			int numSlots = CurrentClassInst.GetNumberOfEquipSlots(EquipSlotType.Item);
			for (int i = 0; i < numSlots; ++i)
			{
				CreateBattleItem(i);
			}
		}

		public static void CreateBattleItem(int slotIndex)
		{
			// The slot's stored instance id is used as the item def id key, matching TryEquipItem,
			// which equips by def id. An empty slot (-1) gives a null battle item, which clears
			// that slot on the player.
			int instanceId = (int)CurrentClassInst.GetInstanceIdForSlot(EquipSlotType.Item, slotIndex);
			BattleItem battleItem = null;
			if (instanceId != -1)
			{
				ItemInst itemInst = GetItemInstance(instanceId);
				battleItem = PlayerManager.GetBattleItem(itemInst);
			}
			Game.player.SetBattleItem(slotIndex, battleItem);
		}

		public static BattleItem GetBattleItem(ItemInst item)
		{
			if(item == null)
			{
				return null;
			}

			// Refreshes the item's equip count for the current class, then picks the battle
			// behaviour class by item def id; ids missing from the switch give null.
			item.RefreshEquipCount(CurrentClassInst);
			switch (item.itemDefId)
			{
				case (int)ItemId.HpPotion:
					return new BattleItem_0(item);
				case (int)ItemId.ApPotion:
					return new BattleItem_1(item);
				case (int)ItemId.HpApPotion:
					return new BattleItem_2(item);
				case (int)ItemId.RevivePotion:
					return new BattleItem_4(item);
				case (int)ItemId.InvincibilityPotion:
					return new BattleItem_5(item);
				case (int)ItemId.RareCrystalHelm:
					return new BattleItem_7(item);
				case (int)ItemId.RareCrystalArmor:
					return new BattleItem_8(item);
				case (int)ItemId.RareCrystalOrb:
					return new BattleItem_9(item);
				case (int)ItemId.EpicCrystalHelm:
					return new BattleItem_10(item);
				case (int)ItemId.EpicCrystalArmor:
					return new BattleItem_11(item);
				case (int)ItemId.EpicCrystalOrb:
					return new BattleItem_12(item);
				case (int)ItemId.HpApPotionGroup:
					return new BattleItem_13(item);
				case (int)ItemId.SuperInvincibilityPotion:
					return new BattleItem_14(item);
				case (int)ItemId.LegendaryCrystalHelm:
					return new BattleItem_15(item);
				case (int)ItemId.LegendaryCrystalArmor:
					return new BattleItem_16(item);
				case (int)ItemId.LegendaryCrystalOrb:
					return new BattleItem_17(item);
				case (int)ItemId.PartyPopper:
					return new BattleItem_19(item);
				case (int)ItemId.SmallTreasureChest:
					return new BattleItem_31(item);
				case (int)ItemId.SadIceCreamSundae:
					return new BattleItem_80(item);
				case (int)ItemId.RagingYellowTail:
					return new BattleItem_84(item);
				case (int)ItemId.MegaMoneyPurple:
					return new BattleItem_85(item);
				case (int)ItemId.ArchFiend:
					return new BattleItem_86(item);
				case (int)ItemId.MegaPhoenix:
					return new BattleItem_87(item);
                case (int)ItemId.DemonOrb:
                    return new BattleItem_88(item);
				case (int)ItemId.GuildPowerupRelic:
					return new BattleItem_120(item);
				case (int)ItemId.LightningRune:
					return new BattleItem_128(item);
				case (int)ItemId.ChaosRune:
					return new BattleItem_129(item);
				default:
					break;
			}
			return null;
		}

		public static void UseConsumable(ItemInst consumable)
		{
			// Non-consumables are ignored. At a count of 0 or less only the dictionary entry is
			// removed; unlike DeleteItem, class equip slots are not touched.
			if(consumable.Def.type != ItemType.Consumable)
			{
				return;
			}

			consumable.count--;
			if(consumable.count <= 0 && _itemInstances.ContainsKey(consumable.itemDefId))
			{
				_itemInstances.Remove(consumable.itemDefId);
			}
		}

		public static int TryEquipItem(ItemInst item)
		{
			// Returns the slot the current class equipped the item into, or -1 when there is no
			// current class or CanEquip refuses; the failure message is not used.
			int slotIndex = -1;
			if(CurrentClassInst != null)
			{
				string failureMessage = string.Empty;
				if(item.CanEquip(CurrentClassInst, out failureMessage))
				{
					slotIndex = CurrentClassInst.TryEquip(EquipSlotType.Item, item.Def.id);
				}
			}
			return slotIndex;
		}

		public static int TryEquipTool(ToolInst tool)
		{
			// Equips by tool def id into the current class's tool slots; a null tool gives -1.
			int slotIndex = -1;
            if (tool != null)
			{
				slotIndex = CurrentClassInst.TryEquip(EquipSlotType.Tool, (int)tool.toolDefId);
			}
			return slotIndex;
		}

		public static bool IsItemCurrentlyEquipped(ItemInst item)
		{
			List<CharacterClassInst> classInsts = new List<CharacterClassInst>(_classInstances.Values);
			for (int i = 0; i < classInsts.Count; ++i)
			{
				if (classInsts[i].IsItemCurrentlyEquipped(item))
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsItemCurrentlyEquippedInSlotIndex(int index)
		{
			return CurrentClassInst.IsItemCurrentlyEquippedInSlotIndex(index);
		}

		public static void RemoveItemAmount(ItemIdCountPair itemIdCountPair)
		{
			RemoveItemAmount(itemIdCountPair.itemDefId, itemIdCountPair.count);
		}

		public static void RemoveItemAmount(int itemDefId, int amount)
		{
			ItemInst itemInst;
			// An item not held makes this a no-op; reaching 0 or below removes the stack and
			// unequips it from every class.
			if(_itemInstances.TryGetValue(itemDefId, out itemInst))
			{
				itemInst.count -= amount;
				if(itemInst.count <= 0)
				{
					DeleteItem(itemInst);
				}
			}
		}

		public static void DeleteItem(ItemInst item)
		{
			if(_itemInstances.ContainsKey(item.itemDefId))
			{
				_itemInstances.Remove(item.itemDefId);
			}

			List<CharacterClassInst> classInsts = new List<CharacterClassInst>(_classInstances.Values);
			for (int i = 0; i < classInsts.Count; ++i)
			{
				CharacterClassInst inst = classInsts[i];
				inst.UnequipItem(item);
			}
		}

		public static bool HasRequiredClassItem(int requiredKeyItemDefId)
		{
			// A negative id means no key item is required, so the check passes.
			bool toReturn = (requiredKeyItemDefId < 0 || keyItems.keyItemDic.ContainsKey(requiredKeyItemDefId));
			return toReturn;
		}

		#region Perks
		public static int GetNumberOfActivePerks()
		{
			int activeCount = 0;
			foreach (PlayerPerkInst playerPerkInst in _playerPerkInstances.Values)
			{
				if (playerPerkInst.active)
				{
					++activeCount;
				}
			}

			return activeCount;
		}

		public static int GetTotalPlayerPerks()
		{
			return _playerPerkInstances.Count;
		}

		public static bool HasNewPlayerPerks()
		{
			bool toReturn = false;

			foreach (KeyValuePair<int, PlayerPerkInst> pair in _playerPerkInstances)
			{
				if (pair.Value.isNew)
				{
					toReturn = true;
					break;
				}
			}

			return toReturn;
		}

		private static void SetPlayerPerkInstances(PlayerPerkInst[] perks)
		{
			// Rebuilds the perk dictionary, leaving out perks whose def is disabled.
			_playerPerkInstances = new Dictionary<int, PlayerPerkInst>();
			for (int i = 0; i < perks.Length; ++i)
			{
				PlayerPerkInst playerPerkInst = perks[i];
				if (!DefManager.IsPlayerPerkDisabled(playerPerkInst.perkDefId))
				{
					AddPlayerPerkInstance(playerPerkInst);
				}
			}
		}

		public static void AddPlayerPerkInstance(PlayerPerkInst perkInst)
		{
			// Disabled perks are skipped; a perk def id already present makes Dictionary.Add
			// throw.
			if (!DefManager.IsPlayerPerkDisabled(perkInst.perkDefId))
			{
				perkInst.Initialize();
				_playerPerkInstances.Add(perkInst.perkDefId, perkInst);
			}
		}

		public static PlayerPerkInst GetPlayerPerkInstance(int defId)
		{
			PlayerPerkInst toReturn;
			if (_playerPerkInstances.TryGetValue(defId, out toReturn))
			{
				return toReturn;
			}
			return null;
		}

		public static bool HasPlayerPerk(int defId)
		{
			return _playerPerkInstances.ContainsKey(defId);
		}

		public static List<PlayerPerkInst> PlayerPerks()
		{
			return new List<PlayerPerkInst>(_playerPerkInstances.Values);
		}
		#endregion

		#region Tools
		private static void SetToolInstances(ToolInst[] tools)
		{
			_toolInstances = new Dictionary<int, ToolInst>();
			for (int i = 0; i < tools.Length; ++i)
			{
				ToolInst toolInst = tools[i];
				if (!DefManager.IsToolDisabled(toolInst.toolDefId))
				{
					AddToolInstance(toolInst, false);
				}
			}
		}

		public static bool HasToolInst(int defId)
		{
			return _toolInstances.ContainsKey(defId);
		}

		public static int AddToolInstance(ToolInst tool, bool tryToEquip = false)
		{
			int index = -1;
			// Initialize runs on the passed tool even when its def id is already held, and in that
			// case the stored instance is kept. With tryToEquip the returned index is the slot the
			// current class chose; otherwise it is -1.
			tool.Initialize();

			if (!_toolInstances.ContainsKey(tool.toolDefId))
			{
				_toolInstances.Add(tool.toolDefId, tool);
			}

			if (tryToEquip)
			{
				index = TryEquipTool(tool);
			}
			return index;
		}

		public static void SendToolModEquip(ToolInst toolInst, int toolModDefId)
		{
			// Only sends the request; nothing local is changed here or in the response handler.
			EquipToolModRequest request = new EquipToolModRequest();
			request.function = "PlayerService.EquipToolMod";
			request.toolDefId = toolInst.toolDefId;
			request.toolModDefId = toolModDefId;

			ServerManager.SendRequest(request, OnEquipTollModResponse);
		}

		static void OnEquipTollModResponse(string jsonData)
		{
			EquipToolModResponse respomse = JsonUtility.FromJson<EquipToolModResponse>(jsonData);

			if (!respomse.success)
			{
			}
		}

		public static ToolInst GetToolInst(int defId)
		{
			ToolInst toReturn;
			if (_toolInstances.TryGetValue(defId, out toReturn))
			{
				return toReturn;
			}
			return null;
		}

		public static List<ToolInst> GetAllTools()
		{
			return new List<ToolInst>(_toolInstances.Values);
		}

		public static int GetToolLevel(BattleToolType toolType)
		{
			// Returns the level of the first tool found with the given type, or 0 when none
			// matches.
			int result = 0;
			List<ToolInst> allTools = GetAllTools();
			if (allTools.Count > 0)
			{
				for (int i = 0; i < allTools.Count; i++)
				{
					ToolInst toolInst = allTools[i];
					if (toolInst.ToolDef.ToolType == toolType)
					{
						result = toolInst.level;
						break;
					}
				}
			}
			return result;
		}
		#endregion

		public static void DEBUG_DeleteAllGear()
		{
			// Replaces the gear dictionary and asks each class to drop its gear; displayData is
			// not rebuilt here.
			_gearInstances = new Dictionary<long, GearInstance>();

			List<CharacterClassInst> classInsts = new List<CharacterClassInst>(_classInstances.Values);
			for (int i = 0; i < classInsts.Count; ++i)
			{
				CharacterClassInst inst = classInsts[i];
				inst.DEBUG_DeleteAllGear();
			}
		}

		public static void HandleNotInGuild()
		{
			// The flag stops repeated calls from stacking popups until the player confirms. Guild
			// data is cleared at once rather than on confirm, and the guild screen is told if it
			// is open; a pending application is left as it is.
			if (_showingNotInGuildPopup)
			{
				return;
			}
			_showingNotInGuildPopup = true;

			OkRequest request = new OkRequest();
			request.title = LocalizationManager.GetText("ui_no_longer_in_guild_title");
			request.body = LocalizationManager.GetText("ui_no_longer_in_guild_body");
			request.yesText = LocalizationManager.GetText("ui_common_okay");
			request.confirmCallBack = delegate()
			{
				_showingNotInGuildPopup = false;
			};
			UI.ShowConfirmation(request);

			_guildData = null;
			_guildMemberData = null;
			if (InnerScreenGuild.instance != null)
			{
				InnerScreenGuild.instance.RemovedFromGuild();
			}
		}

		public static void SetPendingGuildApplication(GuildApplicantData application, GuildData guildData)
		{
			// An absent or invalid application leaves the earlier pending data unchanged;
			// ClearPendingGuildApplication is what drops it.
			if (application != null && application.IsValid())
			{
				_pendingApplicationData = application;
				_pendingApplicationGuildData = guildData;
			}
		}

		public static void ClearPendingGuildApplication()
		{
			_pendingApplicationData = null;
			_pendingApplicationGuildData = null;
		}

		public static void SetGuildData(GuildData guildData, GuildMemberData memberData)
		{
			// Ignored unless both the guild id and the member's player id are positive.
			if (guildData.id > 0 && memberData.playerId > 0)
			{
				_guildData = guildData;
				_guildMemberData = memberData;
			}
		}

		public static bool IsInGuild()
		{
			// A guild with id 0 counts as no guild.
			return (_guildData != null && _guildData.id != 0);
		}

		public static bool HasPendingGuildApplication()
		{
			return _pendingApplicationData != null;
		}

		public static bool HasClaimedGuildEventBonus(long eventId)
		{
			return _guildClaimedEventBonuses.ContainsKey(eventId);
		}

		public static void MarkClaimedGuildEventBonus(long eventId)
		{
			// Dictionary.Add throws if the event id is already marked, so
			// HasClaimedGuildEventBonus has to be false first.
			_guildClaimedEventBonuses.Add(eventId, true);
		}

		public static int GetTotalCharmCards()
		{
			return 0;
		}

		#region Mail
		public static bool NewMailCheck()
		{
			// Unread mail wins; news is checked only when no mail is new.
			bool toReturn = false;

			for (int i = 0; i < _mailbox.Count; ++i)
			{
				if (_mailbox[i].isNew)
				{
					toReturn = true;
					break;
				}
			}

			if (!toReturn)
			{
				toReturn = DefManager.NewNews();
			}

			return toReturn;
		}
		#endregion

		public static void UpdateBlessings(BlessingInst[] blessings)
		{
			// Copies the array and finds the earliest expiry among unexpired blessings, or
			// float.MaxValue when none remain: unexpired expiries 1200 and 1000 give 1000. Each
			// unexpired blessing with def id 0 starts the XP bonus display when the top info
			// exists.
			_blessings = new List<BlessingInst>(blessings);
			_nextBlessingExpiry = float.MaxValue;
			for (int i = 0; i < _blessings.Count; i++)
			{
				BlessingInst inst = _blessings[i];
				if (!inst.Expired && inst.expirationUnixTimestamp < _nextBlessingExpiry)
				{
					_nextBlessingExpiry = inst.expirationUnixTimestamp;
				}
				if (!inst.Expired && inst.blessingDefId == 0 && CmpTopInfo.instance != null)
				{
					CmpTopInfo.instance.StartXPBonus();
					CmpTopInfo.RefreshAll();
				}
			}
		}
		public static bool CheckBlessingExpired()
		{
			// Returns true once when the earliest tracked expiry has passed, then recomputes it.
			// When all have expired the value stays float.MaxValue and this returns false until
			// UpdateBlessings runs again.
			if (_nextBlessingExpiry <= ServerManager.CurrentUnixTime)
			{
				_nextBlessingExpiry = float.MaxValue;
				for (int i = 0; i < _blessings.Count; i++)
				{
					BlessingInst inst = _blessings[i];
					if (!inst.Expired && inst.expirationUnixTimestamp < _nextBlessingExpiry)
					{
						_nextBlessingExpiry = inst.expirationUnixTimestamp;
					}
				}
				return true;
			}

			return false;
		}

		public static void AddBlessings(Attributes attribs)
		{
			// Only unexpired blessings apply their bonus to attribs.
			for (int i = 0; i < _blessings.Count; i++)
			{
				BlessingInst inst = _blessings[i];
				if (!inst.Expired)
				{
					inst.ApplyBonus(attribs);
				}
			}
		}

		public static BlessingInst GetBlessingInst(int defId)
		{
			// Returns the first match by def id, expired or not; null when none matches.
			for (int i = 0; i < _blessings.Count; i++)
			{
				BlessingInst inst = _blessings[i];
				if (inst.blessingDefId == defId)
				{
					return inst;
				}
			}

			return null;
		}

		public static void DiscoverDungeon(DungeonId dungeonId, System.Action<bool> successCallback)
		{
			// An already discovered dungeon reports success without a request. Otherwise the
			// server's dungeon instance is added on success. The callback may be null.
			if (dungeonData.HasDiscoveredDungeon(dungeonId))
			{
				if (successCallback != null)
				{
					successCallback(true);
				}
				return;
			}

			DiscoveredDungeonRequest request = new DiscoveredDungeonRequest();
			request.function = "DungeonService.DiscoveredDungeon";
			request.dungeonDefId = (int)dungeonId;

			ServerManager.SendRequest(request, (string json) =>
			{
				DiscoveredDungeonResponse response = JsonUtility.FromJson<DiscoveredDungeonResponse>(json);
				if (response.success)
				{
					dungeonData.AddDungeonInst(response.dungeonInst);

					if (successCallback != null)
					{
						successCallback(true);
					}
				}
				else
				{
					if (successCallback != null)
					{
						successCallback(false);
					}
				}

			});
		}

		public static void StartDungeon(DungeonId dungeonId, bool foundNaturally = false, System.Action<bool> successCallback = null)
		{
			// Undiscovered dungeons fail locally. On success the free-play timestamp is stored,
			// and the metrics are submitted only when a callback was given.
			if (!dungeonData.HasDiscoveredDungeon(dungeonId))
			{
				if (successCallback != null)
				{
					successCallback(false);
				}
				return;
			}

			StartDungeonRequest request = new StartDungeonRequest();
			request.function = "DungeonService.StartDungeon";
			request.dungeonDefId = (int)dungeonId;
			request.foundNaturally = foundNaturally;

			ServerManager.SendRequest(request, (string json) =>
			{
				StartDungeonResponse response = JsonUtility.FromJson<StartDungeonResponse>(json);
				if (response.success)
				{
					dungeonData.freePlayTimestampUnix = response.freePlayTimestampUnix;

					if (successCallback != null)
					{
						successCallback(true);

						MetricManager.SubmitModeStart("Dungeon");
						MetricManager.Submit(MetricType.DungeonStarted, "Type", dungeonId.ToString());
					}
				}
				else
				{
					if (successCallback != null)
					{
						successCallback(false);
					}
				}

			});
		}

		public static void SpeedUpDungeonCooldown(System.Action<bool> onSuccess)
		{
			// Gems are updated only when the server says a speed-up was bought; the callback gets
			// the server's success flag either way.
			SpeedUpUnlockDungeonRequest request = new SpeedUpUnlockDungeonRequest();
			request.function = "DungeonService.SpeedUpUnlocking";

			ServerManager.SendRequest(request, (string json) =>
			{
				SpeedUpUnlockDungeonResponse response = JsonUtility.FromJson<SpeedUpUnlockDungeonResponse>(json);
				if (response.success)
				{
					if (response.purchasedSpeedUp)
					{
						SetGemsFromServer(response.newGemBalance);
					}
					dungeonData.freePlayTimestampUnix = response.openedAfterUnixTimestamp;
				}
				if(onSuccess != null)
				{
					onSuccess(response.success);
				}
			});
		}

		public static void EndDungeon(DungeonId dungeonId, bool completed = false)
		{
			// Returns early while an earlier end request is in flight, for an unknown dungeon, or
			// outside a dungeon. Input is disabled and the in-flight flag set before the player
			// stops walking; the request is sent only from the StopWalking callback, with a 1
			// second stop when alive and 0 when dead.
			DungeonDef dungeonDef = DefManager.GetDungeonDef(dungeonId);

			if (EndDungeonRequest.inRequest || dungeonDef == null || !Game.InDungeon)
			{
				return;
			}

			ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.AbilityButtons |
												ScreenHUD.HUDElementType.ItemButtons |
												ScreenHUD.HUDElementType.HpContainer |
												ScreenHUD.HUDElementType.ApContainer |
												ScreenHUD.HUDElementType.SuperContainer |
												ScreenHUD.HUDElementType.ToolContainer |
												ScreenHUD.HUDElementType.MainTopElements |
												ScreenHUD.HUDElementType.MainTimeContainer |
												ScreenHUD.HUDElementType.ChestDistanceBarContainer |
												ScreenHUD.HUDElementType.CollectablesContainer);
			Game.playerCanUseInput = false;
			EndDungeonRequest.inRequest = true;

			Game.player.StopWalking(Game.player.IsAlive() ? 1f : 0f, delegate()
			{
				EndDungeonRequest request = new EndDungeonRequest();
				request.function = "DungeonService.EndDungeon";
				request.dungeonDefId = (int)dungeonId;
					// Seconds become whole milliseconds by truncation: 83.4567 s sends 83456.
					request.runTimeInMiliseconds = (int)(Game.currentDungeon.currentDungeonTime * 1000f);
				request.completed = completed;

				ServerManager.SendRequest(request, delegate(string json)
				{
					EndDungeonResponse response = JsonUtility.FromJson<EndDungeonResponse>(json);
					if (response.success)
					{
						// Any value other than -1 delays the wipe, even 0, which the record check
						// below ignores.
						bool hasNewFastestTime = response.fastestTimeMiliseconds != -1;

						// if dungeon is complete - the finishTime gets robbed by server - don't show new record
						// if the player didn't have a previous time don't show new record
						if (Game.player.IsAlive() && response.fastestTimeMiliseconds != -1 && response.fastestTimeMiliseconds != 0)
						{
							dungeonData.SetNewFastestTime(dungeonId, response.fastestTimeMiliseconds);
						}

						dungeonData.SetCompletedTimes(response);

						// Runs started from the dungeon screen end the session; runs entered any
						// other way resume walking when the player is alive.
						if (Game.currentStartGameParams.entryPoint == StartGameEntryPoint.DungeonScreen)
						{
							if (Game.player.IsAlive())
							{
								Game.StartCR(Game.player.DungeonVictoryCR());

								float endDungeonDelay = hasNewFastestTime ? DUNGEON_NEW_FAST_TIME_WAIT : 0f;
								ScreenHUD.instance.SetCircleColor(Color.white);
								Game.StartCR(ScreenHUD.instance.CircleWipeHalfCR(delegate ()
								{
									Game.EndGame(BattleSessionEndType.DungeonComplete, false, UISubType.ScreenDungeonComplete);
								}, false), null, endDungeonDelay);
							}
							else
							{
								Game.StartCR(ScreenHUD.instance.CircleWipeHalfCR(delegate ()
								{
									Game.EndGame(BattleSessionEndType.Death);
								}, true));
							}
						}
						else
						{
							if (Game.player.IsAlive())
							{
								Game.playerCanUseInput = true;
								Game.player.ContinueWalking();
								Game.player.PlayCheerAnimation();
								Game.currentDungeon = null;
							}
							else
							{
								Game.StartCR(ScreenHUD.instance.CircleWipeHalfCR(delegate ()
								{
									Game.EndGame(BattleSessionEndType.Death);
								}, true));
							}
						}
					}
					else
					{
						// On failure the player gets input back and keeps walking, as in the alive
						// case.
						Game.playerCanUseInput = true;
						Game.player.ContinueWalking();
						Game.currentDungeon = null;
					}

					// These last steps run on success and failure alike: the in-flight flag drops,
					// and the PowerLevel status effect is removed before attributes are
					// recomputed.
					EndDungeonRequest.inRequest = false;

					Game.player.RemoveStatusEffectType(StatusEffectType.PowerLevel);
					Game.player.RefreshAttributes();

				});

			});
		}

		public static IEnumerator VictoryFanfareCR(float playOtherMusicTime = 0f, MusicType otherMusic = MusicType.NONE)
		{
			// Waits for the length PlaySound returns for the fanfare effect, then starts the
			// fanfare music; a positive playOtherMusicTime then schedules otherMusic after that
			// many seconds.
			yield return new WaitForSeconds(Audio.PlaySound(SoundFXType.BattleVictoryFanfare));
			Audio.PlayMusic(MusicType.VictoryFanfare, false, -1f, true, 1f, false);

			if (playOtherMusicTime > 0f)
			{
				Game.DelayedFunction(delegate ()
				{
					Audio.PlayMusic(otherMusic, true, -1f, true, 1f, false);
				}, playOtherMusicTime);
			}
		}

		public static void DiscoverMinigame(int miniGameId, System.Action<bool> successCallback)
		{
			// Works like DiscoverDungeon. The returned minigame inst is initialised and flagged
			// new before it is stored, and free-play charges come from the response.
			if (minigameData.HasDiscoveredMinigame(miniGameId))
			{
				if (successCallback != null)
				{
					successCallback(true);
				}
				return;
			}

			DiscoveredMinigameRequest request = new DiscoveredMinigameRequest();
			request.function = "MinigameService.DiscoveredMinigame";
			request.minigameDefId = miniGameId;

			ServerManager.SendRequest(request, (string json) =>
			{
				DiscoveredMinigameResponse response = JsonUtility.FromJson<DiscoveredMinigameResponse>(json);
				if (response.success)
				{
					// Init the minigame inst because JSON doesn't know how to handle inits with references
					response.minigameInst.Init();

					// Set new and add minigame inst
					response.minigameInst.isNew = true;
					minigameData.AddMinigameInst(response.minigameInst);

					// Update total state
					minigameData.freePlayCharges = response.freePlayCharges;

					if (successCallback != null)
					{
						successCallback(true);
					}
				}
				else
				{
					if (successCallback != null)
					{
						successCallback(false);
					}
				}

			});
		}

		public static void StartMinigame(int miniGameId, System.Action<bool> successCallback, bool paid = false, int amountSpent = 0)
		{
			// Input is turned off before anything else and this method turns it back on on no
			// path. On success the free-play timestamp, bonus plays and charges are copied from
			// the server; metrics go out only when a callback was given.
			Game.playerCanUseInput = false;
			if (!minigameData.HasDiscoveredMinigame(miniGameId))
			{
				if (successCallback != null)
				{
					successCallback(false);
				}
				return;
			}

			// Fetched before the request so the response handler can submit its metrics.
			MinigameDef def = DefManager.GetMiniGameDef(miniGameId);

			StartMinigameRequest request = new StartMinigameRequest();
			request.function = "MinigameService.StartMinigame";
			request.minigameDefId = miniGameId;

			ServerManager.SendRequest(request, (string json) =>
			{
				StartMinigameResponse response = JsonUtility.FromJson<StartMinigameResponse>(json);
				if (response.success)
				{
					minigameData.freePlayTimestampUnix = response.freePlayTimestampUnix;
					minigameData.bonusPlayCount = response.bonusPlayCount;
					minigameData.freePlayCharges = response.freePlayCharges;
					if (successCallback != null)
					{
						successCallback(true);

						MetricManager.SubmitMiniGamePlay(def, paid, amountSpent);
						string modeId = def.type.ToString();
						MetricManager.SubmitModeStart(modeId);
					}
				}
				else
				{
					if (successCallback != null)
					{
						successCallback(false);
					}
				}

			});
		}

		public static void EndMinigame(int miniGameId, int score, System.Action<bool> successCallback)
		{
			// On success the claimed prizes are updated and the rewards handled first; the
			// callback fires only after Game.HandleRewards finishes.
			EndMinigameRequest request = new EndMinigameRequest();
			request.function = "MinigameService.EndMinigame";
			request.minigameDefId = miniGameId;
			request.score = score;

			ServerManager.SendRequest(request, (string json) =>
			{
				EndMinigameResponse response = JsonUtility.FromJson<EndMinigameResponse>(json);
				if (response.success)
				{
					minigameData.UpdateClaimedPrizes(response.prizeResetTimestampUnix, response.minigameDefId, response.claimedPrizeIds, response.oneTimePrizeInsts);
					Game.HandleRewards(response.rewardData, null, null, delegate()
					{
						if (successCallback != null)
						{
							successCallback(true);
						}
					});
				}
				else if (successCallback != null)
				{
					successCallback(false);
				}
			});
		}

		public static void SpeedUpMinigameCooldown(System.Action<bool> onSuccess)
		{
			// Same pattern as SpeedUpDungeonCooldown, but the minigame free-play charges are
			// refreshed from the response.
			SpeedUpUnlockMinigameRequest request = new SpeedUpUnlockMinigameRequest();
			request.function = "MinigameService.SpeedUpUnlocking";

			ServerManager.SendRequest(request, (string json) =>
			{
				SpeedUpUnlockMinigameResponse response = JsonUtility.FromJson<SpeedUpUnlockMinigameResponse>(json);
				if (response.success)
				{
					if (response.purchasedSpeedUp)
					{
						SetGemsFromServer(response.newGemBalance);
					}
					minigameData.freePlayCharges = response.freePlayCharges;
				}
				if (onSuccess != null)
				{
					onSuccess(response.success);
				}
			});
		}

		#region PurchaseData
		private static void SetPurchaseData(PurchaseData[] purchases)
		{
			// Keyed by identifier. A null array leaves an empty dictionary, and a repeated
			// identifier makes Dictionary.Add throw.
			_purchaseDataByIdentifier = new Dictionary<string, PurchaseData>();
			if (purchases != null)
			{
				for (int i = 0; i < purchases.Length; ++i)
				{
					PurchaseData purchase = purchases[i];
					_purchaseDataByIdentifier.Add(purchase.identifier, purchase);
				}
			}

		}

		public static PurchaseData GetPurchaseDataForIdentifier(string identifier)
		{
			if (_purchaseDataByIdentifier.ContainsKey(identifier))
			{
				return _purchaseDataByIdentifier[identifier];
			}
			return null;
		}

		public static void UpdatePurchaseData(PurchaseData purchaseData)
		{
			// Replaces any record with the same identifier.
			if (_purchaseDataByIdentifier.ContainsKey(purchaseData.identifier))
			{
				_purchaseDataByIdentifier.Remove(purchaseData.identifier);
			}
			_purchaseDataByIdentifier.Add(purchaseData.identifier, purchaseData);
		}

		public static int GetTotalDollarsSpent()
		{
			// Each stored record adds the totalDollars of a gem bundle def if one matches its
			// identifier, else of a bundle def, else nothing; gem bundles are checked first.
			int result = 0;
			List<PurchaseData> pdList = new List<PurchaseData>(_purchaseDataByIdentifier.Values);
			for (int i = 0; i < pdList.Count; ++i)
			{
				PurchaseData purchaseData = pdList[i];
				IAPShopGemBundleDef gemBundleDef = DefManager.GetIAPShopGemBundle(purchaseData.identifier);
				if (gemBundleDef != null)
				{
					result += gemBundleDef.totalDollars;
					continue;
				}
				IAPShopBundleDef bundleDef = DefManager.GetIAPShopBundle(purchaseData.identifier);
				if (bundleDef != null)
				{
					result += bundleDef.totalDollars;
					continue;
				}
			}
			return result;
		}
		#endregion

		#region Chests

		private static void SetChestInstances(ChestInst[] chests)
		{
			// Each chest is initialised before it is stored; a null array leaves no chests.
			_chestsByInstId = new Dictionary<long, ChestInst>();
			if(chests != null)
			{
				for (int i = 0; i < chests.Length; ++i)
				{
					ChestInst chest = chests[i];
					chest.Initialize();
					_chestsByInstId.Add(chest.id, chest);
				}
			}
		}

		public static void AddChestInstance(ChestInst chest)
		{
			// Unlike SetChestInstances this does not call Initialize, and a duplicate id makes
			// Dictionary.Add throw.
			_chestsByInstId.Add(chest.id, chest);
		}

		public static void DeleteChestInstance(long chestId)
		{
			if (_chestsByInstId.ContainsKey(chestId))
			{
				_chestsByInstId.Remove(chestId);
			}
		}

		public static ChestInst GetChestInst(long id)
		{
			ChestInst toReturn = null;
			_chestsByInstId.TryGetValue(id, out toReturn);
			return toReturn;
		}

		public static List<ChestInst> GetAllChests()
		{
			return new List<ChestInst>(_chestsByInstId.Values);
		}

		public static int GetChestCount()
		{
			return _chestsByInstId.Count;
		}

		public static bool HasChestUnlocking()
		{
			List<ChestInst> chestList = GetAllChests();

			for(int i = 0; i < chestList.Count; ++i)
			{
				ChestInst chest = chestList[i];
				if(chest.CurrentState == ChestState.Unlocking)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Chest Distance
		private static void SetChestEventInstances(ChestDistanceEventInst[] chestEvents, ProgressChestInst[] progressChests, MysteryChestInst[] mysteryChests)
		{
			// Rebuilds the distance-event, progress-chest and mystery-chest dictionaries, each
			// left empty when its array is null, and clears the pending mystery-chest markers.
			_chestEventInsts = new Dictionary<int, ChestDistanceEventInst>();
			if(chestEvents != null)
			{
				for(int i = 0; i < chestEvents.Length; ++i)
				{
					ChestDistanceEventInst chestEvent = chestEvents[i];
					_chestEventInsts.Add(chestEvent.eventId, chestEvent);
				}
			}

			_progressChestInsts = new Dictionary<long, ProgressChestInst>();
			if(progressChests != null)
			{
				for (int i = 0; i < progressChests.Length; ++i)
				{
					ProgressChestInst progressChest = progressChests[i];
					AddProgressChest(progressChest);
				}
			}

			_mysteryChestInsts = new Dictionary<long, MysteryChestInst>();
			if (mysteryChests != null)
			{
				for (int i = 0; i < mysteryChests.Length; ++i)
				{
					MysteryChestInst mysteryChest = mysteryChests[i];
					AddMysteryChest(mysteryChest);
				}
			}

			_pendingMysteryChests = new Dictionary<MysteryChestType, bool>();
		}

		public static List<ProgressChestInst> GetAllProgressChests()
		{
			return new List<ProgressChestInst>(_progressChestInsts.Values);
		}

		public static ProgressChestInst GetProgressChest(long id)
		{
			ProgressChestInst toReturn = null;
			_progressChestInsts.TryGetValue(id, out toReturn);
			return toReturn;
		}

		public static void AddProgressChest(ProgressChestInst progressChest)
		{
			// A progress chest id already held is ignored.
			if(!_progressChestInsts.ContainsKey(progressChest.id))
			{
				_progressChestInsts.Add(progressChest.id, progressChest);
			}
		}

		public static void RemoveProgressChest(ProgressChestInst progressChest)
		{
			if (_progressChestInsts.ContainsKey(progressChest.id))
			{
				_progressChestInsts.Remove(progressChest.id);
			}
		}




		public static List<MysteryChestInst> GetAllMysteryChests()
		{
			return new List<MysteryChestInst>(_mysteryChestInsts.Values);
		}

		public static bool HasPendingMysteryChestOfType(MysteryChestType type)
		{
			// True if a pending marker exists for the type, or if any held mystery chest has that
			// type.
			if (_pendingMysteryChests.ContainsKey(type))
			{
				return true;
			}
			foreach(MysteryChestInst chestInst in _mysteryChestInsts.Values)
			{
				if(chestInst.chestType == type)
				{
					return true;
				}
			}
			return false;
		}

		public static MysteryChestInst GetMysteryChest(long id)
		{
			MysteryChestInst toReturn = null;
			_mysteryChestInsts.TryGetValue(id, out toReturn);
			return toReturn;
		}

		public static void MarkPendingMysteryChest(MysteryChestType type)
		{
			// Indexer assignment, so marking the same type twice has no extra effect.
			_pendingMysteryChests[type] = true;
		}

		public static void RemovePendingMysteryChest(MysteryChestType type)
		{
			if (_pendingMysteryChests.ContainsKey(type))
			{
				_pendingMysteryChests.Remove(type);
			}
		}

		public static void AddMysteryChest(MysteryChestInst mysteryChest)
		{
			// Initialises the chest, then adds it; a duplicate id makes Dictionary.Add throw.
			mysteryChest.Initialize();
			_mysteryChestInsts.Add(mysteryChest.id, mysteryChest);
		}

		public static void RemoveMysteryChest(MysteryChestInst mysteryChest)
		{
			if (_mysteryChestInsts.ContainsKey(mysteryChest.id))
			{
				_mysteryChestInsts.Remove(mysteryChest.id);
			}
		}



		public static ChestDistanceEventInst GetChestDistanceEvent(int eventId)
		{
			ChestDistanceEventInst toReturn = null;
			_chestEventInsts.TryGetValue(eventId, out toReturn);
			return toReturn;
		}

		public static ChestDistanceEventInst GetCurrentChestDistanceEvent()
		{
			// Gets or creates the inst for DefManager's current event. A new inst gets an end
			// time, and a default event past its end time with no current reward is reset to level
			// 0 and progress 0 with a new end time. Default events end resetHours from now, so 24
			// hours adds 86,400 seconds; other events use the def's fixed end time in Unix seconds
			// and are never reset here.
			ChestDistanceEventDef eventDef = DefManager.GetCurrentChestEventDef();
			ChestDistanceEventInst toReturn = GetChestDistanceEvent(eventDef.id);
			bool setup = false;
			if (toReturn == null)
			{
				setup = true;
				toReturn = new ChestDistanceEventInst()
				{
					eventId = eventDef.id,
					level = 0,
					progress = 0f,
					endTimeUnix = 0
				};
				_chestEventInsts.Add(toReturn.eventId, toReturn);
			}

			bool reset = toReturn.Def.isDefault && ServerManager.CurrentUnixTime >= toReturn.endTimeUnix && toReturn.CurrentReward == null;
			if (setup || reset)
			{
				int endUnixTime = 0;
				if (eventDef.isDefault)
				{
					endUnixTime = ServerManager.CurrentUnixTime + (eventDef.resetHours * 60 * 60);
				}
				else
				{
					System.DateTime endDateTime = eventDef.endTime.ToDateTime;
					endUnixTime = (int)(endDateTime - TT_StringExtension.EpochTime).TotalSeconds;
				}
				toReturn.endTimeUnix = endUnixTime;

				if (reset)
				{
					toReturn.level = 0;
					toReturn.progress = 0f;
				}
			}

			return toReturn;
		}
		#endregion

		#region Dailies
		public static int GetTotalQuestsCompleted()
		{
			return QuestManager.GetNumberOfQuestsCompleted();
		}

		public static int GetTotalJobsCompleted()
		{
			return 0;
		}
		#endregion
		#region Actie Effects
		public static List<IActiveEffect> GetActiveEffects()
		{
			// Collects unexpired blessings, unexpired guild powerups when in a guild, and, per
			// status effect type, the effect with the longest currentDuration (ties keep the
			// first) when its def is shown in the UI.
			List<IActiveEffect> toReturn = new List<IActiveEffect>();
			
			/////////
			// Blessings
			/////////
			for (int i = 0; i < _blessings.Count; ++i)
			{
				BlessingInst blessing = _blessings[i];
				if(!blessing.IsActiveEffectExpired())
				{
					toReturn.Add(blessing);
				}
			}
			
			/////////
			// GuildPowerups
			/////////
			if(IsInGuild())
			{
				for (int i = 0; i < _guildData.activePowerups.Length; ++i)
				{
					GuildPowerupInst powerup = _guildData.activePowerups[i];
					if(!powerup.IsActiveEffectExpired())
					{
						toReturn.Add(powerup);
					}
				}
			}

			/////////
			// StatusEffects
			/////////
			Dictionary<StatusEffectType, List<StatusEffect>> effectsByEffectType = Game.player.GetAllStatusEffects();
			// Each type in this range is read through the indexer, so the dictionary from
			// GetAllStatusEffects must hold a list for every one of them or this throws.
			for (int i = 0; i < 116; ++i)
			{
				StatusEffectType curType = (StatusEffectType)i;
				List<StatusEffect> curTypeEffects = effectsByEffectType[curType];
				StatusEffect curHighestEffect = null;
				for (int j = 0; j < curTypeEffects.Count; ++j)
				{
					StatusEffect curEffect = curTypeEffects[j];
					if(curHighestEffect == null)
					{
						curHighestEffect = curEffect;
					}
					if(curEffect.currentDuration > curHighestEffect.currentDuration)
					{
						curHighestEffect = curEffect;
					}
				}
				if(curHighestEffect != null && curHighestEffect.def.showInUi)
				{
					toReturn.Add(curHighestEffect);
				}
			}
			return toReturn;
		}
		#endregion

		#region Favourites
		public static ItemDef GetFavouriteItem()
		{
			// Null when there is no item usage data; GetFavouriteAbility and GetFavouriteWeapon
			// follow the same pattern.
			ItemDef toReturn = null;
			UsageData favourite = _favouriteData.GetMostUsedDataForType(UsageType.Items);
			if (favourite != null)
			{
				toReturn = DefManager.GetItemDef(favourite.defId);
			}
			return toReturn;
		}

		public static AbilityDef GetFavouriteAbility()
		{
			AbilityDef toReturn = null;
			UsageData favourite = _favouriteData.GetMostUsedDataForType(UsageType.Abilities);
			if (favourite != null)
			{
				toReturn = DefManager.GetAbilityDef(favourite.defId);
			}
			return toReturn;
		}

		public static GearDef GetFavouriteWeapon()
		{
			GearDef toReturn = null;
			UsageData favourite = _favouriteData.GetMostUsedDataForType(UsageType.Weapons);
			if (favourite != null)
			{
				toReturn = DefManager.GetGearDef(favourite.defId);
			}
			return toReturn;
		}

		public static void IncreaseUsageCount(UsageType type, int defId, int count = 1)
		{
			_favouriteData.AddUsage(type, defId, count);
		}

		public static void SaveFavouriteData()
		{
			// Writes the local favourites file only when something changed, clearing the dirty
			// flag before the save.
			if (_favouriteData.isDirty)
			{
				_favouriteData.isDirty = false;
				Game.SaveDataFile<FavouriteData>(Game.GetFavouriteDataFilename(), _favouriteData);
			}
		}
		#endregion

		public static void UpdateOverallLeaderboardRank(LeaderboardType type, int defId, LeaderboardEntryData data)
		{
			// For fishing, defId chooses the target: 0 or above updates one nook, a negative id
			// updates the overall fishing rank. Unknown types are ignored.
			switch (type)
			{
				case LeaderboardType.Minigame:
					minigameData.UpdateOverallLeaderboardRank(defId, data);
					break;
				case LeaderboardType.Dungeon:
					dungeonData.UpdateOverallLeaderboardRank(defId, data);
					break;
				case LeaderboardType.Distance:
					UpdateDistanceLeaderboardRank(data);
					break;
				case LeaderboardType.Fishing:
					if (defId >= 0)
					{
						FishingManager.anglerData.UpdateOverallLeaderboardRankForNook(defId, data);
					}
					else
					{
						FishingManager.anglerData.UpdateOverallLeaderboardRankForAll(data);
					}
					break;
				default:
					break;
			}
		}



		public static int distanceRank;
		public static int prevDistanceRank;
		public static int furthestDistance;
		/// <summary>
		/// Cleared by UpdateDistanceLeaderboardRank when the server score equals furthestDistance.
		/// </summary>
		public static bool betterLocalDistance;

		public static void UpdateDistanceLeaderboardRank(LeaderboardEntryData data)
		{
			// Copies rank and previous rank; furthestDistance itself is not changed here.
			distanceRank = data.rank;
			prevDistanceRank = data.prevRank;
			if(data.score == furthestDistance)
			{
				betterLocalDistance = false;
			}
		}

		#region Returns
		public static RewardData pendingReturnRewardData;
		#endregion

		#region BabySmith
		private static void SetForgeInstances(BlacksmithForgeInst[] forges)
		{
			// Keyed by blacksmith def id with indexer assignment, so a later forge for the same
			// blacksmith replaces an earlier one.
			_forgesByBlacksmithId = new Dictionary<int, BlacksmithForgeInst>();
			if (forges != null)
			{
				for (int i = 0; i < forges.Length; ++i)
				{
					BlacksmithForgeInst forge = forges[i];
					_forgesByBlacksmithId[forge.blacksmithDefId] = forge;
				}
			}
		}

		public static BlacksmithForgeInst GetForgeForBlacksmith(int defId)
		{
			BlacksmithForgeInst toReturn = null;
			_forgesByBlacksmithId.TryGetValue(defId, out toReturn);
			return toReturn;
		}

		public static void AddForgeInst(BlacksmithForgeInst inst)
		{
			_forgesByBlacksmithId[inst.blacksmithDefId] = inst;
		}

		public static void RemoveForgeInst(BlacksmithForgeInst inst)
		{
			if (_forgesByBlacksmithId.ContainsKey(inst.blacksmithDefId))
			{
				_forgesByBlacksmithId.Remove(inst.blacksmithDefId);
			}
		}
		#endregion

		#region Non-Public Static Variables

		private static bool _showingNotInGuildPopup = false;

		#endregion

		#region Player Identifiers
		private static int _playerId;
		private static int _registerUnixTimestamp;
		#endregion

		#region Mail

		private static List<MailInstance> _mailbox;

		#endregion

		#region Currency

		private static long _gold;
		private static long _gems;

		#endregion

		#region Inventory Info

		private static int _gearInventoryRows;
		#endregion

		#region Guild
		private static GuildApplicantData _pendingApplicationData;
		private static GuildData _pendingApplicationGuildData;
		private static GuildData _guildData;
		private static GuildMemberData _guildMemberData;
		private static GuildInitialMessageData _guildInitialMessages;
		/// <summary>
		/// Used as a set of claimed event ids; every stored value is true.
		/// </summary>
		private static Dictionary<long, bool> _guildClaimedEventBonuses;
		#endregion

		#region Blessings
		private static List<BlessingInst> _blessings;
		/// <summary>
		/// Unix time of the earliest unexpired blessing expiry, float.MaxValue when there is none;
		/// compared against ServerManager.CurrentUnixTime.
		/// </summary>
		private static double _nextBlessingExpiry = 0;
		#endregion

		#region Display Variables
		/// <summary>
		/// Shared by reference with this player's guild member entries after RefreshDisplayData.
		/// </summary>
		public static PlayerDisplayData displayData;
		#endregion

		#region Character Class Instances
		/// <summary>
		/// Keyed with CharacterClassComparer; holds one instance per class.
		/// </summary>
		private static Dictionary<CharacterClass, CharacterClassInst> _classInstances;
		private static CharacterClass _currentClass;
		#endregion

		#region Gear Instances
		private static Dictionary<long, GearInstance> _gearInstances;
		private static GearInstance _unarmedGearInst;
		#endregion

		#region Item Instances
		/// <summary>
		/// One stack per item def id, not one entry per instance.
		/// </summary>
		private static Dictionary<int, ItemInst> _itemInstances;
		#endregion

		#region Player Perk Instances
		private static Dictionary<int, PlayerPerkInst> _playerPerkInstances;
		#endregion

		#region Tool Instances
		/// <summary>
		/// One tool per tool def id.
		/// </summary>
		private static Dictionary<int, ToolInst> _toolInstances;
		#endregion

		public static MonsterMastery monsterMastery;
		public static PlayerAchievements playerAchievements;
		public static KeyItems keyItems;
		public static Emberprint emberPrint;
		public static PlayerBanners playerBanners;

		public static AreaData areaData;

		public static MinigameData minigameData;

		public static DungeonData dungeonData;

		public static SocialMediaData[] socialMediaData;

		public static AdBonusData adBonusData;

		private static Dictionary<string, PurchaseData> _purchaseDataByIdentifier;

		//Chest
		private static Dictionary<long, ChestInst> _chestsByInstId;

		//Chest Distance
		private static Dictionary<int, ChestDistanceEventInst> _chestEventInsts;
		private static Dictionary<long, ProgressChestInst> _progressChestInsts;
		public static MysteryChestsDropData mysteryChestDropData;

		//Mystery Chests
		private static Dictionary<long, MysteryChestInst> _mysteryChestInsts;
		/// <summary>
		/// Set of types marked pending; HasPendingMysteryChestOfType checks it alongside the held
		/// chests.
		/// </summary>
		private static Dictionary<MysteryChestType, bool> _pendingMysteryChests;

		// Baby Smith
		private static Dictionary<int, BlacksmithForgeInst> _forgesByBlacksmithId;

		private static FavouriteData _favouriteData;

		public static RydianInstData rydianData;
		public static int[] availableRydianNodeDefIds;

		public static NPCTracking npcStateData;
	}
}
