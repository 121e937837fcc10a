/*
 * Guild configuration data: name and chat limits, creation and upgrade costs, the per-level table,
 * and the banner, powerup, icon, event and raid definitions. GuildDataFile builds a dictionary for
 * each definition array on the first lookup of that kind and keeps it for the life of the object,
 * so later edits to an array are not seen by its lookup. Lookups by id return null for unknown
 * ids, while GetLevelDef indexes the levels array directly. The definition classes carry
 * ConditionalDefField attributes that tie optional fields to a selector field such as unlockType
 * or accruedPowerUp, and build sprite names and localization keys from their id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CALNEVEL
{
    #region GuildDef
    [System.Serializable]
    public class GuildDataFile : BaseDataFile
    {
        public int maxNameLength;
        public int maxDescriptionLength;
        public int maxPlayerNameLength;

        // chat
        public int maxChatMessageLength;
        public int initialChatMessageCount;
        public int maxClientMessageCount;
        public int chatSpamMessageCount;
        public int chatSpamMessageTime;
        public int chatSpamBanTime;
        public int messageRefreshTime;

        // general
        public int maxRaiders;
        public int createGuildGoldCost;
        public int requiredKeyItemId;
        public int upgradeIntervalInMinutes;
        public int upgradeCostGemsPerInterval;

        // levels
        public GuildLevelDef[] levels;

        // banners
        public GuildBannerDef[] banners;

        // powerups
        public GuildPowerupDef[] powerups;

        // icons
        public GuildIconDef[] icons;

        //events
        public GuildEventDef[] events;

        //raids
        public RaidDef[] raids;

        /// <summary>
        /// Lazily built id-to-def caches, one per array; each stays null until its getter is first
        /// called and is never rebuilt afterwards.
        /// </summary>
        Dictionary<int, GuildEventDef> _eventsLookup;
        Dictionary<int, GuildBannerDef> _bannerLookup;
        Dictionary<int, GuildPowerupDef> _powerupsLookup;
        Dictionary<int, GuildIconDef> _iconsLookup;
        Dictionary<int, RaidDef> _raidsLookup;

        public LootDropType WeeklyPrizeType;

        /// <summary>
        /// Sorts banners and icons in place by ascending id; levels, powerups, events and raids
        /// keep their serialized order.
        /// </summary>
        public override void ProcessDataForDefEditor()
        {
            Array.Sort(banners, (a, b) => (a.id - b.id));
            Array.Sort(icons, (a, b) => (a.id - b.id));
        }

        public GuildLevelDef GetLevelDef(int level)
        {
            // Levels are 1-based and the array is read by position, not by each entry's level
            // field: level 1 reads levels[0], level 3 reads levels[2]. The array must therefore be
            // ordered by level with no gaps, and level 0 or a level above levels.Length throws
            // IndexOutOfRangeException.
            return levels[level - 1];
        }

        public GuildBannerDef GetBannerDefById(int id)
        {
            // The first call builds the cache from banners; banner ids must be unique, since
            // Dictionary.Add throws ArgumentException on a duplicate key, and a null banners array
            // throws here.
            if (_bannerLookup == null)
            {
                _bannerLookup = new Dictionary<int, GuildBannerDef>();
                for (int i = 0; i < banners.Length; ++i)
                {
                    _bannerLookup.Add(banners[i].id, banners[i]);
                }
            }

            GuildBannerDef def = null;
            // TryGetValue leaves def null when the id is absent, so callers get null rather than
            // an exception.
            _bannerLookup.TryGetValue(id, out def);
            return def;
        }

        /// <summary>
        /// Same lazy cache and null-on-miss pattern as GetBannerDefById, built over the powerups
        /// array.
        /// </summary>
        public GuildPowerupDef GetPowerupDefById(int id)
        {
            if (_powerupsLookup == null)
            {
                _powerupsLookup = new Dictionary<int, GuildPowerupDef>();
                for (int i = 0; i < powerups.Length; ++i)
                {
                    _powerupsLookup.Add(powerups[i].id, powerups[i]);
                }
            }

            GuildPowerupDef def = null;
            _powerupsLookup.TryGetValue(id, out def);
            return def;
        }

        /// <summary>
        /// Same lazy cache and null-on-miss pattern, built over the icons array.
        /// </summary>
        public GuildIconDef GetIconDefById(int id)
        {
            if (_iconsLookup == null)
            {
                _iconsLookup = new Dictionary<int, GuildIconDef>();
                for (int i = 0; i < icons.Length; ++i)
                {
                    _iconsLookup.Add(icons[i].id, icons[i]);
                }
            }

            GuildIconDef def = null;
            _iconsLookup.TryGetValue(id, out def);
            return def;
        }

        /// <summary>
        /// Same pattern over raids, keyed by RaidDef.id rather than keyDefId or mapAreaId.
        /// </summary>
        public RaidDef GetRaidDefById(int id)
        {
            if (_raidsLookup == null)
            {
                _raidsLookup = new Dictionary<int, RaidDef>();
                for (int i = 0; i < raids.Length; ++i)
                {
                    _raidsLookup.Add(raids[i].id, raids[i]);
                }
            }

            RaidDef def = null;
            _raidsLookup.TryGetValue(id, out def);
            return def;
        }

        /// <summary>
        /// Cached by the enum's integer value, so each GuildEventType may appear only once in
        /// events; a type with no entry yields null.
        /// </summary>
        public GuildEventDef GetEventDef(GuildEventType type)
        {
            if (_eventsLookup == null)
            {
                _eventsLookup = new Dictionary<int, GuildEventDef>();
                for (int i = 0; i < events.Length; ++i)
                {
                    _eventsLookup.Add((int)events[i].id, events[i]);
                }
            }

            GuildEventDef def = null;
            // Uses the same int cast as the cache fill, so every enum value maps to its own entry.
            _eventsLookup.TryGetValue((int)type, out def);
            return def;
        }
    }

    #endregion

    #region GuildEventsDef
    /// <summary>
    /// One entry per guild event type, found through GetEventDef by its id.
    /// </summary>
    [System.Serializable]
    public class GuildEventDef
    {
        public GuildEventType id;
        public int collectTimeMinutes;
        public int totalCollects;
        public RewardDef rewardDef;
    }
    #endregion

    #region GuildLevelDef
    /// <summary>
    /// Row of the levels table read by GetLevelDef, which finds it by array position; its level
    /// field plays no part in that lookup.
    /// </summary>
    [System.Serializable]
    public class GuildLevelDef
    {
        public int level;
        public int maxMembers;
        public int upgradeGoldCost;
        public int upgradeDurationHours;
        public int goldContributionAmount;
    }
    #endregion

    #region GuildBannerDef
    [System.Serializable]
    public class GuildBannerDef
    {
        [Tooltip("Non functional, only for viewing purposes")]public string name = string.Empty;

        public int id;
        public GuildBannerUnlockSubTypes unlockType;

        /// <summary>
        /// Carries one NotEqualTo condition for each of Default, RaidCompleted,
        /// GuildRank1AtTimeSpanEnd and Other, with no appendedBy given.
        /// </summary>
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "Default", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "RaidCompleted", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "GuildRank1AtTimeSpanEnd", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "Other", underCondition = ConditionComparison.NotEqualTo)]
        public int requiredValue;

        /// <summary>
        /// Each of the following fields is tied by a single Equalto condition to one unlockType
        /// value.
        /// </summary>
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "ClassLevelup", underCondition = ConditionComparison.Equalto)]
        public CharacterClass characterClass;
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "MonsterMastery", underCondition = ConditionComparison.Equalto)]
        public MonsterType monsterType;
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "GuildRank1AtTimeSpanEnd", underCondition = ConditionComparison.Equalto)]
        public GuildTimeSpans timeSpan;
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "Other", underCondition = ConditionComparison.Equalto)]
        public string localizationKey;
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "RaidCompleted", underCondition = ConditionComparison.Equalto)]
        public int raidDefId;

        // computed
        public string bannerSpriteName { get { return "guild_banner_" + id; } }
    }
    #endregion

    #region GuildPowerupDef
    /// <summary>
    /// One attribute change granted by a powerup. attribMultiplier, hasMinimum and
    /// attribMinimumIncrease are tied to attributeBonus not being Raw, while attribBaseIncrease has
    /// no condition.
    /// </summary>
    [System.Serializable]
    public class GuildPowerupAttribute
    {
        public Attrib theAttrib;
        public AttributeBonusType attributeBonus;

        [ConditionalDefField(variableToCheck = "attributeBonus", watchValue = "Raw", underCondition = ConditionComparison.NotEqualTo)]
        public float attribMultiplier;
        public float attribBaseIncrease;

        [ConditionalDefField(variableToCheck = "attributeBonus", watchValue = "Raw", underCondition = ConditionComparison.NotEqualTo)]
        public bool hasMinimum;
        /// <summary>
        /// Has two conditions at once: attributeBonus not Raw, and hasMinimum True.
        /// </summary>
        [ConditionalDefField(variableToCheck = "attributeBonus", watchValue = "Raw", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "hasMinimum", watchValue = "True", underCondition = ConditionComparison.Equalto)]
        public float attribMinimumIncrease;

        /// <summary>
        /// The parent. prefix points the condition at accruedPowerUp on the GuildPowerupDef that
        /// holds this attribute in affectedAttributes.
        /// </summary>
        [ConditionalDefField(variableToCheck = "parent.accruedPowerUp", watchValue = "True", underCondition = ConditionComparison.Equalto)]
        public float attribMultiGrowthPerLevel;
        [ConditionalDefField(variableToCheck = "parent.accruedPowerUp", watchValue = "True", underCondition = ConditionComparison.Equalto)]
        public float attribBaseGrowthPerLevel;
    }

    [System.Serializable]
    public class GuildPowerupDef
    {
        [Tooltip("Non functional, only for viewing purposes")]public string name;

        public int id;

        /// <summary>
        /// Selector for the fields below: hallLevel, currencyType, cost and costGrowth are tied to
        /// it being False, maxLevel to it being True, and minutesDuration and affectedAttributes to
        /// neither.
        /// </summary>
        public bool accruedPowerUp;

        [ConditionalDefField(variableToCheck = "accruedPowerUp", watchValue = "False", underCondition = ConditionComparison.Equalto)]
        public int hallLevel;
        [ConditionalDefField(variableToCheck = "accruedPowerUp", watchValue = "False", underCondition = ConditionComparison.Equalto)]
        public CurrencyType currencyType;
        [ConditionalDefField(variableToCheck = "accruedPowerUp", watchValue = "False", underCondition = ConditionComparison.Equalto)]
        public int cost;
        [ConditionalDefField(variableToCheck = "accruedPowerUp", watchValue = "False", underCondition = ConditionComparison.Equalto)]
        public int costGrowth;

        public int minutesDuration;

        [ConditionalDefField(variableToCheck = "accruedPowerUp", watchValue = "True", underCondition = ConditionComparison.Equalto)]
        public int maxLevel;

        public GuildPowerupAttribute[] affectedAttributes;

        /// <summary>
        /// Localization keys are built from id, so id 4 reads powerup_name_4 and
        /// powerup_description_4.
        /// </summary>
        public string LocalizedName { get { return LocalizationManager.GetText("powerup_name_" + id.ToString()); } }
        public string LocalizedDesc { get { return LocalizationManager.GetText("powerup_description_" + id.ToString()); } }
    }
    #endregion

    #region GuildIconDef
    /// <summary>
    /// Icon unlock rule; unlockType selects which of raidId, number, timeSpan and
    /// unlockLocalizationToken apply and which message LocalizedRequirementMessage builds.
    /// </summary>
    [System.Serializable]
    public class GuildIconDef
    {
        [Tooltip("Non functional, only for viewing purposes")] public string name;

        public int id;
        public GuildIconUnlockTypes unlockType;

        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "SpecificRaidCompletedCount", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "CompleteRaidDuringEvent", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public int raidId;

        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "Default", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "GuildRank1AtTimeSpanEnd", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "AccruedPowerupUse", underCondition = ConditionComparison.NotEqualTo)]
        public int number;
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "GuildRank1AtTimeSpanEnd", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "TrophiesDuringTime", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public GuildTimeSpans timeSpan;

        [ConditionalDefField(variableToCheck = "unlockType", watchValue = "Other", underCondition = ConditionComparison.Equalto)]
        public string unlockLocalizationToken = string.Empty;

        /// <summary>
        /// Sprite name built from id, so id 7 gives guild_icon_7.
        /// </summary>
        public string IconName { get { return "guild_icon_" + id.ToString(); } }

        public string LocalizedRequirementMessage
        {
            get
            {
                // Fetched before the switch for every unlock type and keyed by the enum's integer
                // value, so an unlockType whose value is 5 reads
                // ui_guild_icon_requirements_message_5.
                var localizationBaseToken = LocalizationManager.GetText("ui_guild_icon_requirements_message_" + ((int)unlockType).ToString());

                switch (unlockType)
                {
                    // These types show the localized text unchanged, with no placeholder
                    // substitution.
                    case GuildIconUnlockTypes.GoldPurchase:
                    case GuildIconUnlockTypes.GemPurchase:
                    case GuildIconUnlockTypes.AccruedPowerupUse:
                    case GuildIconUnlockTypes.AnyRaidsCompletedCount:
                    case GuildIconUnlockTypes.TrophyCount:

                        return localizationBaseToken;

                    // {COUNT} receives number formatted with plain ToString.
                    case GuildIconUnlockTypes.UniqueMemberContributions:
                    case GuildIconUnlockTypes.GuildExistenceInYears:
                    case GuildIconUnlockTypes.GuildLevelUpgrade:

                        // {COUNT}
                        return localizationBaseToken.Replace("{COUNT}", number.ToString());

                    // Same {COUNT} placeholder, but number is formatted with ToCommaString instead
                    // of ToString.
                    case GuildIconUnlockTypes.MembersMonsterKillsDuringRaid:
                    case GuildIconUnlockTypes.MembersGoldCollectedDuringRaid:

                        // {COUNT}
                        return localizationBaseToken.Replace("{COUNT}", number.ToCommaString());

                    // Two substitutions in turn; {TIMESPAN} gets the enum member name from
                    // timeSpan.ToString(), not localized text.
                    case GuildIconUnlockTypes.TrophiesDuringTime:
                    case GuildIconUnlockTypes.CompleteRaidsInSeason:

                        // {COUNT}, {TIMESPAN}
                        return localizationBaseToken.Replace("{COUNT}", number.ToString()).Replace("{TIMESPAN}", timeSpan.ToString());
                    // {COUNT} gets number and {RAID} gets the literal string in the code; raidId
                    // is not read for this text.
                    case GuildIconUnlockTypes.SpecificRaidCompletedCount:
                    case GuildIconUnlockTypes.CompleteRaidDuringEvent:

                        // {COUNT} {RAID}
                        return localizationBaseToken.Replace("{COUNT}", number.ToString()).Replace("{RAID}", "RAID NAME");

                    // Only {TIMESPAN} is substituted; number is not read for this type.
                    case GuildIconUnlockTypes.GuildRank1AtTimeSpanEnd:

                        // {TIMESPAN}
                        return localizationBaseToken.Replace("{TIMESPAN}", timeSpan.ToString());

                    // Ignores the base token fetched above and localizes unlockLocalizationToken
                    // directly.
                    case GuildIconUnlockTypes.Other:

                        return LocalizationManager.GetText(unlockLocalizationToken);

                    // Any unlock type not listed above gives an empty message.
                    default:

                        return string.Empty;
                }
            }
        }
    }
    #endregion

    #region RaidDef
    /// <summary>
    /// Raid definition with its key item, key cost, difficulty, member and guild level
    /// requirements, and map area; looked up by GetRaidDefById.
    /// </summary>
    [System.Serializable]
    public class RaidDef
    {
        [Tooltip("Not localized, for viewing purposes only")] public string name;

        public int id;

        public int keyDefId;
        public int keyCost;

        public int difficulty;

        public int requiredMembers;
        public int mapAreaId;

        public int requiredGuildLevel;

        /// <summary>
        /// Name, description and icon keys follow one id-based scheme, so id 2 gives raid_name_2,
        /// raid_description_2 and raid_icon_2.
        /// </summary>
        public string LocalizedName { get { return LocalizationManager.GetText("raid_name_" + id.ToString()); } }
        public string LocalizedDescription { get { return LocalizationManager.GetText("raid_description_" + id.ToString()); } }

        public string GetIcon() { return "raid_icon_" + id.ToString(); }

        public string GetRaidKeyIcon()
        {
            // Only three key item ids have an icon name; any other keyDefId returns an empty
            // string.
            switch (keyDefId)
            {
                case 81: return "icon_raid_key_1";
                case 82: return "icon_raid_key_2";
                case 83: return "icon_raid_key_3";
                default: return string.Empty;
            }
        }
    }
    #endregion
}
