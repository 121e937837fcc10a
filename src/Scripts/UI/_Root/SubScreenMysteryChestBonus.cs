using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	// A mystery chest the player found: its picture, the gold it is sure to hold and its rewards. Open asks the server
	// to open it; the gold comes as the server's new balance, the other rewards as the chest lists them, all shown by
	// Game.HandleRewards, after which the request's onComplete runs (at once if the chest is left closed).
	public class SubScreenMysteryChestBonus : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Main_T;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel GuaranteedGold_UILabel;
		[NonSerialized] public UILabel Rewards_UILabel;
		[NonSerialized] public TinyButton OpenChestButton_TinyButton;
		[NonSerialized] public TinyButton CloseChestButton_TinyButton;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

		MysteryChestInst _chest;
		Action _onComplete;
		bool _inRequest;
		bool _opened;

		void Awake()
		{
			InstaFindFields();
			transInPos = UIPosition.BottomCenter;
			transOutPos = UIPosition.BottomCenter;
			OpenChestButton_TinyButton.clickCallback = Open;
			CloseChestButton_TinyButton.clickCallback = TryClose;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			UIShowMysteryChestPopupRequest chestRequest = request as UIShowMysteryChestPopupRequest;
			_chest = chestRequest.mysteryChest;
			_onComplete = chestRequest.onComplete;
			_inRequest = false;
			_opened = false;
			Icon_UISprite.atlas = _chest.GetIconAtlas();
			Icon_UISprite.spriteName = _chest.GetIconName();
			GuaranteedGold_UILabel.text = LocalizationManager.GetText("ui_common_gold_bonus").Replace("{AMOUNT}", _chest.guaranteedGold.ToCommaString());
			StringBuilder rewards = new StringBuilder();
			for (int i = 0; i < _chest.rewards.Length; i++)
			{
				if (i > 0)
				{
					rewards.Append('\n');
				}
				rewards.Append(_chest.rewards[i].Name);
			}
			Rewards_UILabel.text = rewards.ToString();
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
		}

		void Open()
		{
			if (_inRequest || _opened)
			{
				return;
			}
			_inRequest = true;
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			OpenMysteryChestRequest request = new OpenMysteryChestRequest
			{
				function = "BattleService.OpenMysteryChest",
				id = _chest.id
			};
			ServerManager.SendRequest(request, json =>
			{
				_inRequest = false;
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
				OpenMysteryChestResponse response = JsonUtility.FromJson<OpenMysteryChestResponse>(json);
				if (response.success)
				{
					_opened = true;
					PlayerManager.RemoveMysteryChest(_chest);
					RewardData rewards = ChestRewards(response.newGoldBalance - PlayerManager.Gold);
					Action onComplete = _onComplete;
					Close();
					Game.HandleRewards(rewards, null, null, onComplete);
				}
			});
		}

		// what the chest holds as rewards: the gold the server gave, and the chest's gems, xp, items and gear
		RewardData ChestRewards(long gold)
		{
			RewardData rewards = new RewardData { valid = true, gold = gold };
			List<ItemInst> items = new List<ItemInst>();
			List<GearInstance> gear = new List<GearInstance>();
			for (int i = 0; i < _chest.rewards.Length; i++)
			{
				RewardDef reward = _chest.rewards[i];
				switch (reward.rewardType)
				{
					case RewardType.Gems:
						rewards.gems += reward.amount;
						break;
					case RewardType.XP:
						rewards.xp += reward.amount;
						break;
					case RewardType.Item:
						items.Add(new ItemInst { itemDefId = reward.defId, count = reward.amount });
						break;
					case RewardType.ServerGearInstance:
						if (reward.serverGearInstance != null)
						{
							gear.Add(reward.serverGearInstance);
						}
						break;
				}
			}
			rewards.items = items.ToArray();
			rewards.gear = gear.ToArray();
			return rewards;
		}

		void TryClose()
		{
			if (!_inRequest)
			{
				Close();
			}
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			yield return MoveInCR(Main_T);
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite));
			yield return MoveOutCR(Main_T);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			Action onComplete = _onComplete;
			_onComplete = null;
			if (!_opened)
			{
				onComplete.SafeInvoke();
			}
		}
	}
}
