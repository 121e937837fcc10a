using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A line of a leaderboard: rank, name and score of a player, the player's own line highlighted.
	// Prefab Resources/UI/Components/CmpLeaderboardEntry: a UIWidget on the root (its height is the line's);
	// children "Rank", "Name", "Score" (UILabel), "Highlight" (shown on the player's own line).
	public class CmpLeaderboardEntry : TinyCmp
	{
		const string CMP_NAME = "CmpLeaderboardEntry";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UIWidget CmpLeaderboardEntry_UIWidget;
		[NonSerialized] public UILabel Rank_UILabel;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UILabel Score_UILabel;
		[NonSerialized] public Transform Highlight_T;

		public int Height { get { return CmpLeaderboardEntry_UIWidget.height; } }

		public static CmpLeaderboardEntry Spawn(Transform parent)
		{
			CmpLeaderboardEntry cmp = UIComponents.ObjFromPrefab<CmpLeaderboardEntry>(ref prefab, CMP_NAME, parent) as CmpLeaderboardEntry;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.CmpLeaderboardEntry_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpLeaderboardEntry_UIWidget", dic);
				cmp.Rank_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Rank_UILabel", dic);
				cmp.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
				cmp.Score_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Score_UILabel", dic);
				cmp.Highlight_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Highlight_T", dic);
			}
			return cmp;
		}

		public void SetContent(LeaderboardType type, LeaderboardEntryData data)
		{
			Rank_UILabel.text = data.rank.ToString();
			Name_UILabel.text = data.displayData != null ? data.displayData.name : string.Empty;
			Score_UILabel.text = data.GetScoreString(type);
			Highlight_T.gameObject.SetActive(data.playerId == PlayerManager.PlayerId);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
