using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The progress toward the next chest of a distance event. Prefab Resources/UI/Components/CmpDistanceEvent:
	/// children "Bar" (UISprite, filled), "ChestIcon" (UISprite), "Distance" (UILabel).
	/// </summary>
	public class CmpDistanceEvent : TinyCmp
	{
		const string CMP_NAME = "CmpDistanceEvent";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpDistanceEvent_T;
		[NonSerialized] public UISprite Bar_UISprite;
		[NonSerialized] public UISprite ChestIcon_UISprite;
		[NonSerialized] public UILabel Distance_UILabel;

		public static CmpDistanceEvent Spawn(Transform parent)
		{
			CmpDistanceEvent cmp = UIComponents.ObjFromPrefab<CmpDistanceEvent>(ref prefab, CMP_NAME, parent) as CmpDistanceEvent;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.CmpDistanceEvent_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpDistanceEvent_T", dic);
				cmp.Bar_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bar_UISprite", dic);
				cmp.ChestIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ChestIcon_UISprite", dic);
				cmp.Distance_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Distance_UILabel", dic);
			}
			return cmp;
		}

		public void SetContent(ChestDistanceEventInst eventInst)
		{
			ChestDistanceRewardDef reward = eventInst.CurrentReward;
			bool hasReward = reward != null;
			Bar_UISprite.fillAmount = hasReward && reward.distance > 0 ? Mathf.Clamp01(eventInst.progress / reward.distance) : 1f;
			ChestIcon_UISprite.spriteName = hasReward ? reward.iconName : string.Empty;
			Distance_UILabel.text = hasReward ? ((int)eventInst.progress).ToString() + "/" + reward.distance.ToString() : string.Empty;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
