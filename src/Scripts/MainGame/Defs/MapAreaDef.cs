/*
 * Serializable description of one map area: its id, type, node count and start and end nodes,
 * difficulty, music, reward and ideal time. The display name and description are localized text
 * looked up by keys built from the id, and the asset name comes from the same id.
 * GetSkullDifficulty turns the gap between the area difficulty and the player level into a 0 to 5
 * rating.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MapAreaDef : TinyData
    {
        public const int DASH_TOWN_ID = 22;
        public const int FORGOTTEN_CAVES_ID = 8;

        public int id;
        public MapAreaType areaType;
        public int nodeCount;
        public int difficultyLevel;
        public MusicType music;
        public int startingNodeId;
        public int endingNodeId;
        public float mainPathDistance;
        public Color visualColor;

        public float idealTime;
        public int goldReward;

        [ResPath]
        public string animClipPath;

        public string Name
        {
            get
            {
                // The text key is "area_name_" followed by the id; for example, id 8 gives
                // "area_name_8".
                return Game.TEXT("area_name_" + id);
            }
        }

        public string Desc
        {
            get
            {
                return Game.TEXT("area_desc_" + id);
            }
        }

        public string AssetName
        {
            get
            {
                return "Area_" + id;
            }
        }

        /// <summary>
        /// Integer division truncates the result. For example, with difficulty 12, player level 4
        /// and 2 skulls per level, the gap of 8 gives 4 skulls. A player at or above the area level
        /// gets a zero or negative value, which is clamped to 0, and any result above 5 is capped
        /// at 5.
        /// </summary>
        public int GetSkullDifficulty(int playerLevel)
        {
            int diff = difficultyLevel - playerLevel;

            int skulls = diff / Game.Def.skullsPerPlayerLvl;

            return Mathf.Clamp(skulls, 0, 5);
        }
    }
}
