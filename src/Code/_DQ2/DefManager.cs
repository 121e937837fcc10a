/*
 * Turns JSON text, supplied by the caller in a dictionary keyed by resource name, into static
 * lookup tables of game definitions, and serves them through static getters. LoadAllDefs stores
 * that dictionary and then runs each loader in turn. Each loader pulls one entry through
 * LoadDataFile and either keeps the whole deserialized file object to delegate lookups to, or
 * copies its arrays into dictionaries keyed by id, often split into enabled and disabled sets. All
 * state is shared static fields, and most getters assume LoadAllDefs has already run. Merchant,
 * rush and chest lookups instead load themselves on demand from the last stored dictionary.
 * Monster reward and level-difference helpers combine the loaded values with the current player's
 * state read from Game.player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL;
using CALNEVEL.Utils;
using Random = UnityEngine.Random;

namespace CALNEVEL
{
    /// <summary>
    /// Every member is static, so there is one shared copy of all loaded definitions per process.
    /// Each table stays null until its loader runs, except the few fields given initializers below.
    /// </summary>
    public class DefManager
    {
        // XML
        public const string ABILITY_DEF_RESOURCE_FILENAME = "AbilityDefs";
        /// <summary>
        /// These constants are dictionary keys looked up in the filename-to-JSON map passed to
        /// LoadAllDefs, not paths on disk, so each one must match a key the caller supplies.
        /// </summary>
        public const string ABILITY_LEVEL_DEF_RESOURCE_FILENAME = "AbilityLevelDefs";
        public const string CHARACTER_CLASS_DEF_RESOURCE_FILENAME = "CharacterClassDefs";
        public const string CHARACTER_LEVEL_DEF_RESOURCE_FILENAME = "CharacterLevelDefs";
        public const string GEAR_DEF_RESOURCE_FILENAME = "GearDefs";
        public const string GEAR_PERK_DEF_RESOURCE_FILENAME = "GearPerkDefs";
        public const string GEAR_VALUES_RESOURCE_FILENAME = "GlobalGearValues";
        public const string ITEM_DEF_RESOURCE_FILENAME = "ItemDefs";
        public const string MONSTER_GLOBAL_VALUES_RESOURCE_FILENAME = "MonsterGlobalValues";
        public const string PLAYER_PERK_DEF_RESOURCE_FILENAME = "PlayerPerkDefs";
        public const string SKILL_DEF_RESOURCE_FILENAME = "SkillDefs";
        public const string SKILL_TREE_DEF_RESOURCE_FILENAME = "SkillTreeDefs";
        public const string STATUS_EFFECTS_DEF_RESOURCE_FILENAME = "StatusEffectDefs";
        public const string STORE_ITEM_DEF_RESOURCE_FILENAME = "StoreItemDefs";
        public const string TOOL_DEFS_RESOURCE_FILENAME = "ToolDefs";
        public const string ACHIEVE_DEFS_RESOURCE_FILENAME = "AchieveDefs";
        public const string KEYITEM_DEFS_RESOURCE_FILENAME = "KeyItemDefs";
        public const string GLOBAL_PLAYER_DATA_RESOURCE_FILENAME = "GlobalPlayerData";
        public const string GUILD_DATA_RESOURCE_FILENAME = "GuildData";
        public const string MERCHANT_DEFS_RESOURCE_FILENAME = "MerchantDefs";
        public const string MAIL_DEFS_RESOURCE_FILENAME = "MailDefs";
        public const string BLESSING_DEFS_RESOURCE_FILENAME = "BlessingDefs";
        public const string IAP_SHOP_DEFS_RESOURCE_FILENAME = "IAPShopDefs";
        public const string MINIGAME_DEFS_RESOURCE_FILENAME = "MinigameDefs";
        public const string DUNGEON_DEFS_RESOURCE_FILENAME = "DungeonDefs";
        public const string RUSH_DEFS_RESOURCE_FILENAME = "RushDefs";
        public const string FISHING_DEFS_RESOURCE_FILENAME = "FishingDefs";
        public const string CHEST_DEFS_RESOURCE_FILENAME = "ChestDefs";
        public const string QUEST_DEFS_RESOURCE_FILENAME = "QuestDefs";
        public const string RYDIAN_DEFS_RESOURCE_FILENAME = "RydianDefs";
        public const string BLACKSMITH_DEFS_RESOURCE_FILENAME = "BlacksmithDefs";
        public const string NEWS_DEF_RESOURCE_FILENAME = "NewsDefs";

        /// <summary>
        /// The results of these two files are stored on Game static fields rather than on fields of
        /// this class.
        /// </summary>
        public const string EMBERPRINT_BONUS_FILENAME = "EmberprintBonusDefs";
        public const string BONUS_EVENTS_FILENAME = "BonusEventDefs";

        /// <summary>
        /// The whole deserialized ability file is kept public. The two dictionaries hold its
        /// entries split by the disabled flag, so GetAbilityDef returns null for an id that is
        /// disabled.
        /// </summary>
        public static AbilityDefDataFile abilityDataFile;
        private static Dictionary<int, AbilityDef> _abilityDefs;
        private static Dictionary<int, AbilityDef> _disabledAbilities;
        /// <summary>
        /// Keyed by the integer value of each entry's classDefId, which is why GetAbilitiesForClass
        /// casts its CharacterClass argument to int.
        /// </summary>
        private static Dictionary<int, ClassAbilitiesDef> _classAbilities;

        /// <summary>
        /// The enabled class table uses CharacterClassComparer, while the disabled table uses the
        /// default comparer. Both are rebuilt on every load.
        /// </summary>
        private static Dictionary<CharacterClass, CharacterClassDef> _classDefs;
        private static Dictionary<CharacterClass, CharacterClassDef> _disabledClassDefs;
        private static Dictionary<int, CharacterLevelDef> _levelDefs;

        private static Dictionary<int, GearDef> _gearDefs;
        private static Dictionary<int, GearPerkDef> _gearPerkDefs;
        private static GlobalGearValues _gearValues;
        private static Dictionary<int, GearSetDef> _gearSetDefs;
        /// <summary>
        /// PopulateGearSubtypeToEquipAttributesMap replaces this dictionary with a new one built
        /// with the default comparer, so the comparer given here only applies until the first load.
        /// </summary>
        private static Dictionary<GearSubtype, Attrib> _gearSubtypeToEquipAttributeMap = new Dictionary<GearSubtype, Attrib>(new GearSubtypeComparer());

        public static ItemDefDataFile itemDefDataFile;
        private static Dictionary<int, ItemDef> _itemDefs;
        private static Dictionary<int, ItemDef> _disabledItemDefs;

        /// <summary>
        /// These public tables are recreated by LoadAchieveDefs and LoadKeyItemDefs. Code holding
        /// an earlier reference keeps the old contents after a forced reload.
        /// </summary>
        public static Dictionary<int, PlayerAchievementDef> disabledAchievementDefs;
        public static Dictionary<int, KeyItemDef> disabledKeyItemDefs;
        public static Dictionary<int, PlayerPerkDef> disabledPlayerPerkDefs;
        public static Dictionary<int, PlayerAchievementDef> achievementDefs;
        public static List<PlayerAchievementDef> achievementDefList;
        public static Dictionary<int, WalletDef> walletDefsLookup;
        public static Dictionary<int, KeyItemDef> keyItemDefs;
        public static Dictionary<KeyItemCategory, List<KeyItemDef>> keyItemCategories;

        public static Dictionary<int, MerchantShopDef> merchantDefs;
        public static MerchantShopFile merchantDefFile;

        public static GlobalPlayerDataFile globalPlayerDataFile;

        /// <summary>
        /// Tier rewards are keyed with MonsterTierComparer. The two modifier arrays are sorted
        /// ascending by levelDifference during loading, and the GetMonster* multiplier lookups rely
        /// on that order to stop early.
        /// </summary>
        private static Dictionary<MonsterTier, MonsterTierValues> _monsterTierRewards;
        private static MonsterGoldRewardConfig _monsterGoldRewardConfig;
        private static MonsterXpRewardConfig _monsterXpRewardConfig;
        private static MonsterLevelModifiers[] _monsterPositiveLevelModifiers;
        private static MonsterLevelModifiers[] _monsterNegativeLevelModifiers;

        private static Dictionary<int, PlayerPerkDef> _playerPerkDefs;
        private static List<PlayerPerkDef> _allPlayerPerkDefs;
        /// <summary>
        /// Maps each stat to the disable flag of the first perk def in the file that names that
        /// stat, including disabled perks.
        /// </summary>
        public static Dictionary<PlayerStat, bool> disabledStats;

        private static Dictionary<int, CharacterHairDef> _characterHairDefsLookup;
        private static List<CharacterHairDef> _characterHairDefs;

        private static int _skillPointsPerLevel;
        private static int _goldToResetPerSkillPoint;
        private static Dictionary<Skill, SkillDef> _skillDefs;
        private static Dictionary<CharacterClass, SkillTreeDef> _skillTreeDefs;

        private static Dictionary<StatusEffectType, StatusEffectDef> _statusEffects;

        /// <summary>
        /// These lists are created once at type initialization and only appended to by
        /// LoadStatusEffects. A forced reload therefore adds every status effect type to them
        /// again.
        /// </summary>
        public static List<StatusEffectType> negativeStatusEffectTypes = new List<StatusEffectType>();
        public static List<StatusEffectType> positiveStatusEffectTypes = new List<StatusEffectType>();

        private static Dictionary<int, StoreItemDef> _storeItemDefs;

        public static ToolDefsDataFile toolDataFile;
        private static Dictionary<int, ToolDef> _toolDefs;
        private static Dictionary<int, ToolDef> _disabledToolDefs;
        private static Dictionary<int, ToolModDef> _toolModDefs;

        private static Dictionary<int, GearInventoryRowDef> _gearInventoryRowDefs;
        private static List<ColorDef> _hairColors;
        private static List<ColorDef> _skinColors;
        private static List<ColorDef> _favouriteColors;

        private static GuildDataFile _guildData;
        private static MailDataFile _mailData;

        private static BlessingDataFile _blessingData;
        private static Dictionary<int, BlessingDef> _blessingDefs;
        private static Dictionary<int, BlessingDef> _disabledBlessingDefs;

        public static IAPShopDataFile iapShopData;

        public static MinigameDataFile miniGameDataFile;
        public static DungeonDefsFile dungeonsDefFile;
        public static RushDefsFile rushDefFile;
        public static FishingDefsFile fishingDefFile;
        private static ChestsDataFile _chestDataFile;
        private static QuestsDataFile _questDataFile;
        public static RydianDefDataFile rydianDefFile;
        public static BlacksmithDataFile blacksmithDefFile;

        public static PlayerPerkDefDataFile playerPerkDefFile;

        /// <summary>
        /// Guards LoadAllDefs so that a second call without forceLoad does nothing. It is public
        /// and can be reset from outside.
        /// </summary>
        public static bool loadedDefs = false;

        public static NewsDataFile newsDataFile;
        /// <summary>
        /// Filled lazily by GetSortedAvailableNews and never cleared in this file, so it keeps the
        /// first result even if LoadNewsDefs runs again.
        /// </summary>
        private static List<NewsDef> _sortedNews;

        /// <summary>
        /// Holds the last dictionary passed to LoadAllDefs. The on-demand loaders (merchant, rush,
        /// chest) read from it later.
        /// </summary>
        private static Dictionary<string, string> _defsByFilename;

        /// <summary>
        /// Unlock value returned when a perk id is unknown or its rarity matches none of the
        /// handled cases.
        /// </summary>
        private const float GEAR_PERK_INVALID_XP = 1000.0f;

        // accessors
        public static int MaxLevel { get { return globalPlayerDataFile.maxLevel; } }

        /// <summary>
        /// Fills every definition table from defsByFilename. The dictionary is remembered even when
        /// loading is skipped, so a later call without forceLoad still changes what the lazy
        /// loaders read. Any loader here that gets null from LoadDataFile dereferences it and
        /// throws NullReferenceException.
        /// </summary>
        public static void LoadAllDefs(bool forceLoad = false, Dictionary<string, string> defsByFilename = null)
        {
            _defsByFilename = defsByFilename;
            if (!loadedDefs || forceLoad)
            {
                // The flag is set before any loader runs, so if a loader throws, later calls
                // without forceLoad will not retry the load.
                loadedDefs = true;

                // load vars that are not part of individual def definitions
                PopulateGearSubtypeToEquipAttributesMap();

                // load the all the defs
                LoadAbilityDefs();
                LoadCharacteClassDefs();
                LoadGearDefs();
                LoadItemDefs();
                LoadMonsterGlobalValues();
                LoadPlayerPerkDefs();
                LoadSkillDefs();
                LoadStatusEffects();
                LoadStoreItemDefs();
                LoadToolDefs();
                LoadAchieveDefs();
                LoadKeyItemDefs();
                LoadGlobalPlayerDefs();
                LoadGuildData();
                LoadMerchDefs();
                LoadMailData();
                LoadBlessingData();
                LoadIAPShopData();
                LoadMiniGameDefs();
                LoadDungeonDefs();
                LoadRushDefs();
                LoadFishingDefs();
                LoadChestDefs();
                LoadQuestDef();
                LoadRydianDef();
                // The blacksmith file is loaded inline rather than through its own loader, and
                // needs Initialize called on the deserialized object before use.
                blacksmithDefFile = LoadDataFile<BlacksmithDataFile>(BLACKSMITH_DEFS_RESOURCE_FILENAME);
                blacksmithDefFile.Initialize();

                LoadNewsDefs();

                // emberprint bonus defs
                Game.emberBonuses = LoadDataFile<EmberprintBonusDefs>(EMBERPRINT_BONUS_FILENAME);
                Game.bonusEvents = LoadDataFile<BonusEventsDataFile>(BONUS_EVENTS_FILENAME);
                Game.bonusEvents.Init();
            }
        }

        /// <summary>
        /// A fresh dictionary is built on each load, so the Add calls cannot collide with entries
        /// from a previous load. A subtype listed twice here would throw ArgumentException.
        /// </summary>
        private static void PopulateGearSubtypeToEquipAttributesMap()
        {
            _gearSubtypeToEquipAttributeMap = new Dictionary<GearSubtype, Attrib>();
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Sword, Attrib.EquipGearSwords);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Staff, Attrib.EquipGearStaff);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Axe, Attrib.EquipGearAxe);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Dagger, Attrib.EquipGearDagger);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Spear, Attrib.EquipGearSpear);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Rod, Attrib.EquipGearRod);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.LightArmor, Attrib.EquipGearLightArmor);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.MediumArmor, Attrib.EquipGearMediumArmor);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.HeavyArmor, Attrib.EquipGearHeavyArmor);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Hair, Attrib.EquipGearHair);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Helmet, Attrib.EquipGearHelmet);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Accessory, Attrib.EquipGearAccessory);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.GenericArmour, Attrib.EquipGearGenericArmour);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.GenericHelmet, Attrib.EquipGearGenericHelmet);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.GenericWeapon, Attrib.EquipGearGenericWeapon);
            _gearSubtypeToEquipAttributeMap.Add(GearSubtype.Unarmed, Attrib.EquipGearUnarmed);
        }

        /// <summary>
        /// Subtypes with no entry in the map, such as any value not listed in
        /// PopulateGearSubtypeToEquipAttributesMap, yield Attrib.None rather than throwing.
        /// </summary>
        public static Attrib GetEquipAttributeForGearSubtype(GearSubtype subtype)
        {
            if (_gearSubtypeToEquipAttributeMap.ContainsKey(subtype))
                return _gearSubtypeToEquipAttributeMap[subtype];

            return Attrib.None;
        }

        /// <summary>
        /// Returns null when no dictionary was given, when the filename is not a key, or when its
        /// JSON is null or empty. Otherwise JsonUtility.FromJson builds a new T, so T must be a
        /// type Unity's JSON serializer can populate.
        /// </summary>
        protected static T LoadDataFile<T>(string filename) where T : class
        {
            T defDataFile = null;

            string json = null;
            if (_defsByFilename != null)
            {
                _defsByFilename.TryGetValue(filename, out json);
            }

            if (!string.IsNullOrEmpty(json))
            {
                defDataFile = JsonUtility.FromJson<T>(json);
            }

            return defDataFile;
        }

        // ability XML
        private static void LoadAbilityDefs()
        {
            // Ids must be unique within the enabled set and within the disabled set, because
            // Dictionary.Add throws ArgumentException on a repeat. The same id may appear once in
            // each set.
            AbilityDefDataFile data = LoadDataFile<AbilityDefDataFile>(ABILITY_DEF_RESOURCE_FILENAME);
            abilityDataFile = data;
            _abilityDefs = new Dictionary<int, AbilityDef>();
            _disabledAbilities = new Dictionary<int, AbilityDef>();
            for (int i = 0; i < data.abilityDefs.Length; i++)
            {
                AbilityDef toAdd = data.abilityDefs[i];
                if (toAdd.disabled)
                {
                    _disabledAbilities.Add(toAdd.id, toAdd);
                }
                else
                {
                    _abilityDefs.Add(toAdd.id, toAdd);
                }
            }

            // Each class entry is initialized before it is stored, so lookups only ever see
            // initialized ClassAbilitiesDef objects.
            _classAbilities = new Dictionary<int, ClassAbilitiesDef>();
            for (int i = 0; i < data.classAbilities.Length; i++)
            {
                ClassAbilitiesDef toAdd = data.classAbilities[i];
                toAdd.Initialize();
                _classAbilities.Add((int)toAdd.classDefId, toAdd);
            }
        }

        /// <summary>
        /// Copies the enabled ability values into a new list, so callers may reorder or trim it
        /// without touching the table. The AbilityDef objects themselves are shared, and their
        /// order follows dictionary enumeration.
        /// </summary>
        public static List<AbilityDef> GetAbilityDefs()
        {
            return new List<AbilityDef>(_abilityDefs.Values);
        }

        /// <summary>
        /// Returns a copy of the class's available abilities with entries flagged disabled on the
        /// AvailableAbilityDef itself removed. It does not check _disabledAbilities. It returns
        /// null when the class has no entry, and an empty list when every entry is disabled.
        /// </summary>
        public static List<AvailableAbilityDef> GetAbilitiesForClass(CharacterClass classDefId)
        {
            ClassAbilitiesDef classAbilitiesDef;
            if (_classAbilities.TryGetValue((int)classDefId, out classAbilitiesDef))
            {
                var availableAbilities = new List<AvailableAbilityDef>(classAbilitiesDef.availableAbilities);
                // The loop walks backwards so that RemoveAt does not shift unvisited elements and
                // cause one to be skipped.
                for (int i = availableAbilities.Count - 1; i >= 0; i--)
                {
                    if (availableAbilities[i].disabled)
                    {
                        availableAbilities.RemoveAt(i);
                    }
                }
                return availableAbilities;
            }
            return null;
        }

        /// <summary>
        /// Returns null for both unknown ids and disabled ids, since disabled abilities were never
        /// put in this table. Use IsAbilityDisabled to tell the two apart.
        /// </summary>
        public static AbilityDef GetAbilityDef(int defId)
        {
            AbilityDef abilityDef;
            if (_abilityDefs.TryGetValue(defId, out abilityDef))
            {
                return abilityDef;
            }
            return null;
        }

        public static bool IsAbilityDisabled(int defId)
        {
            return _disabledAbilities.ContainsKey(defId);
        }

        /// <summary>
        /// Gives the same result as GetAbilityDefs: a new list of the enabled abilities only.
        /// </summary>
        public static List<AbilityDef> GetAllAbilityDefs()
        {
            return new List<AbilityDef>(_abilityDefs.Values);
        }

        /// <summary>
        /// Delegates to the global gear values, so it needs LoadGearDefs to have run first.
        /// </summary>
        public static bool IsAttributeStackable(Attrib toCheck)
        {
            return _gearValues.IsAttributeStackable(toCheck);
        }

        // character class XML

        private static void LoadCharacteClassDefs()
        {
            // class
            CharacterClassDefDataFile classDefData = LoadDataFile<CharacterClassDefDataFile>(CHARACTER_CLASS_DEF_RESOURCE_FILENAME);
            // Classes are split by their disabled flag. A repeated class id within either set
            // throws ArgumentException.
            _classDefs = new Dictionary<CharacterClass, CharacterClassDef>(new CharacterClassComparer());
            _disabledClassDefs = new Dictionary<CharacterClass, CharacterClassDef>();
            for (int i = 0; i < classDefData.characterClassDefs.Length; i++)
            {
                CharacterClassDef newClass = classDefData.characterClassDefs[i];
                if (newClass.disabled)
                {
                    _disabledClassDefs.Add(newClass.id, newClass);
                }
                else
                {
                    _classDefs.Add(newClass.id, newClass);
                }
            }

            // level
            CharacterLevelDefDataFile levelDefData = LoadDataFile<CharacterLevelDefDataFile>(CHARACTER_LEVEL_DEF_RESOURCE_FILENAME);
            _levelDefs = new Dictionary<int, CharacterLevelDef>();
            for (int i = 0; i < levelDefData.characterLevelDefs.Length; i++)
            {
                CharacterLevelDef newLevel = levelDefData.characterLevelDefs[i];
                // Level defs are keyed by their own level field, not by array position. Two
                // entries with the same level throw.
                _levelDefs.Add(newLevel.level, newLevel);
            }
        }

        public static bool IsCharacterClassDisabled(CharacterClass classType)
        {
            return _disabledClassDefs.ContainsKey(classType);
        }

        /// <summary>
        /// Returns null for values outside 0 to CharacterClass.Count minus 1 (for example
        /// (CharacterClass)-1), and for classes that are disabled or missing from the file.
        /// </summary>
        public static CharacterClassDef GetCharacterDefForClass(CharacterClass classType)
        {
            return (((int)classType >= 0) && ((int)classType < (int)CharacterClass.Count) && _classDefs.ContainsKey(classType)) ? _classDefs[classType] : null;
        }

        /// <summary>
        /// TryGetValue leaves def null on a miss, so an unknown level returns null.
        /// </summary>
        public static CharacterLevelDef GetLevelDef(int level)
        {
            CharacterLevelDef def;
            _levelDefs.TryGetValue(level, out def);
            return def;
        }

        // gear XML
        private static void LoadGearDefs()
        {
            // The global gear values are initialized before anything else in gear loading, and the
            // stackability and attack-time getters read from them.
            _gearValues = LoadDataFile<GlobalGearValues>(GEAR_VALUES_RESOURCE_FILENAME);
            _gearValues.Initialize();

            // One file supplies both the gear array and the gear set array. Ids must be unique
            // within each array.
            GearDefDataFile gearData = LoadDataFile<GearDefDataFile>(GEAR_DEF_RESOURCE_FILENAME);

            // gear
            _gearDefs = new Dictionary<int, GearDef>();
            for (int i = 0; i < gearData.gearDefs.Length; i++)
            {
                GearDef toAdd = gearData.gearDefs[i];
                _gearDefs.Add(toAdd.id, toAdd);
            }

            // gear sets
            _gearSetDefs = new Dictionary<int, GearSetDef>();
            for (int i = 0; i < gearData.gearSetDefs.Length; i++)
            {
                GearSetDef toAdd = gearData.gearSetDefs[i];
                _gearSetDefs.Add(toAdd.id, toAdd);
            }

            // gear perks
            GearPerkDefDataFile gearPerkData = LoadDataFile<GearPerkDefDataFile>(GEAR_PERK_DEF_RESOURCE_FILENAME);
            _gearPerkDefs = new Dictionary<int, GearPerkDef>();
            for (int i = 0; i < gearPerkData.gearPerkDefs.Length; i++)
            {
                GearPerkDef toAdd = gearPerkData.gearPerkDefs[i];
                _gearPerkDefs.Add(toAdd.id, toAdd);
            }
        }

        /// <summary>
        /// Returns null when no set has this id.
        /// </summary>
        public static GearSetDef GetGearSetDef(int defId)
        {
            if (_gearSetDefs.ContainsKey(defId))
            {
                return _gearSetDefs[defId];
            }
            return null;
        }

        public static int GetGearDefCount()
        {
            return _gearDefs.Count;
        }

        /// <summary>
        /// Returns a new list of all gear defs in dictionary enumeration order. The defs themselves
        /// are shared.
        /// </summary>
        public static List<GearDef> GetAllGearDefs()
        {
            return new List<GearDef>(_gearDefs.Values);
        }

        public static GearDef GetGearDef(int defId)
        {
            GearDef gearDef;
            if (_gearDefs.TryGetValue(defId, out gearDef))
            {
                return gearDef;
            }
            return null;
        }

        public static GlobalGearValues GetGlobalGearValues()
        {
            return _gearValues;
        }

        public static float GetMinimumAttackTime()
        {
            return _gearValues.minWeaponAttackTime;
        }

        /// <summary>
        /// Reads the hair list built in LoadGlobalPlayerDefs, so it needs that loader to have run.
        /// It keeps, in file order, only the styles whose mustBuy is false.
        /// </summary>
        public static List<CharacterHairDef> GetFreeHairDefs()
        {
            var freeHairDefs = new List<CharacterHairDef>();
            for (int i = 0; i < _characterHairDefs.Count; i++)
            {
                CharacterHairDef characterHairDef = _characterHairDefs[i];
                if (!characterHairDef.mustBuy)
                {
                    freeHairDefs.Add(characterHairDef);
                }
            }
            return freeHairDefs;
        }

        public static GearPerkDef GetGearPerkDef(int gearPerkId)
        {
            GearPerkDef gearPerkDef;
            if (_gearPerkDefs.TryGetValue(gearPerkId, out gearPerkDef))
            {
                return gearPerkDef;
            }
            return null;
        }

        /// <summary>
        /// Finds the perk, fetches the tier unlock values for its unlockType from the global gear
        /// values, then picks the value for its rarity. For example, a Rare perk returns RareValue
        /// for its unlock type. An unknown id or an unhandled rarity returns 1000.
        /// </summary>
        public static float GetGearPerkUnlockValue(int gearPerkId)
        {
            GearPerkDef gearPerkDef = GetGearPerkDef(gearPerkId);
            if (gearPerkDef == null)
            {
                return GEAR_PERK_INVALID_XP;
            }

            GearPerkTierUnlockValues unlockValues = _gearValues.GetGearPerkUnlockValues(gearPerkDef.unlockType);
            switch (gearPerkDef.rarity)
            {
                case Rarity.Basic: return unlockValues.BasicValue;
                case Rarity.Magical: return unlockValues.MagicValue;
                case Rarity.Rare: return unlockValues.RareValue;
                case Rarity.Mythic: return unlockValues.MythicValue;
                case Rarity.Legendary: return unlockValues.LegendaryValue;
            }
            return GEAR_PERK_INVALID_XP;
        }

        // item XML
        private static void LoadItemDefs()
        {
            // Items are split by their disabled flag into two tables. A repeated id within either
            // table throws ArgumentException.
            itemDefDataFile = LoadDataFile<ItemDefDataFile>(ITEM_DEF_RESOURCE_FILENAME);
            _itemDefs = new Dictionary<int, ItemDef>();
            _disabledItemDefs = new Dictionary<int, ItemDef>();
            for (int i = 0; i < itemDefDataFile.itemDefs.Length; i++)
            {
                ItemDef toAdd = itemDefDataFile.itemDefs[i];
                if(toAdd.disabled)
                {
                    _disabledItemDefs.Add(toAdd.id, toAdd);
                }
                else
                {
                    _itemDefs.Add(toAdd.id, toAdd);
                }
            }
        }

        public static bool IsItemDisabled(int id)
        {
            return _disabledItemDefs.ContainsKey(id);
        }

        /// <summary>
        /// Returns null for unknown and for disabled item ids alike.
        /// </summary>
        public static ItemDef GetItemDef(int defId)
        {
            ItemDef itemDef;
            if (_itemDefs.TryGetValue(defId, out itemDef))
            {
                return itemDef;
            }
            return null;
        }

        public static List<ItemDef> GetAllItemDefs()
        {
            return new List<ItemDef>(_itemDefs.Values);
        }

        // Monsters XML
        private static void LoadMonsterGlobalValues()
        {
            // Tier values are keyed by tier, and a repeated tier throws. The XP and gold configs
            // are kept as given.
            MonstersGlobalDataFile globalData = LoadDataFile<MonstersGlobalDataFile>(MONSTER_GLOBAL_VALUES_RESOURCE_FILENAME);

            _monsterTierRewards = new Dictionary<MonsterTier, MonsterTierValues>(new MonsterTierComparer());
            for (int i = 0; i < globalData.tierValues.Length; i++)
            {
                MonsterTierValues tierValue = globalData.tierValues[i];
                _monsterTierRewards.Add(tierValue.tier, tierValue);
            }

            _monsterXpRewardConfig = globalData.xpRewardConfig;
            _monsterGoldRewardConfig = globalData.goldRewardConfig;

            // Sorts the deserialized arrays in place, ascending by levelDifference, using the
            // subtraction of the two ints as the comparison. The modifier lookups below depend on
            // this order.
            System.Array.Sort<MonsterLevelModifiers>(
                globalData.positiveLevelModifiers,
                delegate(MonsterLevelModifiers a, MonsterLevelModifiers b)
                {
                    return a.levelDifference - b.levelDifference;
                }
            );
            _monsterPositiveLevelModifiers = globalData.positiveLevelModifiers;

            System.Array.Sort<MonsterLevelModifiers>(
                globalData.negativeLevelModifiers,
                delegate(MonsterLevelModifiers a, MonsterLevelModifiers b)
                {
                    return a.levelDifference - b.levelDifference;
                }
            );
            _monsterNegativeLevelModifiers = globalData.negativeLevelModifiers;
        }

        public static MonsterTierValues GetMonsterValuesForTier(MonsterTier tier)
        {
            MonsterTierValues monsterTierValues;
            if (_monsterTierRewards.TryGetValue(tier, out monsterTierValues))
            {
                return monsterTierValues;
            }
            return null;
        }

        /// <summary>
        /// Chance is tier goldChance times (1 + GoldDropChanceInc / 100); for example 0.5 with
        /// attribute 20 gives 0.6. If the roll passes, gold is max(1, (int)((baseGold + level ×
        /// levelMod) × (1 + offset))). A failed roll returns 0. An unknown tier makes the tier
        /// lookup return null, which is then dereferenced.
        /// </summary>
        public static int GetMonsterGoldReward(MonsterTier tier, int level)
        {
            MonsterTierValues monsterTierValues = GetMonsterValuesForTier(tier);

            int goldReward = 0;

            float chanceToDropGold = monsterTierValues.goldChance;
            float goldChanceBonus = 1 + ((float)Game.player.GetAttributeValue(Attrib.GoldDropChanceInc) / 100f);
            chanceToDropGold *= goldChanceBonus;

            if (Utils.Random.PassesRandomRoll(chanceToDropGold))
            {
                // The offset is uniform in ±randomFactor. For example, baseGold 10, level 5,
                // levelMod 2 and offset 0.1 give (10 + 10) × 1.1 = 22. The int cast truncates
                // toward zero, and the floor of 1 applies after that.
                float randomOffset = Random.Range(-_monsterGoldRewardConfig.randomFactor, _monsterGoldRewardConfig.randomFactor);
                float levelBasedBonus = (level * _monsterGoldRewardConfig.levelMod);
                goldReward = Mathf.Max(1, (int)((monsterTierValues.baseGold + levelBasedBonus) * (1 + randomOffset)));
            }

            return goldReward;
        }

        /// <summary>
        /// XP is (baseXp + level × levelMod) scaled by a factor that depends on how far the
        /// monster's level is above or below the player's. The result is returned unrounded as a
        /// float.
        /// </summary>
        public static float GetMonsterXpReward(MonsterTier tier, int level)
        {
            MonsterTierValues monsterTierValues = GetMonsterValuesForTier(tier);

            int levelDiff = level - Game.player.GetLevel();
            float levelBasedBonus = level * _monsterXpRewardConfig.levelMod;

            float baseXp = monsterTierValues.baseXp + levelBasedBonus;

            float bonusPercent = 1;
            // With baseXp 50, level 12 and levelMod 1, the base is 62. A player at level 10 gives
            // a diff of 2; with levelPlusBonus 0.1 and a max of 0.5 the factor is 1.2, giving
            // 74.4. A diff of 0 leaves the factor at 1.
            if (levelDiff > 0)
            {
                bonusPercent = 1 + Mathf.Min(_monsterXpRewardConfig.levelPlusBonusMax, (_monsterXpRewardConfig.levelPlusBonus * levelDiff));
            }
            else if (levelDiff < 0)
            {
                // Penalties are capped too. A diff of −8 with levelMinusBonus 0.1 and a max of 0.5
                // gives min(0.5, 0.8) = 0.5, so the factor is 0.5 and XP is halved.
                bonusPercent =
                    1 - Mathf.Min(_monsterXpRewardConfig.levelMinusBonusMax, _monsterXpRewardConfig.levelMinusBonus * Mathf.Abs(levelDiff));
            }

            float xpReward = baseXp * bonusPercent;

            return xpReward;
        }

        /// <summary>
        /// Returns the first settings entry whose areaId equals the argument. If none matches, it
        /// falls back to the shared fallback object. When globalPlayerDataFile is null the search
        /// is skipped, and the fallback line then dereferences null and throws.
        /// </summary>
        public static EmberprintSettingsDef GetEmberprintSettings(int areaId)
        {
            EmberprintSettingsDef settings = null;

            if (globalPlayerDataFile != null && !globalPlayerDataFile.emberprintSettings.IsNullOrEmpty())
            {
                for (int i = 0; i < globalPlayerDataFile.emberprintSettings.Length; i++)
                {
                    EmberprintSettingsDef potentialSettings = globalPlayerDataFile.emberprintSettings[i];
                    if (potentialSettings != null && (int)potentialSettings.areaId == areaId)
                    {
                        settings = potentialSettings;
                        break;
                    }
                }
            }

            // Fallback
            if (settings == null)
            {
                // The fallback is one shared instance whose areaId is overwritten on every
                // fallback. Every area without its own settings receives the same object, and a
                // held reference will show whichever area asked most recently.
                settings = globalPlayerDataFile.fallbackEmberprintSettings;
                settings.areaId = (Areas)areaId;
            }

            return settings;
        }

        /// <summary>
        /// Zero and positive diffs use the positive table; negative diffs use the negative table
        /// searched by absolute value. It walks the sorted thresholds and keeps the last one not
        /// above |diff|. With thresholds 0, 3, 6 mapped to 1.0, 1.2, 1.5, a diff of 4 gives 1.2.
        /// </summary>
        public static float GetMonsterDamageMultiplier(int levelDiff)
        {
            MonsterLevelModifiers[] modifiers = levelDiff >= 0 ? _monsterPositiveLevelModifiers : _monsterNegativeLevelModifiers;

            int absLevelDiff = Mathf.Abs(levelDiff);

            float modifier = 0;
            for (int i = 0; i < modifiers.Length; i++)
            {
                MonsterLevelModifiers modifierConfig = modifiers[i];
                if (absLevelDiff < modifierConfig.levelDifference) break;

                modifier = modifierConfig.enemyDamageMultiplier;
            }
            // The result is 0 when the table is empty or when |diff| is below its first threshold.
            // Callers that multiply by this value get zero in that case.
            return modifier;
        }

        /// <summary>
        /// Same threshold walk as GetMonsterDamageMultiplier, but it returns
        /// slowdownTickMultiplier. A diff of 7 with thresholds 0, 3, 6 takes the entry at 6.
        /// </summary>
        public static float GetMonsterSlowdownTickMultiplier(int levelDiff)
        {
            MonsterLevelModifiers[] modifiers = levelDiff >= 0 ? _monsterPositiveLevelModifiers : _monsterNegativeLevelModifiers;

            int absLevelDiff = Mathf.Abs(levelDiff);

            float modifier = 0;
            for (int i = 0; i < modifiers.Length; i++)
            {
                MonsterLevelModifiers modifierConfig = modifiers[i];
                if (absLevelDiff < modifierConfig.levelDifference) break;

                modifier = modifierConfig.slowdownTickMultiplier;
            }
            return modifier;
        }

        /// <summary>
        /// Same threshold walk, returning slowdownMultiplier. An empty table or a diff below the
        /// first threshold gives 0.
        /// </summary>
        public static float GetMonsterSlowdownMultiplier(int levelDiff)
        {
            MonsterLevelModifiers[] modifiers = levelDiff >= 0 ? _monsterPositiveLevelModifiers : _monsterNegativeLevelModifiers;

            int absLevelDiff = Mathf.Abs(levelDiff);

            float modifier = 0;
            for (int i = 0; i < modifiers.Length; i++)
            {
                MonsterLevelModifiers modifierConfig = modifiers[i];
                if (absLevelDiff < modifierConfig.levelDifference) break;

                modifier = modifierConfig.slowdownMultiplier;
            }
            return modifier;
        }

        /// <summary>
        /// Same threshold walk, returning playerDamageReductionMultiplier from the table chosen by
        /// the sign of levelDiff.
        /// </summary>
        public static float GetMonsterDamageReduction(int levelDiff)
        {
            MonsterLevelModifiers[] modifiers = levelDiff >= 0 ? _monsterPositiveLevelModifiers : _monsterNegativeLevelModifiers;

            int absLevelDiff = Mathf.Abs(levelDiff);

            float modifier = 0;
            for (int i = 0; i < modifiers.Length; i++)
            {
                MonsterLevelModifiers modifierConfig = modifiers[i];
                if (absLevelDiff < modifierConfig.levelDifference) break;

                modifier = modifierConfig.playerDamageReductionMultiplier;
            }
            return modifier;
        }

        /// <summary>
        /// Same threshold walk, returning lootDropMultiplier. Because the loop stops at the first
        /// threshold above |diff|, it relies on the ascending sort done during loading.
        /// </summary>
        public static float GetMonsterLootIncrementModifier(int levelDiff)
        {
            MonsterLevelModifiers[] modifiers = levelDiff >= 0 ? _monsterPositiveLevelModifiers : _monsterNegativeLevelModifiers;

            int absLevelDiff = Mathf.Abs(levelDiff);

            float modifier = 0;
            for (int i = 0; i < modifiers.Length; i++)
            {
                MonsterLevelModifiers modifierConfig = modifiers[i];
                if (absLevelDiff < modifierConfig.levelDifference) break;

                modifier = modifierConfig.lootDropMultiplier;
            }
            return modifier;
        }

        /// <summary>
        /// Perks use a field named disable, not disabled. Enabled perks go into both the id table
        /// and the ordered list, and disabled ones go into the public disabled table. A repeated id
        /// within either table throws.
        /// </summary>
        private static void LoadPlayerPerkDefs()
        {
            playerPerkDefFile = LoadDataFile<PlayerPerkDefDataFile>(PLAYER_PERK_DEF_RESOURCE_FILENAME);

            disabledPlayerPerkDefs = new Dictionary<int, PlayerPerkDef>();
            _playerPerkDefs = new Dictionary<int, PlayerPerkDef>();
            _allPlayerPerkDefs = new List<PlayerPerkDef>();

            disabledStats = new Dictionary<PlayerStat, bool>();

            for (int i = 0; i < playerPerkDefFile.perkDefs.Length; i++)
            {
                PlayerPerkDef toAdd = playerPerkDefFile.perkDefs[i];
                if (!toAdd.disable)
                {
                    _playerPerkDefs.Add(toAdd.id, toAdd);
                    _allPlayerPerkDefs.Add(toAdd);
                }
                else
                {
                    disabledPlayerPerkDefs.Add(toAdd.id, toAdd);
                }
                // Only the first perk seen for each stat sets that stat's flag. For example, if a
                // disabled perk precedes an enabled perk for the same stat, the stat stays marked
                // true.
                if (!disabledStats.ContainsKey(toAdd.stat))
                {
                    disabledStats.Add(toAdd.stat,toAdd.disable);
                }
            }

        }

        public static bool IsPlayerPerkDisabled(int defId)
        {
            return disabledPlayerPerkDefs.ContainsKey(defId);
        }

        public static PlayerPerkDef GetPlayerPerkDef(int defId)
        {
            PlayerPerkDef playerPerkDef;
            if (_playerPerkDefs.TryGetValue(defId, out playerPerkDef))
            {
                return playerPerkDef;
            }
            return null;
        }

        public static List<PlayerPerkDef> GetAllPlayerPerkDefs()
        {
            // Returns the internal list itself rather than a copy, so changes made by a caller
            // alter the table every later caller sees.
            return _allPlayerPerkDefs;
        }

        // skill XML
        private static void LoadSkillDefs()
        {
            // Skill ids are cast to the Skill enum for the key, with SkillComparer. The two
            // per-level values are read from the same file after the loop.
            SkillDefDataFile skillData = LoadDataFile<SkillDefDataFile>(SKILL_DEF_RESOURCE_FILENAME);
            _skillDefs = new Dictionary<Skill, SkillDef>(new SkillComparer());
            for (int i = 0; i < skillData.skillDefs.Length; i++)
            {
                SkillDef toAdd = skillData.skillDefs[i];
                _skillDefs.Add((Skill)toAdd.id, toAdd);
            }
            _skillPointsPerLevel = skillData.skillPointsPerLevel;
            _goldToResetPerSkillPoint = skillData.goldToResetPerSkillPoint;

            SkillTreeDefDataFile skillTreeData = LoadDataFile<SkillTreeDefDataFile>(SKILL_TREE_DEF_RESOURCE_FILENAME);
            _skillTreeDefs = new Dictionary<CharacterClass, SkillTreeDef>(new CharacterClassComparer());
            for (int i = 0; i < skillTreeData.skillTreeDefs.Length; i++)
            {
                SkillTreeDef toAdd = skillTreeData.skillTreeDefs[i];
                // The class key is taken from classDefId before Initialize runs, so Initialize
                // cannot change which class the tree is stored under.
                CharacterClass characterClass = (CharacterClass)toAdd.classDefId;
                toAdd.Initialize();
                _skillTreeDefs.Add(characterClass, toAdd);
            }
        }

        public static int SkillPointsPerLevel { get { return _skillPointsPerLevel; } }

        public static int GoldResetCostPerSkillPoint { get { return _goldToResetPerSkillPoint; } }

        public static SkillDef GetSkillDef(Skill skill)
        {
            SkillDef skillDef;
            if (_skillDefs.TryGetValue(skill, out skillDef))
            {
                return skillDef;
            }
            return null;
        }

        public static SkillTreeDef GetSkillTree(CharacterClass characterClass)
        {
            SkillTreeDef skillTreeDef;
            if (_skillTreeDefs.TryGetValue(characterClass, out skillTreeDef))
            {
                return skillTreeDef;
            }
            return null;
        }

        // status effect XML
        private static void LoadStatusEffects()
        {
            // Each effect is appended to the negative or positive list according to isPositive
            // before being added to the table. A repeated type therefore reaches the list and then
            // throws on the dictionary Add.
            StatusEffectDataFile statusEffectData = LoadDataFile<StatusEffectDataFile>(STATUS_EFFECTS_DEF_RESOURCE_FILENAME);

            _statusEffects = new Dictionary<StatusEffectType, StatusEffectDef>(new StatusEffectTypeComparer());
            for (int i = 0; i < statusEffectData.statusEffectDefs.Length; i++)
            {
                StatusEffectDef toAdd = statusEffectData.statusEffectDefs[i];

                if (!toAdd.isPositive)
                {
                    negativeStatusEffectTypes.Add(toAdd.type);
                }
                else
                {
                    positiveStatusEffectTypes.Add(toAdd.type);
                }

                _statusEffects.Add(toAdd.type, toAdd);
            }
        }

        public static StatusEffectDef GetStatusEffect(StatusEffectType type)
        {
            StatusEffectDef statusEffectDef;
            if (_statusEffects.TryGetValue(type, out statusEffectDef))
            {
                return statusEffectDef;
            }
            return null;
        }

        // Achieve Def XML

        private static void LoadAchieveDefs()
        {
            // Unlike most loaders, a repeated achievement id is logged and skipped instead of
            // throwing, so the first entry with that id is kept.
            PlayerAchievementFile achieveDefData = LoadDataFile<PlayerAchievementFile>(ACHIEVE_DEFS_RESOURCE_FILENAME);

            achievementDefs = new Dictionary<int, PlayerAchievementDef>();
            disabledAchievementDefs = new Dictionary<int, PlayerAchievementDef>();
            achievementDefList = new List<PlayerAchievementDef>();

            for (int i = 0; i < achieveDefData.defs.Length; i++)
            {
                PlayerAchievementDef toAdd = achieveDefData.defs[i];
                if (toAdd.disable)
                {
                    if (!disabledAchievementDefs.ContainsKey(toAdd.id))
                    {
                        disabledAchievementDefs.Add(toAdd.id, toAdd);
                    }
                    else
                    {
                        FFLogger.Log("trying to land an achievement Def more than once. Check ids!");
                    }
                }
                else
                {
                    if (!achievementDefs.ContainsKey(toAdd.id))
                    {
                        achievementDefs.Add(toAdd.id, toAdd);
                        // The list keeps enabled achievements in file order, alongside the id
                        // table, for callers that need ordering.
                        achievementDefList.Add(toAdd);
                    }
                    else
                    {
                        FFLogger.Log("trying to land an achievement Def more than once. Check ids!");
                    }
                }
            }
        }

        public static bool IsAchieveDefDisabled(int id)
        {
            return disabledAchievementDefs.ContainsKey(id);
        }

        /// <summary>
        /// Logs and returns null when the id is not an enabled achievement, which includes disabled
        /// ones.
        /// </summary>
        public static PlayerAchievementDef GetAchieveDef(int id)
        {
            PlayerAchievementDef achieveDef;
            if (!achievementDefs.TryGetValue(id, out achieveDef))
            {
                FFLogger.Log("could not find achieveDef. ID: " + id);
            }
            return achieveDef;

        }

        // key item XML

        private static void LoadKeyItemDefs()
        {
            // Enabled key items are stored by id, logging and skipping a repeated id. Disabled
            // items use Add directly, so a repeated disabled id throws.
            KeyItemFile playerConfigData = LoadDataFile<KeyItemFile>(KEYITEM_DEFS_RESOURCE_FILENAME);

            keyItemDefs = new Dictionary<int, KeyItemDef>();
            walletDefsLookup = new Dictionary<int, WalletDef>();
            disabledKeyItemDefs = new Dictionary<int, KeyItemDef>();
            keyItemCategories = new Dictionary<KeyItemCategory, List<KeyItemDef>>();

            for (int i = 0; i < playerConfigData.defs.Length; i++)
            {
                KeyItemDef toAdd = playerConfigData.defs[i];
                if (!toAdd.disable)
                {
                    if (!keyItemDefs.ContainsKey(toAdd.id))
                    {
                        keyItemDefs.Add(toAdd.id, toAdd);
                    }
                    else
                    {
                        FFLogger.Log("trying to land a key item Def more than once. Check ids!");
                    }

                    // The category append sits outside the duplicate check, so an enabled item
                    // whose id repeats is still added to its category list. Items with category
                    // None are left out of every list.
                    if (toAdd.category != KeyItemCategory.None)
                    {
                        if (!keyItemCategories.ContainsKey(toAdd.category))
                        {
                            keyItemCategories.Add(toAdd.category, new List<KeyItemDef>());
                        }
                        keyItemCategories[toAdd.category].Add(toAdd);
                    }
                }
                else
                {
                    disabledKeyItemDefs.Add(toAdd.id, toAdd);
                }
            }

            // Wallet defs are keyed by their keyItemId, not by an id of their own, so GetWalletDef
            // takes a key item id. A repeated key item id throws.
            for (int i = 0; i < playerConfigData.walletDefs.Length; i++)
            {
                WalletDef toAdd = playerConfigData.walletDefs[i];
                walletDefsLookup.Add(toAdd.keyItemId, toAdd);
            }

            // Sorts each category list with KeyItemDef.SortKeyItemsByCategory. Only categories
            // whose integer value lies from 0 up to NumCategoriesIncludingForOrdering minus 1 are
            // visited, so any category outside that range keeps file order.
            for (int i = 0; i < (int)KeyItemCategory.NumCategoriesIncludingForOrdering; i++)
            {
                List<KeyItemDef> value;
                if (keyItemCategories.TryGetValue((KeyItemCategory)i, out value))
                {
                    value.Sort(KeyItemDef.SortKeyItemsByCategory);
                }
            }
        }

        /// <summary>
        /// Logs and returns null for an unknown or disabled key item id.
        /// </summary>
        public static KeyItemDef GetKeyItemDef(int id)
        {
            KeyItemDef keyItemDef;
            if (!keyItemDefs.TryGetValue(id, out keyItemDef))
            {
                FFLogger.Log("could not find key item item def. ID: " + id);
            }
            return keyItemDef;

        }

        /// <summary>
        /// The argument is a key item id, matching how walletDefsLookup is keyed. A miss logs and
        /// returns null.
        /// </summary>
        public static WalletDef GetWalletDef(int id)
        {
            WalletDef keyItemDef;
            if (!walletDefsLookup.TryGetValue(id, out keyItemDef))
            {
                FFLogger.Log("could not find key item item def. ID: " + id);
            }
            return keyItemDef;

        }

        public static bool IsKeyItemDisabled(int id)
        {
            return disabledKeyItemDefs.ContainsKey(id);
        }

        // store item XML
        private static void LoadStoreItemDefs()
        {
            // Store items have no disabled split. Every entry is stored, and a repeated id throws.
            StoreItemsDataFile storeItemData = LoadDataFile<StoreItemsDataFile>(STORE_ITEM_DEF_RESOURCE_FILENAME);
            _storeItemDefs = new Dictionary<int, StoreItemDef>();
            for (int i = 0; i < storeItemData.storeItemDefs.Length; i++)
            {
                StoreItemDef toAdd = storeItemData.storeItemDefs[i];
                _storeItemDefs.Add(toAdd.id, toAdd);
            }
        }

        public static List<StoreItemDef> GetAllStoreItems()
        {
            return new List<StoreItemDef>(_storeItemDefs.Values);
        }

        /// <summary>
        /// Public and also called lazily from GetMerchDef. The table is created before the file is
        /// read. A repeated id is logged, then the following Add throws ArgumentException and ends
        /// the load.
        /// </summary>
        public static void LoadMerchDefs()
        {
            merchantDefs = new Dictionary<int, MerchantShopDef>();
            merchantDefFile = LoadDataFile<MerchantShopFile>(MERCHANT_DEFS_RESOURCE_FILENAME);

            for (int i = 0; i < merchantDefFile.defs.Length; i++)
            {
                MerchantShopDef toAdd = merchantDefFile.defs[i];
                if (merchantDefs.ContainsKey(toAdd.id))
                {
                    FFLogger.Log("Trying to add merch def twice. Ensure id uniqueness.");
                }
                merchantDefs.Add(toAdd.id, toAdd);
            }
        }
        /// <summary>
        /// Loads merchants on first use if the table is still null, using the dictionary last
        /// passed to LoadAllDefs. An unknown id is logged and returns null.
        /// </summary>
        public static MerchantShopDef GetMerchDef(int id)
        {
            if (merchantDefs == null)
            {
                LoadMerchDefs();
            }
            MerchantShopDef merchDef;
            if (!merchantDefs.TryGetValue(id, out merchDef))
            {
                FFLogger.Log("could not find merchDef. ID: " + id);
            }
            return merchDef;

        }

        // tool XML
        private static void LoadToolDefs()
        {
            // Initialize runs on every tool before it is split by the disabled flag, so disabled
            // tools are initialized too.
            ToolDefsDataFile toolDefsDataFile = LoadDataFile<ToolDefsDataFile>(TOOL_DEFS_RESOURCE_FILENAME);
            toolDataFile = toolDefsDataFile;

            _toolDefs = new Dictionary<int, ToolDef>();
            _disabledToolDefs = new Dictionary<int, ToolDef>();
            for (int i = 0; i < toolDefsDataFile.toolDefs.Length; i++)
            {
                ToolDef toAdd = toolDefsDataFile.toolDefs[i];
                toAdd.Initialize();

                if (toAdd.disabled)
                {
                    _disabledToolDefs.Add(toAdd.id, toAdd);
                }
                else
                {
                    _toolDefs.Add(toAdd.id, toAdd);
                }
            }

            // Mods from the five typed arrays are merged into one table keyed by id. An id
            // repeated across arrays is logged as an error and the first one seen is kept, which
            // makes the array order below matter.
            _toolModDefs = new Dictionary<int, ToolModDef>();
            PopulateToolModDefMap(toolDefsDataFile.ancientUrnMods);
            PopulateToolModDefMap(toolDefsDataFile.arcaneSpellbookMods);
            PopulateToolModDefMap(toolDefsDataFile.boomerangMods);
            PopulateToolModDefMap(toolDefsDataFile.magicBowMods);
            PopulateToolModDefMap(toolDefsDataFile.megaHammerMods);
        }

        public static bool IsToolDisabled(int defId)
        {
            return _disabledToolDefs.ContainsKey(defId);
        }

        /// <summary>
        /// Returns null when the id is unknown, and also when the stored mod is not a T, because
        /// the as cast yields null instead of throwing.
        /// </summary>
        public static T GetToolModDef<T>(int defId) where T : ToolModDef
        {
            ToolModDef toolModDef;
            _toolModDefs.TryGetValue(defId, out toolModDef);
            return toolModDef as T;
        }

        /// <summary>
        /// The type parameter lets each typed mod array be passed directly. Entries are stored as
        /// the ToolModDef base type.
        /// </summary>
        private static void PopulateToolModDefMap<T>(T[] list) where T : ToolModDef
        {
            for (int i = 0; i < list.Length; i++)
            {
                T toAdd = list[i];
                if (!_toolModDefs.ContainsKey(toAdd.id))
                {
                    _toolModDefs.Add(toAdd.id, toAdd);
                }
                else
                {
                    FFLogger.LogError("Trying to add a tool def with a duplicate id: " + toAdd.id + ".");
                }
            }
        }

        public static ToolDef GetToolDef(int id)
        {
            ToolDef toolDef;
            if (_toolDefs.TryGetValue(id, out toolDef))
                return toolDef;
            return null;
        }

        /// <summary>
        /// Scans enabled tools in dictionary order and returns the first whose modificationDefIds
        /// values include the mod's def id. It returns null when no enabled tool lists it,
        /// including when only a disabled tool does.
        /// </summary>
        public static ToolDef GetToolDefFromToolMod(ToolModInst toolModInst)
        {
            ToolDef toolDef = null;
            foreach (var kp in _toolDefs)
            {
                if (kp.Value.modificationDefIds.ContainsValue(toolModInst.Def.id))
                    return kp.Value;
            }
            return toolDef;
        }

        // Global_Player XML
        private static void LoadGlobalPlayerDefs()
        {
            // Inventory row defs are keyed by their 0-based position in the array, so
            // GetGearInventoryRowDef(0) is the first row in the file.
            globalPlayerDataFile = LoadDataFile<GlobalPlayerDataFile>(GLOBAL_PLAYER_DATA_RESOURCE_FILENAME);

            _gearInventoryRowDefs = new Dictionary<int, GearInventoryRowDef>();
            for (int i = 0; i < globalPlayerDataFile.gearInventoryRows.Length; i++)
            {
                GearInventoryRowDef def = globalPlayerDataFile.gearInventoryRows[i];
                _gearInventoryRowDefs.Add(i, def);
            }

            // The color arrays are copied into new lists once per load. The getters below return
            // these lists directly, so a caller's edits are shared.
            _hairColors = new List<ColorDef>(globalPlayerDataFile.hairColors);
            _skinColors = new List<ColorDef>(globalPlayerDataFile.skinColors);
            _favouriteColors = new List<ColorDef>(globalPlayerDataFile.favouriteColors);

            _characterHairDefsLookup = new Dictionary<int, CharacterHairDef>();
            _characterHairDefs = new List<CharacterHairDef>();
            for (int i = 0; i < globalPlayerDataFile.characterHairStyles.Length; i++)
            {
                CharacterHairDef def = globalPlayerDataFile.characterHairStyles[i];
                // Hair styles are stored both by id, where a repeated id throws, and in file order
                // for GetFreeHairDefs.
                _characterHairDefsLookup.Add(def.id, def);
                _characterHairDefs.Add(def);
            }
        }

        /// <summary>
        /// Returns null for a row index outside the loaded rows, including negative indexes.
        /// </summary>
        public static GearInventoryRowDef GetGearInventoryRowDef(int row)
        {
            if (_gearInventoryRowDefs.ContainsKey(row))
            {
                return _gearInventoryRowDefs[row];
            }
            return null;
        }

        /// <summary>
        /// Integer division drops any remainder; for example, a max space of 23 gives 4 rows.
        /// </summary>
        public static int GetMaxGearInventoryRows()
        {
            return PlayerManager.MaxGearInventorySpace() / 5;
        }

        /// <summary>
        /// Rounds up so a partial page still counts. For example, 10 rows with the default rowCount
        /// of 3 gives 10 / 3 ≈ 3.33, so 4 pages.
        /// </summary>
        public static int GetNumGearInventoryPages(int rowCount = 3)
        {
            int maxRows = GetMaxGearInventoryRows();
            return Mathf.CeilToInt((float)maxRows / rowCount);
        }

        public static List<ColorDef> GetHairColors()
        {
            return _hairColors;
        }

        public static List<ColorDef> GetSkinColors()
        {
            return _skinColors;
        }
        public static List<ColorDef> GetFavouriteColors()
        {
            return _favouriteColors;
        }

        // Guild XML
        private static void LoadGuildData()
        {
            // Only the file object is kept. All guild getters below read its fields, so they need
            // this load to have run.
            _guildData = LoadDataFile<GuildDataFile>(GUILD_DATA_RESOURCE_FILENAME);
        }

        public static int GetGuildUpgradeGemCostPerInterval()
        {
            return _guildData.upgradeCostGemsPerInterval;
        }

        public static int GetGuildUpgradeIntervalInMinutes()
        {
            return _guildData.upgradeIntervalInMinutes;
        }

        public static int GetGuildMaxNameLength()
        {
            return _guildData.maxNameLength;
        }

        public static int GetGuildMaxDescriptionLength()
        {
            return _guildData.maxDescriptionLength;
        }

        public static int GetGuildChatMaxMessageLength()
        {
            return _guildData.maxChatMessageLength;
        }

        public static int GetGuildMaxClientMessageCount()
        {
            return _guildData.maxClientMessageCount;
        }

        public static int GetGuildChatSpamMessageCount()
        {
            return _guildData.chatSpamMessageCount;
        }

        public static int GetGuildChatSpamMessageTime()
        {
            return _guildData.chatSpamMessageTime;
        }

        public static int GetGuildChatSpamBanTime()
        {
            return _guildData.chatSpamBanTime;
        }

        public static int GetGuildMessageRefreshTime()
        {
            return _guildData.messageRefreshTime;
        }

        public static int GetGuildInitialChatMessageCount()
        {
            return _guildData.initialChatMessageCount;
        }

        public static int GetCreateGuildGoldCost()
        {
            return _guildData.createGuildGoldCost;
        }

        public static int GetGuildRequiredKeyItemId()
        {
            return _guildData.requiredKeyItemId;
        }

        /// <summary>
        /// Level lookup is left to the guild data file's own GetLevelDef.
        /// </summary>
        public static GuildLevelDef GetGuildLevelDef(int level)
        {
            return _guildData.GetLevelDef(level);
        }

        /// <summary>
        /// Reads the level of the last array entry, so it is the maximum only if the levels are
        /// stored in ascending order. An empty levels array throws IndexOutOfRangeException.
        /// </summary>
        public static int GetGuildMaxLevel()
        {
            return _guildData.levels[_guildData.levels.Length - 1].level;
        }

        public static GuildBannerDef GetGuildBannerByDefId(int bannerId)
        {
            return _guildData.GetBannerDefById(bannerId);
        }

        public static GuildBannerDef[] GetGuildBanners()
        {
            return _guildData.banners;
        }

        public static GuildPowerupDef[] GetGuildPowerUps()
        {
            return _guildData.powerups;
        }

        public static GuildPowerupDef GetGuildPowerupByDefId(int powerupId)
        {
            return _guildData.GetPowerupDefById(powerupId);
        }

        public static GuildIconDef[] GetGuildIcons()
        {
            return _guildData.icons;
        }

        public static GuildIconDef GetGuildIconByDefId(int iconId)
        {
            return _guildData.GetIconDefById(iconId);
        }

        public static GuildEventDef GetGuildEventDef(GuildEventType type)
        {
            return _guildData.GetEventDef(type);
        }

        /// <summary>
        /// Copies the raids array into a new list. The RaidDef objects are shared.
        /// </summary>
        public static List<RaidDef> GetRaidDefs()
        {
            return new List<RaidDef>(_guildData.raids);
        }

        public static RaidDef GetRaidDefById(int raidId)
        {
            return _guildData.GetRaidDefById(raidId);
        }

        public static int MaxRaiders { get { return _guildData.maxRaiders; } }

        private static void LoadMailData()
        {
            // Mail getters read straight from this file object, with no enabled or disabled
            // filtering here.
            _mailData = LoadDataFile<MailDataFile>(MAIL_DEFS_RESOURCE_FILENAME);
        }

        public static MailDef GetMailDefById(int mailDefId)
        {
            return _mailData.GetMailDefById(mailDefId);
        }

        public static MailDef[] GetMailDefs()
        {
            return _mailData.mailTemplates;
        }

        public static int GetMailRetentionDays()
        {
            return _mailData.mailRetentionDays;
        }

        /// <summary>
        /// Public, and it only replaces the file object. The cached sorted list in _sortedNews is
        /// not cleared, so GetSortedAvailableNews keeps returning items from the earlier file.
        /// </summary>
        public static void LoadNewsDefs()
        {
            newsDataFile = LoadDataFile<NewsDataFile>(NEWS_DEF_RESOURCE_FILENAME);
        }

        /// <summary>
        /// Built once on the first call: it keeps the templates whose Available() is true and sorts
        /// them with NewsDataFile.SortNewsByDate. Later calls return the same list, so availability
        /// is evaluated only at that first call.
        /// </summary>
        public static List<NewsDef> GetSortedAvailableNews()
        {
            if (_sortedNews == null)
            {
                _sortedNews = new List<NewsDef>();
                for (int i = 0; i < newsDataFile.newsTemplates.Length; ++i)
                {
                    NewsDef def = newsDataFile.newsTemplates[i];
                    if (def.Available() == true)
                    {
                        _sortedNews.Add(def);
                    }
                }
                _sortedNews.Sort(NewsDataFile.SortNewsByDate);
            }
            return _sortedNews;
        }

        /// <summary>
        /// Returns true as soon as one cached available item has not been seen according to
        /// Game.localDataInstance. It returns false for an empty list.
        /// </summary>
        public static bool NewNews()
        {
            bool newNews = false;
            List<NewsDef> availableNews = GetSortedAvailableNews();
            for (int i = 0; i < availableNews.Count; ++i)
            {
                if (Game.localDataInstance.HasSeenNewsItem(availableNews[i].id) == false)
                {
                    newNews = true;
                    break;
                }
            }
            return newNews;
        }

        private static void LoadBlessingData()
        {
            // Blessings are split by their disabled flag. A repeated id within either table throws
            // ArgumentException.
            _blessingData = LoadDataFile<BlessingDataFile>(BLESSING_DEFS_RESOURCE_FILENAME);
            _blessingDefs = new Dictionary<int, BlessingDef>();
            _disabledBlessingDefs = new Dictionary<int, BlessingDef>();
            foreach (var blessing in _blessingData.blessings)
            {
                if (blessing.disabled)
                {
                    _disabledBlessingDefs.Add(blessing.id, blessing);
                }
                else
                {
                    _blessingDefs.Add(blessing.id, blessing);
                }
            }
        }

        public static bool IsBlessingDisabled(int blessingId)
        {
            return _disabledBlessingDefs.ContainsKey(blessingId);
        }

        /// <summary>
        /// Returns null for unknown and for disabled blessing ids alike.
        /// </summary>
        public static BlessingDef GetBlessingByDefId(int blessingId)
        {
            BlessingDef def = null;
            if (!_blessingDefs.TryGetValue(blessingId, out def))
            {
            }
            return def;
        }

        public static List<BlessingDef> GetBlessingDefs()
        {
            return new List<BlessingDef>(_blessingDefs.Values);
        }

        private static void LoadIAPShopData()
        {
            // Initialize runs immediately after deserialization, before any of the shop getters
            // below read iapShopData.
            iapShopData = LoadDataFile<IAPShopDataFile>(IAP_SHOP_DEFS_RESOURCE_FILENAME);
            iapShopData.Initialize();
        }

        /// <summary>
        /// Keeps enabled, non-null gold items. Items with a store identifier are included only once
        /// UnityServices reports it is initialized, while enabled items without an identifier are
        /// always included.
        /// </summary>
        public static List<IAPShopGoldItemDef> GetIAPShopGoldItems()
        {
            List<IAPShopGoldItemDef> result = new List<IAPShopGoldItemDef>();
            for (int i = 0; i < iapShopData.goldItems.Length; ++i)
            {
                IAPShopGoldItemDef def = iapShopData.goldItems[i];
                if (def != null && def.enabled)
                {
                    if (!String.IsNullOrEmpty(def.identifier))
                    {
                        if (!UnityServices.IsInitialized())
                        {
                            continue;
                        }
                    }
                    result.Add(def);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the enabled blessing offers in file order, skipping null entries.
        /// </summary>
        public static List<IAPShopBlessingDef> GetIAPShopBlessings()
        {
            List<IAPShopBlessingDef> result = new List<IAPShopBlessingDef>();
            for (int i = 0; i < iapShopData.blessings.Length; ++i)
            {
                IAPShopBlessingDef def = iapShopData.blessings[i];
                if (def != null && def.enabled)
                {
                    result.Add(def);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetIAPShopGoldItems, this needs a non-empty identifier, skips the services check,
        /// and does not test entries for null.
        /// </summary>
        public static List<IAPShopGoldItemDef> GetEnabledIAPShopGoldBundles()
        {
            return new List<IAPShopGoldItemDef>(iapShopData.goldItems)
                   .Where(g => { return g.enabled && !string.IsNullOrEmpty(g.identifier); })
                   .ToList();
        }

        /// <summary>
        /// Enabled gem bundles sorted ascending by gemAmount. OrderBy is a stable sort, so bundles
        /// with equal amounts keep file order.
        /// </summary>
        public static List<IAPShopGemBundleDef> GetEnabledIAPShopGemBundles()
        {
            return new List<IAPShopGemBundleDef>(iapShopData.gemBundles)
                   .Where(g => g.enabled)
                   .OrderBy(g => g.gemAmount)
                   .ToList();
        }

        /// <summary>
        /// Always returns exactly two entries in this order, whether or not either bonus object is
        /// set.
        /// </summary>
        public static List<IIAPShopItem> GetIAPDailyBonuses()
        {
            return new List<IIAPShopItem> { iapShopData.facebookBonus, iapShopData.twitterBonus };
        }

        /// <summary>
        /// Offers at most one wallet upgrade and one inventory expansion. Each is the shop def for
        /// the next key item in its category after the best owned one, or for the owned one when
        /// there is no next. An offer is dropped when the player already owns the last item in that
        /// category.
        /// </summary>
        public static List<IIAPShopItem> GetIAPExpansions()
        {
            var expansions = new List<IIAPShopItem>();
            var goldCurrIds = iapShopData.goldExpansionDefs;
            var invCurrIds = iapShopData.invExpansionDefs;

            KeyItemInst walletKeyItem = PlayerManager.keyItems.BestItemInCategory(KeyItemCategory.Wallet);
            // walletKeyItem is dereferenced here, before the null test further down, so this path
            // requires the player to own at least one Wallet key item.
            KeyItemDef nextWalletDef = PlayerManager.keyItems.NextInCategory(KeyItemCategory.Wallet, walletKeyItem.Def.categoryPosition);
            KeyItemDef lastWalletDef = PlayerManager.keyItems.LastInCategory(KeyItemCategory.Wallet);

            KeyItemDef finalWalletDef = nextWalletDef != null ? nextWalletDef : walletKeyItem.Def;

            WalletDef walletDef = GetWalletDef(walletKeyItem.keyItemId);

            IAPShopKeyItemDef walletExpansionDef = goldCurrIds.Find(x => x.keyItemId == finalWalletDef.id);
            bool walletMax = walletKeyItem != null && lastWalletDef.id == walletKeyItem.keyItemId;
            if (walletExpansionDef != null && !walletMax)
            {
                expansions.Add(walletExpansionDef);
            }

            KeyItemInst invKeyItem = PlayerManager.keyItems.BestItemInCategory(KeyItemCategory.InvExpansion);
            KeyItemDef lastInvExpansion = PlayerManager.keyItems.LastInCategory(KeyItemCategory.InvExpansion);
            KeyItemDef nextInvExpansion = invKeyItem != null ? PlayerManager.keyItems.NextInCategory(KeyItemCategory.InvExpansion, invKeyItem.Def.categoryPosition) : null;
            // With no inventory expansion owned, the first one in the category is offered. With
            // one owned at some position, the next position is offered, if there is one.
            KeyItemDef finalInvExpansion = nextInvExpansion != null ? nextInvExpansion : (invKeyItem != null ? invKeyItem.Def : PlayerManager.keyItems.FirstInCategory(KeyItemCategory.InvExpansion));

            IAPShopKeyItemDef invExpansionDef = invCurrIds.Find(x => x.keyItemId == finalInvExpansion.id);
            // invMax is false when nothing is owned, so the first expansion can still be offered.
            bool invMax = invKeyItem != null && lastInvExpansion.id == invKeyItem.keyItemId;
            if (invExpansionDef != null && !invMax)
            {
                expansions.Add(invExpansionDef);
            }
            return expansions;
        }

        /// <summary>
        /// Linear search by exact string equality that returns the first matching gem bundle, or
        /// null.
        /// </summary>
        public static IAPShopGemBundleDef GetIAPShopGemBundle(String identifier)
        {
            for (int i = 0; i < iapShopData.gemBundles.Length; ++i)
            {
                IAPShopGemBundleDef def = iapShopData.gemBundles[i];
                if (def.identifier == identifier)
                {
                    return def;
                }
            }
            return null;
        }

        public static List<IAPShopBundleDef> GetIAPShopBundles()
        {
            return new List<IAPShopBundleDef>(iapShopData.bundleDefs);
        }

        /// <summary>
        /// Linear search that returns the first bundle with this numeric id, or null.
        /// </summary>
        public static IAPShopBundleDef GetIAPShopBundleDefForId(int id)
        {
            for (int i = 0; i < iapShopData.bundleDefs.Length; ++i)
            {
                    IAPShopBundleDef def = iapShopData.bundleDefs[i];
                    if (def.id == id)
                    {
                        return def;
                    }
            }
            return null;
        }

        /// <summary>
        /// Same search as above, but by store identifier string.
        /// </summary>
        public static IAPShopBundleDef GetIAPShopBundle(String identifier)
        {
            for (int i = 0; i < iapShopData.bundleDefs.Length; ++i)
            {
                IAPShopBundleDef def = iapShopData.bundleDefs[i];
                if (def.identifier == identifier)
                {
                    return def;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the section's position in the configured order, or −1 when the section is not
        /// listed.
        /// </summary>
        public static int GetIAPShopSectionDisplayOrder(IAPShopSectionType sectionType)
        {
            return iapShopData.sectionDisplayOrder.IndexOf(sectionType);
        }

        /// <summary>
        /// Multiplies the gold amount by the shop's ratio and rounds to the nearest int, with
        /// halves going to the even neighbor. The result is never below 1: at a ratio of 0.01, 250
        /// gold gives 2.5, which rounds to 2, and 30 gold gives 0.3, which rounds to 0 and then
        /// becomes 1.
        /// </summary>
        public static int GetGemCostForGoldAmount(long goldAmount)
        {
            int goldCost = Mathf.RoundToInt(goldAmount * iapShopData.goldToGemRatio);

            return Mathf.Max(1, goldCost);
        }

        public static int GetIAPAdStackSize()
        {
            return iapShopData.adStackSize;
        }

        private static void LoadMiniGameDefs()
        {
            miniGameDataFile = LoadDataFile<MinigameDataFile>(MINIGAME_DEFS_RESOURCE_FILENAME);
        }

        public static MinigameDef GetMiniGameDef(int id)
        {
            return miniGameDataFile.GetDefById(id);
        }

        /// <summary>
        /// Linear search of the choose-chest defs by id, returning null when none matches.
        /// </summary>
        public static ChooseChestMinigameDef GetChooseChestDef(int defId)
        {
            for (int i = 0; i < miniGameDataFile.chooseChestDefs.Length; ++i)
            {
                ChooseChestMinigameDef def = miniGameDataFile.chooseChestDefs[i];
                if (def.id == defId)
                {
                    return def;
                }
            }
            return null;
        }

        public static float GetMinigameGemCostPerSecond()
        {
            return miniGameDataFile.gemCostPerSecond;
        }

        private static void LoadDungeonDefs()
        {
            dungeonsDefFile = LoadDataFile<DungeonDefsFile>(DUNGEON_DEFS_RESOURCE_FILENAME);
        }

        public static DungeonDef GetDungeonDef(DungeonId id)
        {
            return dungeonsDefFile.GetDefById(id);
        }

        /// <summary>
        /// Public, and also called lazily by GetRushDef when rushDefFile is still null.
        /// </summary>
        public static void LoadRushDefs()
        {
            rushDefFile = LoadDataFile<RushDefsFile>(RUSH_DEFS_RESOURCE_FILENAME);
        }

        /// <summary>
        /// Loads rush defs on first use from the dictionary last passed to LoadAllDefs, then
        /// delegates the id lookup to the file object.
        /// </summary>
        public static RushDef GetRushDef(RushId id)
        {
            if (rushDefFile == null)
            {
                LoadRushDefs();
            }
            RushDef def = rushDefFile.GetDefById(id);
            return def;
        }

        // fishing XML
        private static void LoadFishingDefs()
        {
            // Fishing getters all delegate to this file object and need it loaded.
            fishingDefFile = LoadDataFile<FishingDefsFile>(FISHING_DEFS_RESOURCE_FILENAME);
        }

        public static FishNookDef GetFishingNookDefById(int id)
        {
            return fishingDefFile.GetFishingNookDefById(id);
        }

        public static FishNookDef GetFishingNookDefByAreaId(int areaId)
        {
            return fishingDefFile.GetFishingNookDefByAreaId(areaId);
        }

        public static FishDef GetFishDefById(int id)
        {
            return fishingDefFile.GetFishDefById(id);
        }

        public static LureDef GetLureDefById(int id)
        {
            return fishingDefFile.GetLureDefById(id);
        }

        public static int GetDefaultLure()
        {
            return fishingDefFile.defaultLureDefId;
        }

        public static RodUpgradeDef GetRodUpgradeByKeyItem(KeyItemTypes item)
        {
            return fishingDefFile.GetRodUpgradeByKeyItem(item);
        }

        // Chest XML

        private static void LoadChestDefs()
        {
            // The chest file is initialized right after loading, before any chest lookup reads it.
            _chestDataFile = LoadDataFile<ChestsDataFile>(CHEST_DEFS_RESOURCE_FILENAME);
            _chestDataFile.Initialize();
        }

        /// <summary>
        /// Loads chests only when the file object is still null. After a successful load it never
        /// reloads; a forced LoadAllDefs replaces it directly.
        /// </summary>
        public static void TryLoadChestDefs()
        {
            if (_chestDataFile == null)
            {
                LoadChestDefs();
            }
        }

        /// <summary>
        /// Copies the chest array into a new list. The ChestDef objects are shared.
        /// </summary>
        public static List<ChestDef> GetAllChestDefs()
        {
            TryLoadChestDefs();
            return new List<ChestDef>(_chestDataFile.chestDefs);
        }

        public static ChestDef GetChestDef(int id)
        {
            TryLoadChestDefs();
            return _chestDataFile.GetChestDef(id);
        }

        public static float GetChestGemCostPerSecond()
        {
            TryLoadChestDefs();
            return _chestDataFile.gemCostPerSecond;
        }

        public static ChestDistanceEventDef GetChestDistanceEventDef(int id)
        {
            TryLoadChestDefs();
            return _chestDataFile.GetChestDistanceEventDef(id);
        }

        /// <summary>
        /// Does not call TryLoadChestDefs, so it needs chests already loaded. The first non-default
        /// event whose start and end times enclose the server's current time (both ends inclusive)
        /// wins. Otherwise it falls back to the first default event, or to null when neither
        /// exists.
        /// </summary>
        public static ChestDistanceEventDef GetCurrentChestEventDef()
        {
            ChestDistanceEventDef defaultEvent = null;
            ChestDistanceEventDef currentEvent = null;

            System.DateTime now = ServerManager.CurrentDateTime;
            for (int i = 0; i < _chestDataFile.chestEventDefs.Length; ++i)
            {
                ChestDistanceEventDef def = _chestDataFile.chestEventDefs[i];
                if (def.isDefault && defaultEvent == null)
                {
                    defaultEvent = def;
                }
                if (!def.isDefault && currentEvent == null && def.startTime.ToDateTime <= now && now <= def.endTime.ToDateTime)
                {
                    currentEvent = def;
                }
            }

            return currentEvent != null ? currentEvent : defaultEvent;
        }

        // quest XML
        private static void LoadQuestDef()
        {
            // Quest data is initialized right after loading. All quest getters below delegate to
            // this object.
            _questDataFile = LoadDataFile<QuestsDataFile>(QUEST_DEFS_RESOURCE_FILENAME);
            _questDataFile.Initialize();
        }

        public static QuestDef GetQuestDef(int id)
        {
            return _questDataFile.GetQuestById(id);
        }

        public static QuestDef[] GetQuestDefs()
        {
            return _questDataFile.quests;
        }

        public static ItemTurnInDef GetItemTurnInById(int id)
        {
            return _questDataFile.GetItemTurnInById(id);
        }

        public static ItemTurnInDef[] GetItemTurnIns()
        {
            return _questDataFile.GetItemTurnIns();
        }

        public static QuestFlagDef GetQuestNodeFlagDef(int id)
        {
            return _questDataFile.GetNodeFlagById(id);
        }

        public static QuestFlagDef[] GetQuestNodeFlagDefs()
        {
            return _questDataFile.nodeFlags;
        }

        public static QuestFlagDef GetQuestDialogFlagDef(int id)
        {
            return _questDataFile.GetDialogFlagById(id);
        }

        public static QuestFlagDef[] GetQuestDialogFlagDefs()
        {
            return _questDataFile.dialogFlags;
        }

        /// <summary>
        /// Gives the same result as GetItemTurnIns.
        /// </summary>
        public static ItemTurnInDef[] GetQuestItemTurnInDefs()
        {
            return _questDataFile.GetItemTurnIns();
        }

        /// <summary>
        /// Gives the same result as GetItemTurnInById.
        /// </summary>
        public static ItemTurnInDef GetQuestItemTurnInDef(int id)
        {
            return _questDataFile.GetItemTurnInById(id);
        }

        // rydian flags
        private static void LoadRydianDef()
        {
            // Rydian data needs Initialize called on the loaded file, just like the quest and
            // chest files.
            rydianDefFile = LoadDataFile<RydianDefDataFile>(RYDIAN_DEFS_RESOURCE_FILENAME);
            rydianDefFile.Initialize();
        }
    }
}
