using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A purchase lacks gold (and maybe materials): shows what is missing and its price in gems. Buy gets it from the
	/// server, then retryPurchaseCallback runs the purchase again; without the gems notEnoughGemsCallback runs instead.
	/// </summary>
	public class PopupNotEnoughGold : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Body_UILabel;
		[NonSerialized] public UILabel Items_UILabel;
		[NonSerialized] public TinyButton BuyButton_TinyButton;
		[NonSerialized] public UILabel GemCost_UILabel;
		[NonSerialized] public TinyButton CancelButton_TinyButton;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

		UINotEnoughGoldPopupRequest _request;
		int _gemCost;
		bool _inServerRequest;

		void Awake()
		{
			InstaFindFields();
			BuyButton_TinyButton.clickCallback = Buy;
			CancelButton_TinyButton.clickCallback = CloseThis;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UINotEnoughGoldPopupRequest;
			// the gold line only where gold is short (the items missing are listed below it)
			Body_UILabel.text = _request.goldAmount > 0 ? LocalizationManager.GetText("ui_not_enough_gold_body").Replace("{AMOUNT}", _request.goldAmount.ToString()) : string.Empty;
			_gemCost = _request.goldAmount > 0 ? DefManager.GetGemCostForGoldAmount(_request.goldAmount) : 0;
			StringBuilder items = new StringBuilder();
			for (int i = 0; i < _request.items.Count; i++)
			{
				ItemIdCountPair missing = _request.items[i];
				ItemDef def = DefManager.GetItemDef(missing.itemDefId);
				int cost = def.cost * missing.count;
				_gemCost += def.currencyType == CurrencyType.Gem ? cost : DefManager.GetGemCostForGoldAmount(cost);
				items.Append(def.LocalizedName + " x" + missing.count + "\n");
			}
			Items_UILabel.text = items.ToString();
			GemCost_UILabel.text = _gemCost.ToString();
			_inServerRequest = false;
			BuyButton_TinyButton.SetActive(true);
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
		}

		void Buy()
		{
			if (_inServerRequest)
			{
				return;
			}
			if (PlayerManager.Gems < _gemCost)
			{
				Close();
				_request.notEnoughGemsCallback.SafeInvoke();
				return;
			}
			_inServerRequest = true;
			BuyButton_TinyButton.SetActive(false);
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			PurchaseMissingGoldRequest request = new PurchaseMissingGoldRequest
			{
				function = "PlayerService.PurchaseMissingGold",
				goldAmount = _request.goldAmount,
				items = _request.items.ToArray(),
				fromUi = _request.fromUi
			};
			ServerManager.SendRequest(request, OnPurchased, error => { _inServerRequest = false; Close(); });
		}

		void OnPurchased(string json)
		{
			_inServerRequest = false;
			PurchaseMissingGoldResponse response = JsonUtility.FromJson<PurchaseMissingGoldResponse>(json);
			Close();
			if (!response.success)
			{
				return;
			}
			PlayerManager.SetGoldAndGemsFromServer(response.newGoldBalance, response.newGemBalance, true);
			for (int i = 0; i < response.items.Length; i++)
			{
				response.items[i].Initialize();
				PlayerManager.AddItems(response.items[i]);
			}
			MetricManager.SubmitConvertGold(_request.fromUi);
			_request.retryPurchaseCallback.SafeInvoke();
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
