/*
 * Serializable definitions for player-wide tuning, loaded as a BaseDataFile. They cover the new
 * player's starting gold, gems, class and gear, revive gem costs and cooldowns, ad toggles,
 * cosmetic colour and hair lists, and gear inventory row prices. They also hold emberprint
 * settings per area and the reward tables for returning players and for the two mystery chest
 * kinds. The classes hold data only and contain no logic. The smaller classes nest inside
 * GlobalPlayerDataFile as fields or arrays, and ReturnRewardItem and MysteryChestRewardValue are
 * reused across several reward tables.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CALNEVEL
{
    #region StartingPlayerData
    [System.Serializable]
    public class StartingPlayerData
    {
        public int gold;
        public int gems;

        public CharacterClass classDefId;
        public int weaponId;
        /// <summary>
        /// Default armor item id used when the serialized data leaves this field unset; weaponId,
        /// gold and gems have no such initializer and start at zero, and classDefId starts at the
        /// enum's zero value.
        /// </summary>
        public int armorId = 288;
    }
    #endregion

    #region ReturnRewards
    /// <summary>
    /// Shared by the return rewards table and by Item-type mystery chest rewards, so both read the
    /// same base amount range, growth and weight fields.
    /// </summary>
    [System.Serializable]
    public class ReturnRewardItem
    {
        public int itemDefId;
        public int minBaseAmount;
        public int maxBaseAmount;
        public float growth;
        public int weight;
    }

    [System.Serializable]
    public class ReturnRewardsData
    {
        public int minHours;
        public int maxHours;
        public int minBaseGold;
        public int maxBaseGold;
        public float goldGrowth;
        public ReturnRewardItem[] items;
    }
    #endregion

    #region MysteryChestRewards
    /// <summary>
    /// Min, max and growth triple reused for the chest reward time, the guaranteed gold of both
    /// chest kinds, and the value of Gold, XP and Gems rewards.
    /// </summary>
    [System.Serializable]
    public class MysteryChestRewardValue
    {
        public int min;
        public int max;
        public float growth;
    }

    [System.Serializable]
    public class MysteryChestGearReward
    {
        public Rarity rarity;
        public int levelOffset;
        public int weight;
    }

    [System.Serializable]
    public class MysteryChestReward
    {
        public MysteryChestRewardType type;
        public int weight;

        /// <summary>
        /// The three ConditionalDefField entries tie this field to type being Gold, XP or Gems,
        /// joined with OR; bonusGearRewards and items below are tied to RandomGear and Item in the
        /// same way.
        /// </summary>
        [ConditionalDefField(variableToCheck = "type", watchValue = "Gold", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "type", watchValue = "XP", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "type", watchValue = "Gems", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public MysteryChestRewardValue value;

        [ConditionalDefField(variableToCheck = "type", watchValue = "RandomGear", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public MysteryChestGearReward[] bonusGearRewards;

        [ConditionalDefField(variableToCheck = "type", watchValue = "Item", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public ReturnRewardItem[] items;
    }

    [System.Serializable]
    public class MysteryChestRewardData
    {
        public int numChests;
        public int resetTimeHours;
        public MysteryChestRewardValue rewardTime;
        public MysteryChestRewardValue guaranteedGold;
        public AmountChance[] rewardAmountWeights;
        public MysteryChestReward[] rewardWeights;
    }

    /// <summary>
    /// Same shape as MysteryChestRewardData minus numChests and rewardTime, and with
    /// startBattleResetTimeHours in place of resetTimeHours.
    /// </summary>
    [System.Serializable]
    public class SuperMysteryChestRewardData
    {
        public int startBattleResetTimeHours;
        public MysteryChestRewardValue guaranteedGold;
        public AmountChance[] rewardAmountWeights;
        public MysteryChestReward[] rewardWeights;
    }
    #endregion

    [System.Serializable]
    public class GlobalPlayerDataFile : BaseDataFile
    {
        public GearInventoryRowDef[] gearInventoryRows;
        public ColorDef[] hairColors;
        public ColorDef[] skinColors;
        public ColorDef[] favouriteColors;
        public CharacterHairDef[] characterHairStyles;

        /// <summary>
        /// Header attributes only group the following fields under a caption in the Unity
        /// inspector; they do not change the data.
        /// </summary>
        [Header("Revive")]
        public int reviveGemCost;
        public int reviveGemGrowth = 1;

        public int reviveAdGrowthSecs = 5;
        public int phoenixPlumeGrowthSecs = 5;
        [Tooltip("The time that phoenix down will be on cooldown on a run based in seconds")]
        public int phoenixPlumeRunCooldown = 3600;
        [Tooltip("The time that ads for revive will be on cooldown on a run based in seconds")]
        public int adRunCooldown = 3600;
        [Tooltip("The cost of how much the player has to spend before the interstitials don't show anymore for them")]
        public int adInterNotShowCost = 1;
        /// <summary>
        /// Range limits the inspector slider to 0–100; values written in code or already in the
        /// serialized data are not clamped by it.
        /// </summary>
        [Range(0, 100)]
        public float payGemRevivePercent = 100f;

        [Header("Area Ranking")]
        public List<float> areaRankMultipliers;
        public int onLevelUpGemCount = 5;

        public int maxActivePerkAmount;

        public List<AdNetworkType> adNetworks;

        public StartingPlayerData startingPlayerData;

        [Header("Emberprint")]
        public EmberprintSettingsDef[] emberprintSettings;
        public EmberprintSettingsDef fallbackEmberprintSettings;

        public ReturnRewardsData returnRewards;
        public MysteryChestRewardData mysteryChestRewards;
        public SuperMysteryChestRewardData superMysteryChestRewards;

        [Header("Other")]
        public InnerScreenType defaultScreen = InnerScreenType.InnerScreenBattle;

        public bool adForReviveEnabled = true;
        public bool adOnSaveAndQuitEnabled = true;
        public bool adOnSkipReviveEnabled = true;
        public bool adOnMinigameQuitEnabled = true;
        public bool adOnAdventureQuitEnabled = true;

        public int maxLevel = 50;
    }

    [System.Serializable]
    public class EmberprintSettingsDef
    {
        public Areas areaId;
        public int cost;
        public bool ads;
    }

    #region ColorDef
    [System.Serializable]
    public class ColorDef
    {
        public int id;
        /// <summary>
        /// Initialized to MyColor(0, 0, 0, 1) so a new entry starts with those components instead
        /// of the type's default value.
        /// </summary>
        public MyColor color = new MyColor(0f, 0f, 0f, 1f);
    }
    #endregion

    [System.Serializable]
    public class GearInventoryRowDef
    {
        public CurrencyType currencyType;
        public int cost;
    }

    [System.Serializable]
    public class CharacterHairDef
    {
        public int id;
        public bool mustBuy;
    }
}
