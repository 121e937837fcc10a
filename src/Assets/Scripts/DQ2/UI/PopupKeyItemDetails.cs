/*
 * Shows one shop key item in a popup and buys it with gems. Awake binds each UI component by name;
 * SetContent fills labels and icon from the request's def and arms the buy button, whose click
 * checks the gem balance, shows the spinner, hides the buy controls and sends a purchase request
 * answered in OnPurchasedKeyItem. On success that handler updates balances and owned key items,
 * plays effects, then either refills the popup with the next expansion of the same category or
 * closes it. inServerRequest, set while a purchase is pending, stops CloseThis and Escape from
 * closing the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	public class PopupKeyItemDetails : UIBase
	{

		//-Camelot-------------------Do Not Write Below-----------------
		[System.NonSerialized] public BoxCollider2D Close_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D BuyButton_BoxCollider2D;
		[System.NonSerialized] public PopupKeyItemDetails PopupKeyItemDetails_PopupKeyItemDetails;
		[System.NonSerialized] public TinyButton Close_TinyButton;
		[System.NonSerialized] public TinyButton BuyButton_TinyButton;
		[System.NonSerialized] public TinyLabel ItemName_TinyLabel;
		[System.NonSerialized] public TinyLabel DurationLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel Duration_TinyLabel;
		[System.NonSerialized] public TinyLabel DescriptionLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel ItemQuantity_TinyLabel;
		[System.NonSerialized] public TinyLabel BuyButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel BuyNowLabel_TinyLabel;
		[System.NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[System.NonSerialized] public Transform PopupKeyItemDetails_T;
		[System.NonSerialized] public Transform BGDim_T;
		[System.NonSerialized] public Transform Window_T;
		[System.NonSerialized] public Transform BG_T;
		[System.NonSerialized] public Transform ItemDetails_T;
		[System.NonSerialized] public Transform ItemFrame_T;
		[System.NonSerialized] public Transform ItemIcon_T;
		[System.NonSerialized] public Transform ItemName_T;
		[System.NonSerialized] public Transform DurationContainer_T;
		[System.NonSerialized] public Transform DurationLabel_T;
		[System.NonSerialized] public Transform Duration_T;
		[System.NonSerialized] public Transform DurationIcon_T;
		[System.NonSerialized] public Transform UseEffect_T;
		[System.NonSerialized] public Transform UseEffectBG_T;
		[System.NonSerialized] public Transform DescriptionLabel_T;
		[System.NonSerialized] public Transform ItemQuantity_T;
		[System.NonSerialized] public Transform Overlay_T;
		[System.NonSerialized] public Transform Overlay1_T;
		[System.NonSerialized] public Transform Overlay2_T;
		[System.NonSerialized] public Transform Overlay3_T;
		[System.NonSerialized] public Transform Close_T;
		[System.NonSerialized] public Transform BuyContainer_T;
		[System.NonSerialized] public Transform BuyButton_T;
		[System.NonSerialized] public Transform BuyButtonLabel_T;
		[System.NonSerialized] public Transform BuyButtonIcon_T;
		[System.NonSerialized] public Transform BuyNowLabel_T;
		[System.NonSerialized] public Transform Spinner_T;
		[System.NonSerialized] public TweenAlpha BuyNowLabel_TweenAlpha;
		[System.NonSerialized] public UILabel ItemName_UILabel;
		[System.NonSerialized] public UILabel DurationLabel_UILabel;
		[System.NonSerialized] public UILabel Duration_UILabel;
		[System.NonSerialized] public UILabel DescriptionLabel_UILabel;
		[System.NonSerialized] public UILabel ItemQuantity_UILabel;
		[System.NonSerialized] public UILabel BuyButtonLabel_UILabel;
		[System.NonSerialized] public UILabel BuyNowLabel_UILabel;
		[System.NonSerialized] public UIPanel PopupKeyItemDetails_UIPanel;
		[System.NonSerialized] public UISprite BGDim_UISprite;
		[System.NonSerialized] public UISprite BG_UISprite;
		[System.NonSerialized] public UISprite ItemFrame_UISprite;
		[System.NonSerialized] public UISprite ItemIcon_UISprite;
		[System.NonSerialized] public UISprite DurationIcon_UISprite;
		[System.NonSerialized] public UISprite UseEffectBG_UISprite;
		[System.NonSerialized] public UISprite Overlay_UISprite;
		[System.NonSerialized] public UISprite Overlay1_UISprite;
		[System.NonSerialized] public UISprite Overlay2_UISprite;
		[System.NonSerialized] public UISprite Overlay3_UISprite;
		[System.NonSerialized] public UISprite Close_UISprite;
		[System.NonSerialized] public UISprite BuyButton_UISprite;
		[System.NonSerialized] public UISprite BuyButtonIcon_UISprite;
		[System.NonSerialized] public UISprite Spinner_UISprite;
		[System.NonSerialized] public UIWidget Window_UIWidget;
		[System.NonSerialized] public UIWidget ItemDetails_UIWidget;
		[System.NonSerialized] public UIWidget UseEffect_UIWidget;
		[System.NonSerialized] public UIWidget BuyContainer_UIWidget;

		//-Camelot-------------------------Custom-----------------------
		[NonSerialized] public PopupKeyItemDetailsRequest curRequest;
		/// <summary>
		/// Shop def currently shown; the buy click and the purchase handler both read this field,
		/// so it must be set by SetContent before either runs.
		/// </summary>
		[NonSerialized] public IAPShopKeyItemDef curDef;
		/// <summary>
		/// Key item behind curDef, captured in SetContent and later used for the purchase metric
		/// id.
		/// </summary>
		[NonSerialized] public KeyItemDef keyItemDef;
		/// <summary>
		/// True from the buy click until a successful reply arrives; while true, CloseThis ignores
		/// close requests, including Escape from Tick.
		/// </summary>
		[NonSerialized] public bool inServerRequest;
		/// <summary>
		/// Wraps the item icon sprite so it can be flashed after a purchase; SetContent makes a new
		/// one on every call.
		/// </summary>
		[NonSerialized] public TinySprite iconFlash;


		//-Camelot-------------------Do Not Write Below-----------------


		public void Awake()
		{
			// Filled by DicAll with the components found under this object; every SetField call
			// below looks its field up in this map by name.
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);

			Close_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupKeyItemDetails", "Close_BoxCollider2D", d);
			BuyButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupKeyItemDetails", "BuyButton_BoxCollider2D", d);
			PopupKeyItemDetails_PopupKeyItemDetails = InstaFinderUtils.SetField<PopupKeyItemDetails>("PopupKeyItemDetails", "PopupKeyItemDetails_PopupKeyItemDetails", d);
			Close_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupKeyItemDetails", "Close_TinyButton", d);
			BuyButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupKeyItemDetails", "BuyButton_TinyButton", d);
			ItemName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "ItemName_TinyLabel", d);
			DurationLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "DurationLabel_TinyLabel", d);
			Duration_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "Duration_TinyLabel", d);
			DescriptionLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "DescriptionLabel_TinyLabel", d);
			ItemQuantity_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "ItemQuantity_TinyLabel", d);
			BuyButtonLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "BuyButtonLabel_TinyLabel", d);
			BuyNowLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupKeyItemDetails", "BuyNowLabel_TinyLabel", d);
			Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("PopupKeyItemDetails", "Spinner_TinyUIAnim", d);
			PopupKeyItemDetails_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "PopupKeyItemDetails_T", d);
			BGDim_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BGDim_T", d);
			Window_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Window_T", d);
			BG_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BG_T", d);
			ItemDetails_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "ItemDetails_T", d);
			ItemFrame_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "ItemFrame_T", d);
			ItemIcon_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "ItemIcon_T", d);
			ItemName_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "ItemName_T", d);
			DurationContainer_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "DurationContainer_T", d);
			DurationLabel_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "DurationLabel_T", d);
			Duration_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Duration_T", d);
			DurationIcon_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "DurationIcon_T", d);
			UseEffect_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "UseEffect_T", d);
			UseEffectBG_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "UseEffectBG_T", d);
			DescriptionLabel_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "DescriptionLabel_T", d);
			ItemQuantity_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "ItemQuantity_T", d);
			Overlay_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Overlay_T", d);
			Overlay1_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Overlay1_T", d);
			Overlay2_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Overlay2_T", d);
			Overlay3_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Overlay3_T", d);
			Close_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Close_T", d);
			BuyContainer_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BuyContainer_T", d);
			BuyButton_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BuyButton_T", d);
			BuyButtonLabel_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BuyButtonLabel_T", d);
			BuyButtonIcon_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BuyButtonIcon_T", d);
			BuyNowLabel_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "BuyNowLabel_T", d);
			Spinner_T = InstaFinderUtils.SetField<Transform>("PopupKeyItemDetails", "Spinner_T", d);
			BuyNowLabel_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>("PopupKeyItemDetails", "BuyNowLabel_TweenAlpha", d);
			ItemName_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "ItemName_UILabel", d);
			DurationLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "DurationLabel_UILabel", d);
			Duration_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "Duration_UILabel", d);
			DescriptionLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "DescriptionLabel_UILabel", d);
			ItemQuantity_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "ItemQuantity_UILabel", d);
			BuyButtonLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "BuyButtonLabel_UILabel", d);
			BuyNowLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupKeyItemDetails", "BuyNowLabel_UILabel", d);
			PopupKeyItemDetails_UIPanel = InstaFinderUtils.SetField<UIPanel>("PopupKeyItemDetails", "PopupKeyItemDetails_UIPanel", d);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "BGDim_UISprite", d);
			BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "BG_UISprite", d);
			ItemFrame_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "ItemFrame_UISprite", d);
			ItemIcon_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "ItemIcon_UISprite", d);
			DurationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "DurationIcon_UISprite", d);
			UseEffectBG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "UseEffectBG_UISprite", d);
			Overlay_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "Overlay_UISprite", d);
			Overlay1_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "Overlay1_UISprite", d);
			Overlay2_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "Overlay2_UISprite", d);
			Overlay3_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "Overlay3_UISprite", d);
			Close_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "Close_UISprite", d);
			BuyButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "BuyButton_UISprite", d);
			BuyButtonIcon_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "BuyButtonIcon_UISprite", d);
			Spinner_UISprite = InstaFinderUtils.SetField<UISprite>("PopupKeyItemDetails", "Spinner_UISprite", d);
			Window_UIWidget = InstaFinderUtils.SetField<UIWidget>("PopupKeyItemDetails", "Window_UIWidget", d);
			ItemDetails_UIWidget = InstaFinderUtils.SetField<UIWidget>("PopupKeyItemDetails", "ItemDetails_UIWidget", d);
			UseEffect_UIWidget = InstaFinderUtils.SetField<UIWidget>("PopupKeyItemDetails", "UseEffect_UIWidget", d);
			BuyContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>("PopupKeyItemDetails", "BuyContainer_UIWidget", d);
			// Both transitions use the mid-left position, which MoveInCR and MoveOutCR in the
			// transition coroutines rely on.
			transInPos = UIPosition.MidLeft;
			transOutPos = UIPosition.MidLeft;
		}

		/// <summary>
		/// Resets the popup to its idle state, then, only when the request is a
		/// PopupKeyItemDetailsRequest, fills it from that request's def; it is also called again
		/// after a purchase to show the next item in place.
		/// </summary>
		public override void SetContent(UIRequest request)
		{
			// The as-cast yields null for any other request type, in which case the reset below
			// still runs but curDef and the labels keep their previous values.
			curRequest = request as PopupKeyItemDetailsRequest;
			// Clearing the callback first means a non-matching request leaves the buy button doing
			// nothing rather than buying the previous item.
			BuyButton_TinyButton.clickCallback = null;
			iconFlash = new TinySprite();
			iconFlash.Init(ItemIcon_UISprite);
			// Buy button and label are hidden during a purchase, so they are shown again here,
			// which matters when SetContent is re-entered from the purchase handler.
			BuyNowLabel_T.SetActive(true);
			BuyButton_T.SetActive(true);
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			if (curRequest != null)
			{
				curDef = curRequest.def;
				keyItemDef = curDef.keyItemDef;
				ItemName_UILabel.text = curDef.GetIAPShopName();
				ItemIcon_UISprite.spriteName = curDef.GetIAPShopSpriteName();
				ItemIcon_UISprite.atlas = curDef.GetIAPShopUIAtlas();
				// The duration text is always emptied; nothing in this popup fills it.
				Duration_UILabel.text = String.Empty;
				DescriptionLabel_UILabel.text = curDef.GetIAPShopDesc();
				BuyButtonLabel_UILabel.text = curDef.GetIAPShopCostString();
				
				BuyButtonIcon_UISprite.spriteName = curDef.GetIAPShopCurrencyIcon();
				// The lambda reads the curDef field at click time, not a copy, so after SetContent
				// switches to the next def the same kind of closure buys that new item.
				BuyButton_TinyButton.clickCallback = () =>
				{
					// With too few gems the not-enough-gems prompt is shown and no request is
					// sent, so inServerRequest stays false and the popup can still close.
					if (PlayerManager.Gems < curDef.GetIAPShopCost())
					{
						UI.ShowNotEnoughGems(true, null, null);
						return;
					}
					// Flag, spinner and hidden buy controls are all set before sending, so the
					// popup cannot be closed with CloseThis or clicked again while waiting.
					inServerRequest = true;
					UIComponents.ShowSpinner(Spinner_TinyUIAnim);
					BuyButton_T.SetActive(false);
					BuyNowLabel_T.SetActive(false);

					// The server function is named by string; the request carries the shop id, its
					// type and the sales def taken from curDef.
					var req = new PurchaseIAPKeyItemRequest
					{
						function = "IAPShopService.PurchaseKeyItem", iapId = curDef.id, iapType = curDef.iapType, salesDef = curDef.salesDef
					};
					ServerManager.SendRequest(req, OnPurchasedKeyItem, null);
				};
			}
		}

		/// <summary>
		/// Handles the purchase reply as JSON; all of the work below runs only when the response
		/// reports success.
		/// </summary>
		void OnPurchasedKeyItem(string json)
		{
			var response = JsonUtility.FromJson<PurchaseIAPKeyItemResponse>(json);
			if (response.success)
			{
				// The flag is cleared before the firework callbacks are set up, so the later
				// CloseThis call actually closes the popup.
				inServerRequest = false;
				// Balances come from the server reply rather than being computed locally by
				// subtracting the cost.
				PlayerManager.SetGoldAndGemsFromServer(response.newGoldBalance, response.newGemBalance, true);
				PlayerManager.keyItems.AddKeyItem(response.newKeyItemInst);

				UIComponents.HideSpinner(Spinner_TinyUIAnim);
				MetricManager.Submit(MetricType.IAPKeyItemPurchased, "Id", "Id_" + keyItemDef.id);

				// World bounds of the description label give the area the firework lines play
				// over.
				var fireworkBound = DescriptionLabel_UILabel.GetWorldBounds();
				UI.ShowFireworkLine(fireworkBound, 6, 0.2f, true, null);
				var nextDefAvailable = false;
				IAPShopKeyItemDef nextDef = null;
				
				// Only inventory and gold expansions look for a follow-up item; for any other type
				// nextDefAvailable stays false and the popup closes when the fireworks end.
				if (curDef.iapType == IAPShopKeyItemType.InventoryExpansion)
				{
					MetricManager.Submit(MetricType.InventoryExpansionPurchase, "Id:","defId:" + curDef.keyItemDef.id);
					// Asks for the key item after the current one in the inventory-expansion
					// category, using the current item's category position as the starting point.
					var nextKeyItemDef = PlayerManager.keyItems.NextInCategory(KeyItemCategory.InvExpansion, curDef.keyItemDef.categoryPosition);
					// The next key item is mapped back to its shop def by keyItemId, so
					// nextDefAvailable is true only when both the next key item and a matching
					// shop def exist.
					nextDef = nextKeyItemDef != null ? DefManager.iapShopData.invExpansionDefs.Find(x => x.keyItemId == nextKeyItemDef.id) : null;
					nextDefAvailable = nextDef != null;
				}
				else if (curDef.iapType == IAPShopKeyItemType.GoldExpansion)
				{
					MetricManager.Submit(MetricType.GoldExpansionPurchase, "Id:", "defId:" + curDef.keyItemDef.id);
					// Same lookup as the inventory branch, but in the wallet category and against
					// the gold expansion shop defs.
					var nextKeyItemDef = PlayerManager.keyItems.NextInCategory(KeyItemCategory.Wallet, curDef.keyItemDef.categoryPosition);
					nextDef = nextKeyItemDef != null ? DefManager.iapShopData.goldExpansionDefs.Find(x => x.keyItemId == nextKeyItemDef.id) : null;
					nextDefAvailable = nextDef != null;
				}
				
				if (nextDefAvailable)
				{
					// When a next item exists, the popup stays open and is refilled with it once
					// this firework call completes, which also restores the buy button and hides
					// the spinner.
					UI.ShowFireworkLine(fireworkBound, 6, 0.2f, false, () => SetContent(new PopupKeyItemDetailsRequest()
					{
						def = nextDef
					}));
				}
				else
				{
					// With no next item the popup closes after the fireworks through CloseThis;
					// inServerRequest is already false here, so the close goes through.
					UI.ShowFireworkLine(fireworkBound, 6, 0.2f, false, CloseThis);
				}
				
				// Flashes the item icon through the wrapper made in SetContent, using the game's
				// on-show highlight setting.
				iconFlash.Highlight(Game.Def.onShowHighlight, null, 0f);
				CmpUIAnim.ShowStarBurst(ItemIcon_T.position, ItemIcon_T);
				ScreenGame.instance.CheckForNewNotifications();
				// The shop's expansion section is rebuilt so the item just bought reflects the new
				// state.
				InnerScreenShop.instance.RefreshExpansionSection();

				// If the rebuilt expansion section has no items left, the shop scroll is kept
				// within bounds and moved to the gem bundles.
				var sectionNotEmpty = InnerScreenShop.instance.expansionSection.sectionData.shopItems.Count > 0;
				if (!sectionNotEmpty)
				{
					InnerScreenShop.instance.ShopScroll_UIScrollView.RestrictWithinBounds(true);
					InnerScreenShop.instance.ScrollToGemBundles();
				}
			}
		}

		/// <summary>
		/// The close button calls Close directly, so unlike CloseThis and Escape it is not blocked
		/// while a purchase is pending.
		/// </summary>
		public override void Init()
		{
			Close_TinyButton.clickCallback = Close;
			base.Init();
		}

		public void CloseThis()
		{
			if (!inServerRequest)
			{
				Close();
			}
		}

		/// <summary>
		/// Escape goes through CloseThis, so it does nothing while inServerRequest is true.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				CloseThis();
			}
		}

		/// <summary>
		/// The dim fade runs without being waited on; the coroutine finishes when the move-in
		/// finishes.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite, 0f));
			yield return StartCoroutine(MoveInCR(cachedTransform));
		}

		/// <summary>
		/// Mirrors TransInCR: the dim fades out in parallel while the coroutine waits only on the
		/// move-out.
		/// </summary>
		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite, 0f));
			yield return StartCoroutine(MoveOutCR(cachedTransform));
		}
	}
}
