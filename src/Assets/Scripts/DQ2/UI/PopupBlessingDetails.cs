using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A blessing of the shop: name, icon, description, how long it lasts and the time left of an active one. Buy
	/// activates it on the server (free when its free use is ready), paid in gold or gems.
	/// </summary>
	public class PopupBlessingDetails : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel Description_UILabel;
		[NonSerialized] public UILabel Duration_UILabel;
		[NonSerialized] public UILabel TimeLeft_UILabel;
		[NonSerialized] public TinyButton BuyButton_TinyButton;
		[NonSerialized] public UILabel BuyCost_UILabel;
		[NonSerialized] public UISprite BuyCurrencyIcon_UISprite;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		IAPShopBlessingDef _def;
		bool _inServerRequest;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = CloseThis;
			BuyButton_TinyButton.clickCallback = Buy;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_def = (request as PopupBlessingDetailsRequest).def;
			Name_UILabel.text = _def.GetIAPShopName();
			Icon_UISprite.atlas = _def.GetIAPShopUIAtlas();
			Icon_UISprite.spriteName = _def.GetIAPShopSpriteName();
			Description_UILabel.text = _def.blessingDef.LocalizedDesc;
			Duration_UILabel.text = _def.GetIAPItemDuration();
			_inServerRequest = false;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			Refresh();
		}

		void Refresh()
		{
			BlessingInst inst = PlayerManager.GetBlessingInst(_def.blessingId);
			TimeLeft_UILabel.text = inst != null && !inst.Expired ? inst.GetActiveEffectTimeLeft() : string.Empty;
			bool free = BlessingInst.HasFreeUse(inst, _def.blessingDef);
			BuyCost_UILabel.text = free ? LocalizationManager.GetText("ui_common_free") : _def.GetIAPShopCostString();
			BuyCurrencyIcon_UISprite.spriteName = free ? string.Empty : _def.GetIAPShopCurrencyIcon();
			BuyButton_TinyButton.SetActive(!_inServerRequest);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (_def != null && state == State.Active)
			{
				Refresh();
			}
		}

		void Buy()
		{
			if (_inServerRequest)
			{
				return;
			}
			bool free = BlessingInst.HasFreeUse(PlayerManager.GetBlessingInst(_def.blessingId), _def.blessingDef);
			int cost = _def.GetIAPShopCost();
			if (!free && _def.GetIAPShopCurrencyType() == CurrencyType.Gem && PlayerManager.Gems < cost)
			{
				UI.ShowNotEnoughGems(true, Close, null);
				return;
			}
			if (!free && _def.GetIAPShopCurrencyType() == CurrencyType.Gold && PlayerManager.Gold < cost)
			{
				UI.ShowNotEnoughGoldPopup("BlessingDetails", cost, Buy, () => UI.ShowNotEnoughGems());
				return;
			}
			_inServerRequest = true;
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			BlessingActivateRequest request = new BlessingActivateRequest
			{
				function = "IAPShopService.ActivateBlessing",
				blessingId = _def.blessingId,
				salesDef = _def.salesDef,
				freeUse = free
			};
			ServerManager.SendRequest(request, OnActivated, error =>
			{
				_inServerRequest = false;
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
			});
		}

		void OnActivated(string json)
		{
			_inServerRequest = false;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			BlessingActivateResponse response = JsonUtility.FromJson<BlessingActivateResponse>(json);
			if (!response.success)
			{
				return;
			}
			PlayerManager.SetGoldAndGemsFromServer(response.goldBalance, response.gemBalance, true);
			PlayerManager.UpdateBlessings(response.activeBlessings);
			MetricManager.Submit(MetricType.IAPBlessingPurchased, "Id", "Id_" + response.blessingId);
			CmpUIAnim.ShowStarBurst(Icon_UISprite.transform.position, Icon_UISprite.transform);
			if (InnerScreenPlayer.instance != null)
			{
				InnerScreenPlayer.instance.PlayPaletteAnim(_def.blessingDef.GetPurchasePaletteAnim());
			}
			if (InnerScreenShop.instance != null)
			{
				InnerScreenShop.instance.Refresh(false, false);
			}
			Refresh();
		}

		void CloseThis()
		{
			if (!_inServerRequest)
			{
				Close();
			}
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
	}
}
