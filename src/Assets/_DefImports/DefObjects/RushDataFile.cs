/*
 * Defines recurring rush events with their reward gear weights, and the data file that looks them
 * up by RushId. A RushDef scales monster and rush levels by tiers of the player's level. It works
 * out when its preview window opens from a preview time string that is parsed once and, for weekly
 * or monthly spans, moved into the current week or month. The file sorts defs by id for the editor
 * and indexes them lazily on the first lookup.
 */
using System;
using System.Collections.Generic;


using UnityEngine;
using CALNEVEL;



namespace CALNEVEL {
[System.Serializable]
public class RushDef {
    public RushId   rushId;
    public ServerTimeSpan   timeSpan = new ServerTimeSpan();
    [DateTimeAttribute]
    public string   previewTime;
    /// <summary>
    /// Holds the result of Init. It is not serialized, so it is recomputed on first access after a
    /// load and then kept for the life of the object.
    /// </summary>
    [NonSerialized]
    private DateTime _previewDateTime;
    [NonSerialized]
    private bool initialized;
    public int      tierMultiple = 10;
    /// <summary>
    /// Not serialized and defaults to 0, in which case ModifyMonsterLevel leaves the level
    /// unchanged.
    /// </summary>
    [NonSerialized]
    public int      startingPlayerTier;
    public int      bundleId = -1;
    public RushRewardGear[]   rushRewardGear;
    public int      minuteCooldown = 30;

    public string Icon { get { return "area_icon_" + ((int)this.rushId); } }
    public string LargeIcon { get { return "area_icon_large_" + (int)this.rushId; } }
    public string Name      { get { return LocalizationManager.GetText("area_name_" + ((int)this.rushId)); } }
    public string Hint      { get { return LocalizationManager.GetText("area_hint_" + ((int)this.rushId)); } }
    public string Desc      { get { return LocalizationManager.GetText("area_desc_" + ((int)this.rushId)); } }

    public MapNodeDef StartNode {
        get {
            MapAreaDef area = Map.CurrentMap.GetMapArea((int)rushId);
            MapNodeDef node = Map.CurrentMap.GetFirstNodeOfArea(area);
            return node;
        }
    }
    /// <summary>
    /// Integer division, so a max level of 100 with tierMultiple 10 gives 10. tierMultiple must not
    /// be zero.
    /// </summary>
    public int      MaxTier { get { return (DefManager.MaxLevel/this.tierMultiple); } }
    public int      CurrentPlayerTier { get { 
            int playerLevel = Game.player.GetLevel();
            // Player level 27 with tierMultiple 10 gives tier 2, so CurrentRushLevel is 10 * (2 +
            // 1) = 30.
            int playerTierLevel = Mathf.FloorToInt(((float)playerLevel/this.tierMultiple));
            return  playerTierLevel;
        }        
    }
    public int      CurrentRushLevel { get { return (this.tierMultiple * (this.CurrentPlayerTier+1)); } }
    public string   CurrentRushLevelString { get { return Game.TEXT("raid_level"); } }
    public DateTime previewDateTime {
        get {
            if (!this.initialized) {
                this.Init();
            }
            return this._previewDateTime;
        }
    }
    public bool     CanPreview {
        get {
            bool canPreview = false;
            // A preview is only possible while the span itself is not active. The check then
            // passes the preview time and the span start to ServerManager.
            if (!this.timeSpan.IsActive) {
                canPreview = ServerManager.StartAndEndWithinCurrentTime(this.previewDateTime, this.timeSpan.startDateTime);
            }

            return canPreview;
        }
    }
    public TimeSpan GetPreviewTimeLeft() {
        TimeSpan timeLeft = new TimeSpan();
        if (this.CanPreview) {
            timeLeft = ServerManager.GetTimeSpanLeft(this.timeSpan.startDateTime);
        }
        return timeLeft;
    }
    public void ModifyMonsterLevel(ref int level) {
        // Level 5 with tierMultiple 10 and starting tier 2 becomes 25.
        level = level + (this.tierMultiple * this.startingPlayerTier);
    }
    private void Init() {
        // A string that cannot be parsed leaves DateTime.MinValue.
        DateTime.TryParse(this.previewTime, out this._previewDateTime);

        if (this.timeSpan.isWeekly) {
            DateTime currentTime = ServerManager.CurrentDateTime;
            // Moves to the day of the current week that has the preview's weekday, keeping its
            // time of day. If today is Wednesday (3), a Sunday preview (0) goes back 3 days and a
            // Friday preview (5) goes forward 2.
            int dayToAdd = (int)currentTime.DayOfWeek - (int)this._previewDateTime.DayOfWeek;
            DateTime sundayTime = currentTime.AddDays(-dayToAdd);
            this._previewDateTime = new DateTime(sundayTime.Year, sundayTime.Month, sundayTime.Day, this._previewDateTime.Hour, this._previewDateTime.Minute, this._previewDateTime.Second);
        } else if (this.timeSpan.isMonthly) {
            DateTime currentTime = ServerManager.CurrentDateTime;
            // Keeps the same day in the current month, clamped to the month's length, so day 31
            // becomes 30 in a 30-day month.
            this._previewDateTime = new DateTime(currentTime.Year, currentTime.Month, Math.Min(this._previewDateTime.Day, DateTime.DaysInMonth(currentTime.Year, currentTime.Month)), this._previewDateTime.Hour, this._previewDateTime.Minute, this._previewDateTime.Second);        
        }

        this.initialized = true;
    }
}

[System.Serializable]
public class RushRewardGear {
    public int gearDefId;
    public int weight;
    [Tooltip("Flagging this as exclusive will make it show up in the Rush SubScreen as possible rewards")]
    public bool isExclusive;
}

[System.Serializable]
public class RushDefsFile : BaseDataFile
{
    public RushDef[] rushDefs = new RushDef[0];
    [NonSerialized]
    private Dictionary<int, RushDef> defDic;
    public float gemCostPerSecond = 1f;
    public int requiredRaidLevel = 10;
    public override void ProcessDataForDefEditor()
    {
        Array.Sort(this.rushDefs, delegate(RushDef a, RushDef b) {
            return (int)a.rushId - (int)b.rushId;
        });
    }
    public RushDef GetDefById(RushId id) {

        RushDef def = null;

        if (this.defDic == null) {
            this.defDic = new Dictionary<int, RushDef>();
            for (int i = 0; i < this.rushDefs.Length; i++) {
                // Add throws on duplicate rushIds, and an unknown id returns null without logging.
                this.defDic.Add((int)this.rushDefs[i].rushId, this.rushDefs[i]);
            }
        }

        if (!this.defDic.TryGetValue((int)id, out def)) {
        }

        return def;
    }
}}
