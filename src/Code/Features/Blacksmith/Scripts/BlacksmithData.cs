/*
 * Holds blacksmith configuration and the formulas that scale its values by level.
 * BlacksmithDataFile.Initialize builds an id lookup of every BlacksmithDef and calls each def's
 * Initialize, which builds that def's forge lookup. GetDef and GetForgeDef only work after that
 * call, and they return null for unknown ids. Item amounts, trade times and costs all use base +
 * (level - 1) * growth, rounded up and never below 1. BlacksmithForgeInst records one forge job by
 * its def ids, its level and its completion time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [System.Serializable]
    public class BlacksmithItemDef
    {
        public int itemDefId;
        public int baseAmount;
        public float growthAmount;

        public int GetItemAmount(int level)
        {
            // Level 1 yields baseAmount. For example, base 3, growth 1.5 and level 4 give 3 + 3 *
            // 1.5 = 7.5, which rounds up to 8. The floor of 1 holds even when the base is 0 or the
            // growth is negative.
            return Mathf.Max(1, Mathf.CeilToInt((((float)baseAmount) + (((float)(level - 1)) * growthAmount))));
        }
    }

    [System.Serializable]
    public class BlacksmithForgeDef
    {
        public int id;
        public int requiredLevel = -1;
        public BlacksmithItemDef[] tradeInItems;
        public ForgingRewardType rewardType;
        public int baseTimeSeconds;
        public float growthTimeSeconds;
        public CurrencyType currencyType;
        public int baseCost;     
        public float growthCost;

        public string GetLocalizedName(int level, CharacterClass currentClass)
        {
            var displayTemplate = LocalizationManager.GetText("forge_name_" + id);
            var className = currentClass.LocalizedName();
            // The localized template may contain {LEVEL} and {CLASS} placeholders, which are
            // replaced here.
            string name = displayTemplate.Replace("{LEVEL}", level.ToString()).Replace("{CLASS}", className);
            return name;
        }

        public int GetTradeTimeSeconds(int level)
        {
            return Mathf.Max(1, Mathf.CeilToInt((((float)baseTimeSeconds) + (((float)(level - 1)) * growthTimeSeconds))));
        }

        public int GetCost(int level)
        {
            // Same scaling as the other getters: base 100, growth 25 and level 3 give 100 + 2 * 25
            // = 150.
            return Mathf.Max(1, Mathf.CeilToInt(baseCost + (((float)(level - 1)) * growthCost)));
        }
    }

    [System.Serializable]
    public class BlacksmithDef
    {
        public int id;
        public bool disabled;
        public bool isDashTownBlacksmith;
        public List<int> enabledForgeDefIds;
        public BlacksmithForgeDef[] forgeDefs;

        private Dictionary<int, BlacksmithForgeDef> _forgeDefsById;

        public void Initialize()
        {
            _forgeDefsById = new Dictionary<int, BlacksmithForgeDef>();
            for (int i = 0; i < forgeDefs.Length; i++)
            {
                var forgeDef = forgeDefs[i];
                // If two forge defs share an id, the later one in the array overwrites the earlier
                // one.
                _forgeDefsById[forgeDef.id] = forgeDef;
            }
        }

        public BlacksmithForgeDef GetForgeDef(int defId)
        {
            BlacksmithForgeDef retVal = null;
            // On a miss, TryGetValue leaves retVal null. Initialize must run first, otherwise the
            // dictionary is still null.
            _forgeDefsById.TryGetValue(defId, out retVal);
            return retVal;
        }
    }

    [System.Serializable]
    public class BlacksmithDataFile : BaseDataFile
    {
        /// <summary>
        /// The default rate is 1/600 gem per second, which is one gem per ten minutes.
        /// </summary>
        public float gemCostPerSecond = 1f / 600;
        public BlacksmithDef[] defs;

        private Dictionary<int, BlacksmithDef> _defsById;

        public void Initialize()
        {
            _defsById = new Dictionary<int, BlacksmithDef>();
            for (int i = 0; i < defs.Length; i++)
            {
                var def = defs[i];
                // Each def is initialized here, so its forge lookup is ready before GetForgeDef is
                // used.
                def.Initialize();
                _defsById[def.id] = def;
            }
        }

        public BlacksmithDef GetDef(int defId)
        {
            BlacksmithDef retVal = null;
            _defsById.TryGetValue(defId, out retVal);
            return retVal;
        }

        public int GetSpeedUpGemCost(int secondsLeft)
        {
            int gemsCost = Mathf.CeilToInt(gemCostPerSecond * secondsLeft);
            // For example, 1500 seconds at 1/600 gives 2.5, which rounds up to 3 gems. Zero or
            // negative time still costs 1.
            return Mathf.Max(1, gemsCost);
        }
    }

    [System.Serializable]
    public class BlacksmithForgeInst
    {
        public int blacksmithDefId;
        public int forgeDefId;
        public int level;
        public int completeUnixTimestamp;
    }
}
