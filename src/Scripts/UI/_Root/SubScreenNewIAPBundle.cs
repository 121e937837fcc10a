using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A new bundle of the IAP shop, offered once on the game screen: its name, description, picture and store price,
	// the gold, gems and other rewards it holds. Buy goes through the store like the shop's own bundles and closes
	// on a successful purchase.
	public class SubScreenNewIAPBundle : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Main_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UILabel Description_UILabel;
		[NonSerialized] public UISprite Image_UISprite;
		[NonSerialized] public UILabel Price_UILabel;
		[NonSerialized] public Transform GoldContainer_T;
		[NonSerialized] public UILabel GoldContainer_LBL_UILabel;
		[NonSerialized] public Transform GemContainer_T;
		[NonSerialized] public UILabel GemContainer_LBL_UILabel;
		[NonSerialized] public Transform ItemGrid_T;
		[NonSerialized] public UIGrid ItemGrid_UIGrid;
		[NonSerialized] public TinyButton BuyBundleButton_TinyButton;
		[NonSerialized] public TinyButton CloseBundleButton_TinyButton;

		IAPShopBundleDef _bundle;
		List<CmpRewardSlot> _rewards = new List<CmpRewardSlot>();

		void Awake()
		{
			InstaFindFields();
			transInPos = UIPosition.BottomCenter;
			transOutPos = UIPosition.BottomCenter;
			BuyBundleButton_TinyButton.clickCallback = Buy;
			CloseBundleButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_bundle = (request as UIShowNewBundlesRequest).newBundle;
			// offered once: from here on the bundle is seen, on this device too
			Game.localDataInstance.seenBundleIds.Add(_bundle.id);
			Game.SaveLocalDataToDisk();
			Name_UILabel.text = _bundle.LocalizedName;
			Description_UILabel.text = _bundle.LocalizedDesc;
			Image_UISprite.spriteName = _bundle.iconImage;
			Price_UILabel.text = UnityServices.GetProduct(_bundle.identifier).localizedPrice;
			GoldContainer_T.SetActive(_bundle.GoldAmount > 0);
			GoldContainer_LBL_UILabel.text = _bundle.GoldAmount.ToCommaString();
			GemContainer_T.SetActive(_bundle.GemAmount > 0);
			GemContainer_LBL_UILabel.text = _bundle.GemAmount.ToCommaString();
			UIComponents.CleanupTinyCmpList(_rewards);
			CmpIAPShopBundle.CreateBundleRewards(_bundle, ItemGrid_T, ItemGrid_UIGrid, _rewards);
		}

		void Buy()
		{
			if (_bundle != null && !InnerScreenShop.instance.makingPurchase)
			{
				CmpIAPShopBundle.PurchaseBundle(_bundle, Close);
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
			_bundle = null;
			UIComponents.CleanupTinyCmpList(_rewards);
		}
	}
}
