using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The details of a chest: name, icon, level and class, the gold and gems it holds at that level; and, when the
	// chest is for sale, its price and a buy button that runs the request's buy callback.
	public class PopupChestDetails : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel DescLineOne_UILabel;
		[NonSerialized] public UILabel DescLineTwo_UILabel;
		[NonSerialized] public UILabel Level_UILabel;
		[NonSerialized] public Transform Contents_T;
		[NonSerialized] public UIGrid Contents_UIGrid;
		[NonSerialized] public Transform Buy_T;
		[NonSerialized] public TinyButton BuyChestButton_TinyButton;
		[NonSerialized] public UISprite BuyIcon_UISprite;
		[NonSerialized] public UILabel BuyVal_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIDetailsRefs _refs;
		Action _buyCallback;
		List<CmpChestReward> _contents = new List<CmpChestReward>();

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			BuyChestButton_TinyButton.clickCallback = Buy;
			_refs = new UIDetailsRefs
			{
				nameLabel = Name_UILabel, nameTinyLabel = Name_TinyLabel, icon = Icon_UISprite, frame = Frame_UISprite,
				descLineOne = DescLineOne_UILabel, descLineTwo = DescLineTwo_UILabel
			};
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			UIChestDetailsRequest chestRequest = request as UIChestDetailsRequest;
			ChestInst chest = chestRequest.chest;
			chest.SetUIInfoDetails(_refs, PlayerManager.CurrentClassInst);
			Level_UILabel.text = LocalizationManager.GetLevelAndClassString(chest.level, chest.classDefId);

			UIComponents.CleanupTinyCmpList(_contents);
			ChestDef def = chest.ChestDef;
			AddContent(CurrencyType.Gold.GetIconName(), def.minGold, def.maxGold, def.goldGrowth, chest.level);
			AddContent(CurrencyType.Gem.GetIconName(), def.minGems, def.maxGems, def.gemGrowth, chest.level);
			Contents_UIGrid.Reposition();

			_buyCallback = chestRequest.buyCallback;
			Buy_T.SetActive(_buyCallback != null);
			BuyVal_UILabel.text = chestRequest.buyCost;
			BuyIcon_UISprite.spriteName = chestRequest.costType.GetIconName();
		}

		// the amounts a chest of that level holds: the def's range, grown by level
		void AddContent(string icon, int min, int max, float growth, int level)
		{
			if (max <= 0)
			{
				return;
			}
			int bonus = (int)(growth * (level - 1));
			CmpChestReward content = CmpChestReward.Spawn(Contents_T);
			content.SetContent(icon, min + bonus, max + bonus);
			_contents.Add(content);
		}

		void Buy()
		{
			Action buy = _buyCallback;
			Close();
			buy.SafeInvoke();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			_buyCallback = null;
			UIComponents.CleanupTinyCmpList(_contents);
		}
	}
}
