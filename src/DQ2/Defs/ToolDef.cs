/*
 * Battle tool definitions and their per-tool modification lists, loaded as a ToolDefsDataFile. A
 * tool's id doubles as its BattleToolType value and as the suffix of its localization and icon
 * keys.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
    #region ToolDef
    [System.Serializable]
    public class ToolDef
    {
        public const int BOOMERANG_ID = 0;

        public int id;
        public bool disabled;

        public int[] modificationDefIds;

        public string onUseAnimation = "tool_";
        public List<DelayedSoundFX> useSounds;

        // Upgrades
        public int goldUpgradeBaseCost;
        public int goldUpgradeGrowthCost;
        public UpgradeDef upgradeData;

        // Localization
        public string LocalizedName { get { return LocalizationManager.GetText("tool_name_" + id); } }
        public string LocalizedDescription { get { return LocalizationManager.GetText("tool_desc_" + id); } }
        public string LocalizedUpgradeDescription { get { return LocalizationManager.GetText("tool_upgrade_desc_" + id); } }

        // Icon name
        public string Icon { get { return "tool_icon_" + id.ToString(); } }

        // Type
        public BattleToolType ToolType { get { return (BattleToolType)id; } }

        /// <summary>
        /// The first entry of modificationDefIds is the default, so an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int DefaultModDefId { get { return modificationDefIds[0]; } }

        /// <summary>
        /// Delegates to upgradeData.Init, so upgradeData must be set before this is called.
        /// </summary>
        public void Initialize()
        {
            upgradeData.Init();
        }
    }
    #endregion

    [System.Serializable]
    public class ToolDefsDataFile : BaseDataFile
    {
        public int maxToolLevel = 99;

        public ToolDef[] toolDefs;
        public BoomerangModDef[] boomerangMods;
        public MagicBowModDef[] magicBowMods;
        public ArcaneSpellbookModDef[] arcaneSpellbookMods;
        public AncientUrnModDef[] ancientUrnMods;
        public MegaHammerModDef[] megaHammerMods;

        public override void ProcessDataForDefEditor()
        {
            // Sorts toolDefs in place by ascending id; the mod arrays keep their order.
            System.Array.Sort(toolDefs, (a, b) => (a.id - b.id));
        }
    }
}
