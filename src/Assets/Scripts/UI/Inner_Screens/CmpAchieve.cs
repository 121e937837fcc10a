using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// An achievement of the handbook: name, description, progress toward the next goal, and a claim mark when a
	/// reached level has not been rewarded yet (canClaim). Prefab Resources/UI/Components/CmpAchieve: children
	/// "Button" (TinyButton, UISprite, BoxCollider2D), "Name", "Desc", "Progress" (UILabel), "ProgressBar"
	/// (UISprite, filled), "Claim" (shown when it can be claimed), "CollectEffect" (TinyUIAnim).
	/// </summary>
	public class CmpAchieve : TinyCmp
	{
		const string CMP_NAME = "CmpAchieve";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyButton button;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UILabel Desc_UILabel;
		[NonSerialized] public UILabel Progress_UILabel;
		[NonSerialized] public UISprite ProgressBar_UISprite;
		[NonSerialized] public Transform Claim_T;
		[NonSerialized] public TinyUIAnim CollectEffect_TinyUIAnim;

		[NonSerialized] public int index;
		[NonSerialized] public PlayerAchievementDef achieveDef;
		[NonSerialized] public PlayerAchievementInst achieveInst;
		[NonSerialized] public bool canClaim;

		public static CmpAchieve Spawn(Transform parent)
		{
			CmpAchieve cmp = UIComponents.ObjFromPrefab<CmpAchieve>(ref prefab, CMP_NAME, parent) as CmpAchieve;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.button = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "Button_TinyButton", dic);
				cmp.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
				cmp.Desc_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Desc_UILabel", dic);
				cmp.Progress_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Progress_UILabel", dic);
				cmp.ProgressBar_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ProgressBar_UISprite", dic);
				cmp.Claim_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Claim_T", dic);
				cmp.CollectEffect_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "CollectEffect_TinyUIAnim", dic);
			}
			cmp.CollectEffect_TinyUIAnim.gameObject.SetActive(false);
			return cmp;
		}

		// as many slots as achievements, numbered in order
		public static void Populate(List<CmpAchieve> slots, Transform parent, int count)
		{
			UIComponents.CleanupTinyCmpList(slots);
			for (int i = 0; i < count; i++)
			{
				CmpAchieve slot = Spawn(parent);
				slot.index = i;
				slot.transform.SetSiblingIndex(i);
				slots.Add(slot);
			}
		}

		public void Refresh()
		{
			achieveInst = PlayerManager.playerAchievements.GetAchieve(achieveDef.id);
			int level = achieveInst != null ? achieveInst.rewardedLevel : 0;
			int progress = achieveInst != null ? achieveInst.progress : 0;
			int goal = achieveDef.goals[Mathf.Min(level, achieveDef.goals.Length - 1)];
			bool hidden = achieveDef.secret && progress < achieveDef.goals[0];
			Name_UILabel.text = hidden ? "???" : achieveDef.Name;
			Desc_UILabel.text = hidden ? string.Empty : achieveDef.Desc;
			Progress_UILabel.text = Mathf.Min(progress, goal).ToString() + "/" + goal.ToString();
			ProgressBar_UISprite.fillAmount = goal > 0 ? Mathf.Clamp01(progress / (float)goal) : 1f;
			canClaim = achieveInst != null && achieveInst.ReachedLevel > achieveInst.rewardedLevel;
			Claim_T.gameObject.SetActive(canClaim);
		}

		public void PlayCollectEffect()
		{
			CollectEffect_TinyUIAnim.gameObject.SetActive(true);
			CollectEffect_TinyUIAnim.onAnimationFinished = () => CollectEffect_TinyUIAnim.gameObject.SetActive(false);
			CollectEffect_TinyUIAnim.PlayAnimation(UIAnimationType.Achievement);
			UI.ShowFireworks(ProgressBar_UISprite, 3);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
