using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{

    public class CmpGuildRankListing : TinyCmp
    {
        #region Variables
        // Static
        private const string CMP_NAME = "CmpGuildRankListing";
        private static GameObject prefab = null;

            // Instafind
    	[NonSerialized]
    	public bool instafound = false;

	[NonSerialized]public TinyLabel GuildRankLabel_TinyLabel;
	[NonSerialized]public TinyLabel RankMovementLabel_TinyLabel;
	[NonSerialized]public TinyLabel GuildName_TinyLabel;
	[NonSerialized]public TinyLabel GuildPointsLabel_TinyLabel;
	[NonSerialized]public Transform CmpGuildRankListing_T;
	[NonSerialized]public Transform GuildRank_BG_T;
	[NonSerialized]public Transform GuildRankLabel_T;
	[NonSerialized]public Transform RankMovementIcon_T;
	[NonSerialized]public Transform RankMovementLabel_T;
	[NonSerialized]public Transform GuildIcon_T;
	[NonSerialized]public Transform GuildName_T;
	[NonSerialized]public Transform GuildPointsLabel_T;
	[NonSerialized]public Transform TrophyIcon_T;
	[NonSerialized]public UILabel GuildRankLabel_UILabel;
	[NonSerialized]public UILabel RankMovementLabel_UILabel;
	[NonSerialized]public UILabel GuildName_UILabel;
	[NonSerialized]public UILabel GuildPointsLabel_UILabel;
	[NonSerialized]public UISprite GuildRank_BG_UISprite;
	[NonSerialized]public UISprite RankMovementIcon_UISprite;
	[NonSerialized]public UISprite GuildIcon_UISprite;
	[NonSerialized]public UISprite TrophyIcon_UISprite;
	[NonSerialized]public UIWidget CmpGuildRankListing_UIWidget;
	
                  // Instance
        
            private GuildTimeSpans _rankedOn;
            private GuildRankData _guildRankData;
        #endregion

        # region MonoBehaviour Methods
        private void Instafind()
        {


			Dictionary<string, Component> dic;
			InstaFinderUtils.DicAll(gameObject, out dic);
				instafound = true;

			GuildRankLabel_TinyLabel = dic["GuildRankLabel_TinyLabel"] as TinyLabel;
			RankMovementLabel_TinyLabel = dic["RankMovementLabel_TinyLabel"] as TinyLabel;
			GuildName_TinyLabel = dic["GuildName_TinyLabel"] as TinyLabel;
			GuildPointsLabel_TinyLabel = dic["GuildPointsLabel_TinyLabel"] as TinyLabel;
			CmpGuildRankListing_T = dic["CmpGuildRankListing_T"] as Transform;
			GuildRank_BG_T = dic["GuildRank_BG_T"] as Transform;
			GuildRankLabel_T = dic["GuildRankLabel_T"] as Transform;
			RankMovementIcon_T = dic["RankMovementIcon_T"] as Transform;
			RankMovementLabel_T = dic["RankMovementLabel_T"] as Transform;
			GuildIcon_T = dic["GuildIcon_T"] as Transform;
			GuildName_T = dic["GuildName_T"] as Transform;
			GuildPointsLabel_T = dic["GuildPointsLabel_T"] as Transform;
			TrophyIcon_T = dic["TrophyIcon_T"] as Transform;
			GuildRankLabel_UILabel = dic["GuildRankLabel_UILabel"] as UILabel;
			RankMovementLabel_UILabel = dic["RankMovementLabel_UILabel"] as UILabel;
			GuildName_UILabel = dic["GuildName_UILabel"] as UILabel;
			GuildPointsLabel_UILabel = dic["GuildPointsLabel_UILabel"] as UILabel;
			GuildRank_BG_UISprite = dic["GuildRank_BG_UISprite"] as UISprite;
			RankMovementIcon_UISprite = dic["RankMovementIcon_UISprite"] as UISprite;
			GuildIcon_UISprite = dic["GuildIcon_UISprite"] as UISprite;
			TrophyIcon_UISprite = dic["TrophyIcon_UISprite"] as UISprite;
			CmpGuildRankListing_UIWidget = dic["CmpGuildRankListing_UIWidget"] as UIWidget;
        }
        #endregion

        #region Public API Methods
        /// <summary>
		/// Spawn factory for this component. Parent is only set at creation.
		/// </summary>
		/// <param name="parent">Transform to parent this component to at creation.</param>
		public static CmpGuildRankListing Spawn(Transform parent)
		{
			// Get /////////////////////////////
			CmpGuildRankListing result = UIComponents.ObjFromPrefab<CmpGuildRankListing>(ref prefab, CMP_NAME, parent) as CmpGuildRankListing;
			
			// Initialize ////////////////////////////////
			if(!result.instafound)
			{
				result.Instafind();
			}

			// Go //////////////////////
			return result;
		}

        public void SetContent(GuildRankData guildRankData, GuildTimeSpans rankType)
        {
            _guildRankData = guildRankData;
            _rankedOn = rankType;

            int rank = guildRankData.rank;
            int previousRank = guildRankData.previousRank;
            int trophies = guildRankData.trophies;
            int delta = previousRank - rank;
            GuildRankLabel_UILabel.text = rank.ToString();
            RankMovementLabel_UILabel.text = Mathf.Abs(delta).ToString();
            RankMovementIcon_T.gameObject.SetActive(delta != 0);
            RankMovementIcon_UISprite.spriteName = delta > 0 ? "icon_attr_increase" : "icon_attr_decrease";
            GuildName_UILabel.text = guildRankData.guildName;
            GuildIcon_UISprite.spriteName = "guild_icon_" + guildRankData.guildIconId;
            GuildPointsLabel_UILabel.text = trophies.ToString();
        }

        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, CMP_NAME);

        }
        #endregion

        #region Private Methods
        #endregion
    }
}
