using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	// Shows the rewards just collected (Game.HandleRewards has already given them to the player): the chest opening,
	// the gold, gems and xp, the items and gear. On closing, gear that found no room goes to the item transfer screen
	// before the reward sequence is over.
	public class PopupBonusCollected : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UITinyAnimator Chest_UITinyAnimator;
		[NonSerialized] public TinyUIAnim LevelUp_TinyUIAnim;
		[NonSerialized] public Transform Gold_T;
		[NonSerialized] public Transform Gems_T;
		[NonSerialized] public Transform Xp_T;
		[NonSerialized] public UILabel GoldVal_UILabel;
		[NonSerialized] public UILabel GemsVal_UILabel;
		[NonSerialized] public UILabel XpVal_UILabel;
		[NonSerialized] public UILabel Loot_UILabel;
		[NonSerialized] public TinyButton OkButton_TinyButton;

		UIBonusCollectedRequest _request;

		void Awake()
		{
			InstaFindFields();
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UIBonusCollectedRequest;
			RewardData rewards = _request.rewardData;

			Gold_T.SetActive(rewards.gold > 0);
			GoldVal_UILabel.text = rewards.gold.ToCommaString();
			Gems_T.SetActive(rewards.gems > 0);
			GemsVal_UILabel.text = rewards.gems.ToCommaString();
			Xp_T.SetActive(rewards.xp > 0);
			XpVal_UILabel.text = rewards.xp.ToCommaString();

			StringBuilder loot = new StringBuilder();
			AddLootLines(loot, rewards.items);
			AddLootLines(loot, rewards.gear);
			AddLootLines(loot, rewards.pendingGear);
			Loot_UILabel.text = loot.ToString();

			LevelUp_TinyUIAnim.SetActive(_request.showLevelUpEffect);
		}

		static void AddLootLines(StringBuilder text, ILootDrop[] loot)
		{
			if (loot == null)
			{
				return;
			}
			for (int i = 0; i < loot.Length; i++)
			{
				if (text.Length > 0)
				{
					text.Append('\n');
				}
				text.Append(loot[i].GetLootDropMiniLootName());
			}
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			UITinyAnimClip chestClip = _request.chestOpenClip != null ? _request.chestOpenClip : ChestDef.GetChestOpenClip(null);
			if (chestClip != null)
			{
				Chest_UITinyAnimator.PlayOneShotAnim(chestClip, 1f, null);
			}
			if (_request.showLevelUpEffect)
			{
				LevelUp_TinyUIAnim.PlayAnimation(UIAnimationType.LevelUpText);
			}
			Audio.PlaySound(SoundFXType.BattleChestCollect);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			UIBonusCollectedRequest request = _request;
			_request = null;
			if (request == null)
			{
				return;
			}
			request.bonusPopupClosedCallback.SafeInvoke();
			GearInstance[] pendingGear = request.rewardData.pendingGear;
			if (pendingGear != null && pendingGear.Length > 0)
			{
				request.itemTransferShowCallback.SafeInvoke();
				UI.ShowLootTransferScreen(LootTransferMode.Rewards, pendingGear, request.onRewardSequenceFinish);
			}
			else
			{
				request.onRewardSequenceFinish.SafeInvoke();
			}
		}
	}
}
