/*
 * Defines minigames, their score-ranked prizes and the per-round settings of the chest-choosing
 * game, plus the data file that holds them. MinigameDef creates the game object for its type and
 * builds localization and sprite keys from its id. The data file looks defs up by id through a
 * dictionary it builds lazily, and prices a play in gems from the time left until the next free
 * play. ProcessDataForDefEditor puts minigames and their prizes in ascending order.
 */
using System;
using System.Collections.Generic;


using UnityEngine;
using CALNEVEL;



namespace CALNEVEL {
[System.Serializable]
public class MinigamePrizeDef {
    public int id;
    public RewardDef reward;
    public int score;
}
[System.Serializable]
public class MinigameDef {
    public int id;
    public MinigameType type;
    public int typeDefId;
    public int areaId;
    public bool instaStart;
    public string propPieceSpriteName;
    public MinigamePrizeDef[] oneTimePrizes;
    public MinigamePrizeDef[] prizes;
    public bool disabled;

    public string Icon { get { return "minigame_icon_" + id; } }
    public string LargeIcon { get { return "minigame_icon_large_" + id; } }
    public string RulesIcon { get { return "minigame_icon_rules_" + id; } }
    public string SignIcon { get { return "icon_sign_" + type.ToString().ToLower(); } }

    public string Name { get { return LocalizationManager.GetText("minigame_name_" + id); } }
    public string Desc { get { return LocalizationManager.GetText("minigame_desc_" + id); } }
    public string Hint { get { return LocalizationManager.GetText("minigame_hint_" + id); } }

    public string RulesTitle { get { return LocalizationManager.GetText("minigame_rules_title_" + id); } }
    public string GetRule(int ruleIndex) { return LocalizationManager.GetText("minigame_rules_" + id + "_" + ruleIndex); }

    /// <summary>
    /// Returns null for any type that has no case here.
    /// </summary>
    public IMiniGame GetMinigameInst() {
        IMiniGame inst = null;

        switch (this.type) {
            case MinigameType.Archery: { inst = new Archery(); break; }
            case MinigameType.ChooseChest: { inst = new ChooseChestMinigame(); break; }
            case MinigameType.MinecartMadness: { inst = new MinecartMadness(); break; }
        }

        return inst;
    }
    /// <summary>
    /// Puts enabled minigames the player has an instance of, other enabled ones, and disabled ones
    /// into separate score bands, and within a band a lower id scores higher. For id 3, owned and
    /// enabled gives 100000 - 3 + 1000 = 100997, enabled only gives 997, and disabled gives -3.
    /// </summary>
    public int SortScore() {
        var a = (int) (PlayerManager.minigameData.GetInst(this.id) != null && !this.disabled ? 100000 : 000000);
        var b = (int) (this.disabled ? 0 : 1000);
        return a - this.id + b;
    }
}
[System.Serializable]
public class MinigameBonusRewardDef {
    public RewardDef reward;
    public int weight;
}
[System.Serializable]
public class ChooseChestRoundDef {
    public int numCoins;
    public int chanceForHeart;
    public int numChestShuffles;
    public float shuffleDelay;
    public float shuffleTime;
    public int shufflePairs = 1;
    public float contentRevealSpeedMultiplier = 1f;
}
[System.Serializable]
public class ChooseChestMinigameDef {
    public int id;
    public int pointsPerCoin;
    public ChooseChestRoundDef[] rounds;
    public int numHearts = 3;
    public float heartLuckChanceIncrease = 0.0125f;
    public ChooseChestRoundDef GetRoundDef(int round) {
        // A round past the end reuses the last round, so round 7 with three rounds reads index 2,
        // and a negative round reads index 0. This expects at least one round.
        round = Mathf.Clamp(round, 0, rounds.Length-1);
        return rounds[round];
    }
}
[System.Serializable]
public class MinigameDataFile : BaseDataFile
{
    public MinigameDef[] minigames;
    public ChooseChestMinigameDef[] chooseChestDefs;
    /// <summary>
    /// Built on the first GetDefById call and not serialized, so it is rebuilt after loading. Once
    /// built, it does not reflect later changes to minigames.
    /// </summary>
    [NonSerialized]
    private Dictionary<int, MinigameDef> defDic;

    public MinigameBonusRewardDef[] bonusRewards;
    public int bonusPlayAmount;
    public int bonusRewardAmount;

    public bool useTimeScalingCost;
    public int cooldownTimeMinutes;
    public int maxFreeCharges;
    public int prizeResetTimeHours;

    public float gemCostPerSecond = 1f;
    public int gemChargeCost = 10;
    public int GemCost {
        get {
            TimeSpan timeLeft = ServerManager.GetTimeSpanUntil(PlayerManager.minigameData.freePlayTimestampUnix);
            // With time scaling, 90.2 seconds left at 1 gem per second costs ceil(90.2) = 91 gems,
            // and the cost never drops below 1. Without it, the flat gemChargeCost applies.
            return useTimeScalingCost ? Mathf.Max(1, Mathf.CeilToInt(gemCostPerSecond * (float)timeLeft.TotalSeconds)) : gemChargeCost;
        }
    }

    public override void ProcessDataForDefEditor()
    {
        // The comparisons subtract ids and scores, which gives ascending order. Each minigame
        // needs non-null prize arrays, or Array.Sort throws.
        Array.Sort(minigames, delegate(MinigameDef a, MinigameDef b){
            return a.id - b.id;
        });
        for (int i = 0; i < minigames.Length; i++)
        {
            var def = minigames[i];
            Array.Sort(def.oneTimePrizes, delegate(MinigamePrizeDef a, MinigamePrizeDef b){
                return a.score - b.score;
            });
            Array.Sort(def.prizes, delegate(MinigamePrizeDef a, MinigamePrizeDef b){
                return a.score - b.score;
            });
        }
    }
    public MinigameDef GetDefById(int defId) {

        MinigameDef def = null;

        if (this.defDic == null) {
            this.defDic = new Dictionary<int, MinigameDef>();
            for (int i = 0; i < this.minigames.Length; i++) {
                // Dictionary.Add throws on a duplicate id.
                this.defDic.Add(this.minigames[i].id, this.minigames[i]);
            }
        }

        // A missing id is logged as an error, and null is returned.
        if (!this.defDic.TryGetValue(defId, out def)) {
            Debug.LogError(string.Format("Tried to retrieve {0} Id:{1} which did not exist", "MinigameDef", defId));
        }

        return def;
    }
}
}
