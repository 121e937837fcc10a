/*
 * Achievement definitions loaded as a PlayerAchievementFile. Each def has a goals array whose
 * length gives MaxLevel and whose last entry gives TotalProgress, and it builds its text and icon
 * keys from its id.
 */
using UnityEngine;

namespace CALNEVEL
{
    #region PlayerAchievementDef
    [System.Serializable]
    public class PlayerAchievementDef
    {
        public int id;

        public string platformId;
        public bool secret;
        public int gemsPerLevel;

        public int[] goals;

        public bool immediateSyncOnLevelUp = false;

        public int sortOrder;
        public bool disable;

        // Computed Properties
        public int MaxLevel { get { return goals.Length; } }
        public string Name { get { return LocalizationManager.GetText("achievement_name_" + id.ToString()); } }
        public string Desc {
            get {
                var descLocalized = LocalizationManager.GetText("achievement_desc_" + id.ToString());
                // The localized description is passed through QuestManager.GetQuestText with the
                // given tag string before it is returned.
                descLocalized = QuestManager.GetQuestText(descLocalized, "[fad213]");
                return descLocalized;
            }
        }
        public string Icon { get { return "achievement_icon_" + id.ToString(); } }

        /// <summary>
        /// goals {10, 50, 100} gives MaxLevel 3 and TotalProgress 100, while an empty array gives 0
        /// for both.
        /// </summary>
        public int TotalProgress { get { return goals.Length > 0 ? goals[goals.Length - 1] : 0; } }
    }
    #endregion

    #region PlayerAchievementFile
    [System.Serializable]
    public class PlayerAchievementFile : BaseDataFile
    {
        public PlayerAchievementDef[] defs;

        public override void ProcessDataForDefEditor()
        {
            // Sorts defs in place by ascending id.
            System.Array.Sort(defs, (a, b) => (a.id - b.id));
        }
    }
    #endregion
}
