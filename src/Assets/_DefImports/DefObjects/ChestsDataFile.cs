/*
 * Holds chest definitions and timed distance-reward events, and indexes both by id for lookup.
 * Initialize must run once after the arrays are loaded, because it builds the two dictionaries
 * that GetChestDef and GetChestDistanceEventDef read. ChestDef also derives its localization key,
 * frame sprite, icon sprite and opening animation clip from its id and rarity.
 */
using System;
using System.Collections.Generic;


using UnityEngine;
using CALNEVEL;



namespace CALNEVEL {
[System.Serializable]
public class ChestDef
{
    public int id;
    public Rarity rarity;
    public int baseTimeSeconds;
    public int growthTimeSeconds;
    public int maxTime;
    public int minGold;
    public int maxGold;
    public float goldGrowth;
    public int minGems;
    public int maxGems;
    public float gemGrowth;
    public int minOrbs;
    public int maxOrbs;
    public float orbGrowth;
    [Header("Cost")]
    public CurrencyType currencyType;
    public int baseCost;
    public float growthCost;
    public UIAnimationType readyUIAnimation = UIAnimationType.NONE;
    public string overrideIconName = string.Empty;

    public string LocalizedName { get { return LocalizationManager.GetText("chest_name_" + this.id); } }
    public string FrameSpriteName { get { return RarityExtensions.GetRarityFrameName(this.rarity); } }
    public string IconSpriteName { get {
            // A null or empty override falls back to the id-based name, so id 3 gives
            // "chest_icon_3".
            string iconName = string.IsNullOrEmpty(this.overrideIconName) ? "chest_icon_" + this.id : this.overrideIconName;
            return iconName; }
    }

    /// <summary>
    /// Ids 0 through 5 each map to their own clip, while a null def or any other id keeps the
    /// generic clip.
    /// </summary>
    public static UITinyAnimClip GetChestOpenClip(ChestDef def) {
        UITinyAnimClip clip = Game.Def.genericChestClip;
        if (def != null) {
            switch (def.id) {
                case 0: { clip = Game.Def.basicChestClip; break; }
                case 1: { clip = Game.Def.magicChestClip; break; }
                case 2: { clip = Game.Def.rareChestClip; break; }
                case 3: { clip = Game.Def.mythicChestClip; break; }
                case 4: { clip = Game.Def.legendaryChestClip; break; }
                case 5: { clip = Game.Def.freeChestClip; break; }
            }
        }
        return clip;
    }
}
[System.Serializable]
public class ChestDistanceEventDef {
    public int id;
    public bool isDefault;
    /// <summary>
    /// resetHours is tagged with a condition on isDefault being True, while startTime and endTime
    /// carry the False condition, so the two groups belong to mutually exclusive kinds of event.
    /// </summary>
    [ConditionalDefField(variableToCheck = "isDefault", watchValue = "True", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    public int resetHours;
    [ConditionalDefField(variableToCheck = "isDefault", watchValue = "False", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    public SerializableDateTime startTime = new SerializableDateTime();
    [ConditionalDefField(variableToCheck = "isDefault", watchValue = "False", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    public SerializableDateTime endTime = new SerializableDateTime();
    public ChestDistanceRewardDef[] distanceRewards;
}
[System.Serializable]
public class ChestDistanceRewardDef {
    public int distance;
    public int chestDefId;
    public string iconName;
}
[System.Serializable]
public class ChestsDataFile : BaseDataFile
{
    public float gemCostPerSecond;
    public ChestDef[] chestDefs;
    public ChestDistanceEventDef[] chestEventDefs;
    /// <summary>
    /// Both tables stay null until Initialize runs, so calling either getter first throws a
    /// NullReferenceException.
    /// </summary>
    private Dictionary<int, ChestDef> _chestByDefId;
    private Dictionary<int, ChestDistanceEventDef> _chestEventsByDefId;
    public void Initialize() {
        this._chestByDefId = new Dictionary<int, ChestDef>();
        // A null chestDefs or chestEventDefs array throws here.
        for (int i = 0; i < this.chestDefs.Length; i++)
        {
            ChestDef def = this.chestDefs[i];
            // Duplicate ids keep the first entry and skip later ones without any message; the
            // event loop below does the same.
            if (!this._chestByDefId.ContainsKey(def.id))
            {
                this._chestByDefId.Add(def.id, def);
            }
            else
            {
            }
        }
        this._chestEventsByDefId = new Dictionary<int, ChestDistanceEventDef>();
        for (int i = 0; i < this.chestEventDefs.Length; i++)
        {
            ChestDistanceEventDef def = this.chestEventDefs[i];
            if (!this._chestEventsByDefId.ContainsKey(def.id))
            {
                this._chestEventsByDefId.Add(def.id, def);
            }
            else
            {
            }
        }
    }

    public ChestDef GetChestDef(int id)
    {
        ChestDef def = null;
        // TryGetValue leaves def null for an unknown id, so callers get null rather than an
        // exception.
        this._chestByDefId.TryGetValue(id, out def);
        return def;
    }
    public ChestDistanceEventDef GetChestDistanceEventDef(int id)
    {
        ChestDistanceEventDef def = null;
        this._chestEventsByDefId.TryGetValue(id, out def);
        return def;
    }
}
}
