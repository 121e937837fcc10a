/*
 * Shows one trade offer that exchanges a count of one item, plus a gold or gem cost, for a reward,
 * and sends the trade to the server. Spawn finds the child components once, and Initialize binds
 * the button and long-press handlers. SetContent reads the trade definition and the player's trade
 * state, caches the currency and material checks, and draws both slots, the cost button and the
 * sold-out overlay. TradeClicked uses those cached checks to show a message or popup, or calls
 * TradeRequest. TradeRequest posts a RydianTradeRequest and, on the reply, updates local items,
 * rewards and trade state, or passes refreshed shop data to the refresh callback. The static
 * makingRydianRequest flag is shared by every instance, so TradeClicked ignores taps on any row
 * while a request is pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Request body for the trade call. tradeId is taken from the player's current Rydian data, and
	/// tradeDefId names the chosen trade definition.
	/// </summary>
	[Serializable]
	public class RydianTradeRequest : AuthenticatedServerRequest
	{
		public long tradeId;
		public int tradeDefId;
	}
	/// <summary>
	/// Reply parsed with JsonUtility. success picks the branch in TradeRequest, and on failure
	/// refreshed decides whether rydianData is passed to the refresh callback.
	/// </summary>
	[Serializable]
	public class RydianTradeResponse : BaseServerResponse
	{
		public bool success;
		public RydianTradeInst trade; //the updated trade state post-trade
		public RewardData reward; //the reward that was given
		public bool refreshed; //whether or not the shop was refreshed after the trade
		public RydianInstData rydianData;
	}

	public class CmpRydianTrade : TinyCmp
	{
		const string CMP_NAME = "CmpRydianTrade";
		static GameObject prefab;
		#region INSTAFIND
		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D Bg_BoxCollider2D;
		[NonSerialized] public BoxCollider2D LeftSlotFrame_BoxCollider2D;
		[NonSerialized] public BoxCollider2D RightSlotFrame_BoxCollider2D;
		[NonSerialized] public BoxCollider2D TradeButton_BoxCollider2D;
		[NonSerialized] public TinyButton LeftSlotFrame_TinyButton;
		[NonSerialized] public TinyButton RightSlotFrame_TinyButton;
		[NonSerialized] public TinyButton TradeButton_TinyButton;
		[NonSerialized] public TinyLabel LeftSlotCount_TinyLabel;
		[NonSerialized] public TinyLabel RightSlotCount_TinyLabel;
		[NonSerialized] public TinyLabel TradeButtonCost_TinyLabel;
		[NonSerialized] public TinyLabel TradesLeft_TinyLabel;
		[NonSerialized] public TinyLabel SoldOutLabel_TinyLabel;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized] public Transform CmpRydianTrade_T;
		[NonSerialized] public Transform Bg_T;
		[NonSerialized] public Transform LeftSlotFrame_T;
		[NonSerialized] public Transform LeftSlotImage_T;
		[NonSerialized] public Transform LeftSlotCount_T;
		[NonSerialized] public Transform Arrow_T;
		[NonSerialized] public Transform RightSlotFrame_T;
		[NonSerialized] public Transform RightSlotImage_T;
		[NonSerialized] public Transform RightSlotCount_T;
		[NonSerialized] public Transform TradeButton_T;
		[NonSerialized] public Transform TradeButtonCost_T;
		[NonSerialized] public Transform TradeButtonCurrencyIcon_T;
		[NonSerialized] public Transform TradesLeft_T;
		[NonSerialized] public Transform Spinner_T;
		[NonSerialized] public Transform SoldOutContainer_T;
		[NonSerialized] public Transform SoldOutOverlay_T;
		[NonSerialized] public Transform SoldOutLabel_T;
		[NonSerialized] public UIDragScrollView Bg_UIDragScrollView;
		[NonSerialized] public UIDragScrollView LeftSlotFrame_UIDragScrollView;
		[NonSerialized] public UIDragScrollView RightSlotFrame_UIDragScrollView;
		[NonSerialized] public UILabel LeftSlotCount_UILabel;
		[NonSerialized] public UILabel RightSlotCount_UILabel;
		[NonSerialized] public UILabel TradeButtonCost_UILabel;
		[NonSerialized] public UILabel TradesLeft_UILabel;
		[NonSerialized] public UILabel SoldOutLabel_UILabel;
		[NonSerialized] public UISprite Bg_UISprite;
		[NonSerialized] public UISprite LeftSlotFrame_UISprite;
		[NonSerialized] public UISprite LeftSlotImage_UISprite;
		[NonSerialized] public UISprite Arrow_UISprite;
		[NonSerialized] public UISprite RightSlotFrame_UISprite;
		[NonSerialized] public UISprite RightSlotImage_UISprite;
		[NonSerialized] public UISprite TradeButton_UISprite;
		[NonSerialized] public UISprite TradeButtonCurrencyIcon_UISprite;
		[NonSerialized] public UISprite Spinner_UISprite;
		[NonSerialized] public UISprite SoldOutOverlay_UISprite;
		private void Instafind()
		{
			Dictionary<string, Component> foundComponents;
			InstaFinderUtils.DicAll(gameObject, out foundComponents);
			instafound = true;
			Bg_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "Bg_BoxCollider2D", foundComponents);
			LeftSlotFrame_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "LeftSlotFrame_BoxCollider2D", foundComponents);
			RightSlotFrame_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "RightSlotFrame_BoxCollider2D", foundComponents);
			TradeButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "TradeButton_BoxCollider2D", foundComponents);
			LeftSlotFrame_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "LeftSlotFrame_TinyButton", foundComponents);
			RightSlotFrame_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "RightSlotFrame_TinyButton", foundComponents);
			TradeButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "TradeButton_TinyButton", foundComponents);
			LeftSlotCount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "LeftSlotCount_TinyLabel", foundComponents);
			RightSlotCount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "RightSlotCount_TinyLabel", foundComponents);
			TradeButtonCost_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "TradeButtonCost_TinyLabel", foundComponents);
			TradesLeft_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "TradesLeft_TinyLabel", foundComponents);
			SoldOutLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "SoldOutLabel_TinyLabel", foundComponents);
			Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "Spinner_TinyUIAnim", foundComponents);
			CmpRydianTrade_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpRydianTrade_T", foundComponents);
			Bg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Bg_T", foundComponents);
			LeftSlotFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LeftSlotFrame_T", foundComponents);
			LeftSlotImage_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LeftSlotImage_T", foundComponents);
			LeftSlotCount_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LeftSlotCount_T", foundComponents);
			Arrow_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Arrow_T", foundComponents);
			RightSlotFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RightSlotFrame_T", foundComponents);
			RightSlotImage_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RightSlotImage_T", foundComponents);
			RightSlotCount_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RightSlotCount_T", foundComponents);
			TradeButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TradeButton_T", foundComponents);
			TradeButtonCost_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TradeButtonCost_T", foundComponents);
			TradeButtonCurrencyIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TradeButtonCurrencyIcon_T", foundComponents);
			TradesLeft_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TradesLeft_T", foundComponents);
			Spinner_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Spinner_T", foundComponents);
			SoldOutContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SoldOutContainer_T", foundComponents);
			SoldOutOverlay_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SoldOutOverlay_T", foundComponents);
			SoldOutLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SoldOutLabel_T", foundComponents);
			Bg_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "Bg_UIDragScrollView", foundComponents);
			LeftSlotFrame_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "LeftSlotFrame_UIDragScrollView", foundComponents);
			RightSlotFrame_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "RightSlotFrame_UIDragScrollView", foundComponents);
			LeftSlotCount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "LeftSlotCount_UILabel", foundComponents);
			RightSlotCount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "RightSlotCount_UILabel", foundComponents);
			TradeButtonCost_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "TradeButtonCost_UILabel", foundComponents);
			TradesLeft_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "TradesLeft_UILabel", foundComponents);
			SoldOutLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "SoldOutLabel_UILabel", foundComponents);
			Bg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bg_UISprite", foundComponents);
			LeftSlotFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "LeftSlotFrame_UISprite", foundComponents);
			LeftSlotImage_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "LeftSlotImage_UISprite", foundComponents);
			Arrow_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Arrow_UISprite", foundComponents);
			RightSlotFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "RightSlotFrame_UISprite", foundComponents);
			RightSlotImage_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "RightSlotImage_UISprite", foundComponents);
			TradeButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TradeButton_UISprite", foundComponents);
			TradeButtonCurrencyIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TradeButtonCurrencyIcon_UISprite", foundComponents);
			Spinner_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Spinner_UISprite", foundComponents);
			SoldOutOverlay_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "SoldOutOverlay_UISprite", foundComponents);
		}
		#endregion INSTAFIND
		/// <summary>
		/// Unlike the lookup, Initialize runs on every spawn, so each spawned instance gets its
		/// handlers rebound and its spinner hidden.
		/// </summary>
		public static CmpRydianTrade Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpRydianTrade>(ref prefab, CMP_NAME, parent) as CmpRydianTrade;
			if (!cmp.instafound)
				cmp.Instafind();
			cmp.Initialize();
			return cmp;
		}

		private void Initialize()
		{
			// Tapping the trade button starts the trade flow, and long-pressing either slot opens
			// item details. Plain taps on the two slots are bound separately in SetContent.
			TradeButton_TinyButton.clickCallback = TradeClicked;
			LeftSlotFrame_TinyButton.longPressCallback = PreviewLeftSlot;
			RightSlotFrame_TinyButton.longPressCallback = PreviewRightSlot;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// SetContent captures this state, and the click and request handlers read it later. So
		/// _canAfford, _hasEnoughItems and _missingItems reflect the player's currency and items at
		/// the last SetContent call.
		/// </summary>
		RydianTradeDef _tradeDef;
		RydianTradeInst _tradeInst;
		List<ItemIdCountPair> _missingItems;
		bool _canAfford;
		bool _hasEnoughItems;
		Action<RydianInstData> _refreshCallback;
		/// <summary>
		/// Static, so it is shared by every trade row. It is set just before sending and cleared
		/// when the reply is handled.
		/// </summary>
		public static bool makingRydianRequest;
		public void SetContent(RydianTradeDef def, Action<RydianInstData> refreshCallback)
		{
			_tradeDef = def;
			_tradeInst = PlayerManager.rydianData.GetTradeInst(def.id);
			_refreshCallback = refreshCallback;

			var leftItemDef = DefManager.GetItemDef(_tradeDef.itemId);

			LeftSlotFrame_UISprite.spriteName = leftItemDef.FrameSpriteName;
			LeftSlotImage_UISprite.spriteName = leftItemDef.IconSpriteName;
			// A count of 1 or less shows no label, and a count of 3 shows "x3".
			LeftSlotCount_UILabel.text = _tradeDef.itemCount > 1 ? "x" + _tradeDef.itemCount : string.Empty;
			LeftSlotFrame_TinyButton.clickCallback = () =>
			{
				UI.ShowItemDefDetailsPopup(leftItemDef.id);
			};

			RightSlotFrame_UISprite.spriteName = _tradeDef.reward.FrameSpriteName;
			_tradeDef.reward.SetIcon(RightSlotImage_UISprite);
			RightSlotCount_UILabel.text = _tradeDef.reward.amount > 1 ? "x" + _tradeDef.reward.amount : string.Empty;
			RightSlotFrame_TinyButton.clickCallback = () =>
			{
				UI.ShowItemDefDetailsPopup(_tradeDef.reward.defId);
			};

			// A missing trade instance counts as available. Only a known instance with remaining
			// at 0 or below shows the sold-out overlay and hides the trade button.
			var noLongerAvailable = _tradeInst != null && _tradeInst.remaining <= 0;
			SoldOutContainer_T.gameObject.SetActive(noLongerAvailable);

			// Compares the balance of the currency the trade uses against the cost. For example, a
			// cost of 50 gems with 40 gems held gives false, whatever the gold balance.
			_canAfford = _tradeDef.currencyType == CurrencyType.Gem ? PlayerManager.Gems >= _tradeDef.cost : PlayerManager.Gold >= _tradeDef.cost;

			// Wraps the single input item in a one-entry list for the material check.
			// _missingItems receives what is lacking and is later handed to the shortage popup.
			var requiredIngredients = new List<ItemIdCountPair>()
			{
				new ItemIdCountPair()
				{
					count = _tradeDef.itemCount,
					itemDefId = _tradeDef.itemId
				}
			};
			_hasEnoughItems = PlayerManager.CanPassMaterialRequirements(requiredIngredients, out _missingItems);

			LeftSlotCount_TinyLabel.Color = UILabelColorType.White;
			TradeButtonCurrencyIcon_UISprite.spriteName = _tradeDef.currencyType.GetIconName();
			TradeButtonCost_UILabel.text = _tradeDef.cost.ToString();
			// Only a gem shortfall turns the button red. A gold shortfall keeps it green and is
			// handled by the popup in TradeClicked.
			TradeButton_UISprite.spriteName = !_canAfford && _tradeDef.currencyType == CurrencyType.Gem ? "button_small_red" : "button_small_green";
			TradeButton_T.gameObject.SetActive(!noLongerAvailable);

			// The label shows only for a known instance that is not sold out, with {VALUE}
			// replaced by remaining. For example, remaining 2 fills in 2.
			if (_tradeInst != null && !noLongerAvailable)
				TradesLeft_UILabel.text = LocalizationManager.GetText("ui_common_amount_left").Replace("{VALUE}", _tradeInst.remaining.ToString());
			else
				TradesLeft_UILabel.text = string.Empty;
		}

		private void PreviewLeftSlot()
		{
			UI.ShowItemDefDetailsPopup(_tradeDef.itemId);
		}

		private void PreviewRightSlot()
		{
			// A long press shows details only for item rewards, and other reward types do nothing
			// here.
			if (_tradeDef.reward.rewardType == RewardType.Item)
				UI.ShowItemDefDetailsPopup(_tradeDef.reward.defId);
		}

		void TradeClicked()
		{
			if (makingRydianRequest)
				return;

			// The checks below run in a fixed order: sold out first, then missing items or a gold
			// shortfall, then a gem shortfall. A trade that is both sold out and unaffordable
			// shows only the sold-out text.
			var noLongerAvailable = _tradeInst != null && _tradeInst.remaining <= 0;
			var item = PlayerManager.GetItemInstance(_tradeDef.itemId);
			var requirementsMet = item != null && item.count >= _tradeDef.itemCount;

			if (noLongerAvailable)
			{
				var text = Game.TEXT("ui_rydian_soldout");
				UI.ShowText(text, CmpRydianTrade_T.position, UILabelColorType.Red);
				return;
			}

			if (!_hasEnoughItems || (!_canAfford && _tradeDef.currencyType == CurrencyType.Gold))
			{
				// Missing materials or too little gold open the shared shortage popup. The call
				// passes the cost, the missing items, TradeRequest, and a callback that calls
				// UI.ShowNotEnoughGems.
				UI.ShowNotEnoughGoldPopup("RydianTrade", _tradeDef.cost, TradeRequest, () => { UI.ShowNotEnoughGems(); }, _missingItems);
				return;
			}

			//popup telling player cant afford item
			if (!_canAfford && _tradeDef.currencyType == CurrencyType.Gem)
			{
				var text = Game.TEXT("ui_rydian_cantafford");
				UI.ShowText(text, CmpRydianTrade_T.position, UILabelColorType.Red);
				return;
			}
			TradeRequest();
		}

		/// <summary>
		/// Hides the trade button and the trades-left label and shows the spinner while the request
		/// is out. The reply handler restores all three whether or not the trade succeeded.
		/// </summary>
		void TradeRequest()
		{
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			TradeButton_T.gameObject.SetActive(false);
			TradesLeft_T.gameObject.SetActive(false);

			// Keeps the sent definition in a local so the reply handler works on the trade that
			// was requested, even if SetContent assigns another definition before the reply
			// arrives.
			var trade = _tradeDef;

			var request = new RydianTradeRequest
			{
				function = "RydianService.Trade",
				tradeId = PlayerManager.rydianData.tradeId,
				tradeDefId = trade.id
			};
			makingRydianRequest = true;
			ServerManager.SendRequest(request, (string jsonData) =>
			 {
				 var response = JsonUtility.FromJson<RydianTradeResponse>(jsonData);
				 // The shared flag is cleared here, after the reply is parsed, which lets taps
				 // through again on every row.
				 makingRydianRequest = false;
				 UIComponents.HideSpinner(Spinner_TinyUIAnim);
				 TradeButton_T.gameObject.SetActive(true);
				 TradesLeft_T.gameObject.SetActive(true);

				 if (response.success == true)
				 {
					 //subtract local counts of materials
					 var itemInst = PlayerManager.GetItemInstance(trade.itemId);
					 // Mirrors the deduction locally. For example, 5 held with an itemCount of 3
					 // leaves 2, and reaching 0 or below removes the item instance.
					 itemInst.count -= trade.itemCount;
					 if (itemInst.count <= 0)
						 PlayerManager.DeleteItem(itemInst);

					 // Rewards are applied before the trade state is updated and the screen is
					 // refreshed. The gear popup callback also refreshes the Rydian screen.
					 Game.HandleRewards(response.reward, showNewItemPopup: null, destroyNewItem: null, showNewGearPopup: () => { SubScreenRydian.instance.Refresh(); }, showNewRavenPopup: null);

					 //update tradeInst from response
					 PlayerManager.rydianData.UpdateTradeFromServer(response.trade);

					 //refresh ui
					 SubScreenRydian.instance.Refresh();

					 // Logs the trade under the def id from the server's returned trade state.
					 MetricManager.Submit(MetricType.RydianTradeMade, "TradeId", response.trade.defId);
				 }
				 else //success false so trade wasn't successful
				 {
					 // A failed trade without refreshed set does nothing beyond restoring the
					 // controls. With refreshed set, the caller's callback gets the server's new
					 // Rydian data before the player is told that the offers changed.
					 if (response.refreshed)
					 {
						 //refresh the tradeDefs
						 if (_refreshCallback != null) _refreshCallback(response.rydianData);

						 //show popup telling player inventory changed
						 var request_ = new OkRequest();
						 request_.title = LocalizationManager.GetText("ui_rydian_trades_refreshed_title");
						 request_.body = LocalizationManager.GetText("ui_rydian_trades_refreshed_message");
						 request_.yesText = LocalizationManager.GetText("ui_common_okay");
						 UI.ShowConfirmation(request_);
					 }
				 }
			 }, null);
		}

	}
}
