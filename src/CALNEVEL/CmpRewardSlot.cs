using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A reward of a bundle: the icon of the gear, key item, tool, item or chest given, and the amount.
	/// Prefab Resources/UI/Components/CmpRewardSlot: children "Icon" (UISprite), "Amount" (UILabel).
	/// </summary>
	public class CmpRewardSlot : TinyCmp
	{
		const string CMP_NAME = "CmpRewardSlot";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel Amount_UILabel;

		public static CmpRewardSlot Spawn(Transform parent)
		{
			CmpRewardSlot cmp = UIComponents.ObjFromPrefab<CmpRewardSlot>(ref prefab, CMP_NAME, parent) as CmpRewardSlot;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Amount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Amount_UILabel", dic);
			}
			return cmp;
		}

		public void SetContent(RewardDef reward)
		{
			Icon_UISprite.atlas = reward.rewardType == RewardType.KeyItem ? Game.Def.miscAtlas : Game.Def.uiAtlas;
			Icon_UISprite.spriteName = IconOf(reward);
			Amount_UILabel.text = reward.amount > 1 ? "x" + reward.amount.ToString() : string.Empty;
		}

		static string IconOf(RewardDef reward)
		{
			switch (reward.rewardType)
			{
				case RewardType.GearDefId:
					return DefManager.GetGearDef(reward.defId).IconSpriteName;
				case RewardType.KeyItem:
					return DefManager.GetKeyItemDef(reward.defId).Icon;
				case RewardType.Tool:
					return DefManager.GetToolDef(reward.defId).Icon;
				case RewardType.Item:
					return DefManager.GetItemDef(reward.defId).IconSpriteName;
				case RewardType.Chest:
					return DefManager.GetChestDef(reward.defId).IconSpriteName;
			}
			return string.Empty;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
