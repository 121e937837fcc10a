/*
 * Defines dungeon entries and the data file that holds them, with editor sorting by dungeonId,
 * lazily indexed lookup, and a gem price that scales with the time left before the next free play.
 */
using System;
using System.Collections.Generic;


using UnityEngine;
using CALNEVEL;



namespace CALNEVEL {
[System.Serializable]
public class DungeonDef {
    public DungeonId dungeonId;
    public int requiredPlayerLevel;
    public string propPieceSpriteName;
    public bool disabled;
    public int minuteCooldown = 30;
    public int gemCost = 25;

    public string Icon { get { return "area_icon_" + ((int)this.dungeonId); } }
    public string LargeIcon { get { return "area_icon_large_" + ((int) this.dungeonId); } }
    public string Name { get { return LocalizationManager.GetText("area_name_" + ((int)this.dungeonId)); } }
    public string Hint { get { return LocalizationManager.GetText("area_hint_" + ((int)this.dungeonId)); } }
    public string Desc { get { return LocalizationManager.GetText("area_desc_" + ((int)this.dungeonId)); } }

    /// <summary>
    /// Uses the same banding as MinigameDef.SortScore, so dungeon 2 scores 100000 - 2 + 1000 =
    /// 100998 when owned and enabled, 998 when only enabled, and -2 when disabled.
    /// </summary>
    public int SortScore() {
        var a = (int) (PlayerManager.dungeonData.GetInst((int)this.dungeonId) != null && !this.disabled ? 100000 : 000000);
        var b = (int) (this.disabled ? 0 : 1000);
        return a - (int)this.dungeonId + b;
    }
}
[System.Serializable]
public class DungeonDefsFile : BaseDataFile
{
    public DungeonDef[] dungeonDefs = new DungeonDef[0];
    /// <summary>
    /// Not serialized, so it is rebuilt on the first lookup after a load.
    /// </summary>
    [NonSerialized]
    private Dictionary<int, DungeonDef> defDic;

    public float gemCostPerSecond = 1f;
    public int GemCost {
        get {
            TimeSpan timeLeft = ServerManager.GetTimeSpanUntil(PlayerManager.dungeonData.freePlayTimestampUnix);
            // Always time-scaled with a floor of 1, so 10.2 seconds left at 1 gem per second costs
            // ceil(10.2) = 11.
            return Mathf.Max(1, Mathf.CeilToInt(gemCostPerSecond * (float)timeLeft.TotalSeconds));
        }
    }

    public override void ProcessDataForDefEditor()
    {
        Array.Sort(this.dungeonDefs, delegate(DungeonDef a, DungeonDef b) {
            return (int)a.dungeonId - (int)b.dungeonId;
        });
    }

    public DungeonDef GetDefById(DungeonId id) {

        DungeonDef def = null;

        if (this.defDic == null) {
            // Built once on the first lookup. Add throws on duplicate ids, and unknown ids return
            // null.
            this.defDic = new Dictionary<int, DungeonDef>();
            for (int i = 0; i < this.dungeonDefs.Length; i++) {
                this.defDic.Add((int)this.dungeonDefs[i].dungeonId, this.dungeonDefs[i]);
            }
        }

        if (!this.defDic.TryGetValue((int)id, out def)) {
        }

        return def;
    }
}
}
