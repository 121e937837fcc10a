/*
 * Shows one inventory item in a pooled shop panel and lets the player pick a quantity, then buy or
 * sell it through a server request. Spawn builds or reuses the panel from a prefab and does a
 * one-time setup: it resolves child components, wires the buttons and builds detailsRefs.
 * SetBuyContent or SetSellContent then set state and fill the panel through SetContent and
 * RefreshLabels. Tick, driven by the owner with a time delta, repeats minus/plus while held and
 * swaps the buy/sell button for a spinner while the static makingServerRequest flag is set. Buy
 * and Sell check locally, raise that flag, send the request, and on success push the server's
 * result into ScreenShop and PlayerManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class CmpBuySell : TinyCmp
    {
        #region Prefab Data

        /// <summary>
        /// Used as the prefab and pool key in Spawn and Destroy, and as the owner name passed with
        /// every field lookup in Instafind, so renaming it affects all three.
        /// </summary>
        private const string CMP_NAME = "CmpBuySell";
        /// <summary>
        /// Static and passed by ref to ObjFromPrefab, so one cached prefab reference is shared by
        /// every instance of this panel.
        /// </summary>
        private static GameObject prefab = null;
		/// <summary>
		/// Set by Instafind; Spawn checks it so a pooled instance being reused skips the component
		/// lookup, callback wiring and detailsRefs setup it already has.
		/// </summary>
		[System.NonSerialized] public bool instafound;
		/// <summary>
		/// These references are filled only by Instafind, each looked up under a key equal to its
		/// own field name, and stay null until it runs; NonSerialized keeps Unity from saving them
		/// with the object.
		/// </summary>
		[System.NonSerialized] public BoxCollider2D Minus_BoxCollider2D;
	[System.NonSerialized] public BoxCollider2D Plus_BoxCollider2D;
	[System.NonSerialized] public BoxCollider2D BuySell_BoxCollider2D;
	[System.NonSerialized] public TinyButton Minus_TinyButton;
	[System.NonSerialized] public TinyButton Plus_TinyButton;
	[System.NonSerialized] public TinyButton BuySell_TinyButton;
	[System.NonSerialized] public TinyLabel Title_TinyLabel;
	[System.NonSerialized] public TinyLabel LargeDesc_TinyLabel;
	[System.NonSerialized] public TinyLabel AtkLbl_TinyLabel;
	[System.NonSerialized] public TinyLabel AtkVal_TinyLabel;
	[System.NonSerialized] public TinyLabel DPSVal_TinyLabel;
	[System.NonSerialized] public TinyLabel DPSLbl_TinyLabel;
	[System.NonSerialized] public TinyLabel ExtraDesc_TinyLabel;
	[System.NonSerialized] public TinyLabel NoBuyContainer_LBL_TinyLabel;
	[System.NonSerialized] public TinyLabel BuySellNowLbl_TinyLabel;
	[System.NonSerialized] public TinyLabel costPerVal_TinyLabel;
	[System.NonSerialized] public TinyLabel leftVal_TinyLabel;
	[System.NonSerialized] public TinyLabel amountToBuy_TinyLabel;
	[System.NonSerialized] public TinyLabel BuySellVal_TinyLabel;
	[System.NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
	[System.NonSerialized] public Transform CmpBuySell_T;
	[System.NonSerialized] public Transform BG_T;
	[System.NonSerialized] public Transform Frame_T;
	[System.NonSerialized] public Transform Shadow_T;
	[System.NonSerialized] public Transform Icon_T;
	[System.NonSerialized] public Transform Title_T;
	[System.NonSerialized] public Transform LargeDesc_T;
	[System.NonSerialized] public Transform AtkLbl_T;
	[System.NonSerialized] public Transform AtkVal_T;
	[System.NonSerialized] public Transform AtkTypeIcon_T;
	[System.NonSerialized] public Transform DPSVal_T;
	[System.NonSerialized] public Transform DPSLbl_T;
	[System.NonSerialized] public Transform miniArrowAtk_T;
	[System.NonSerialized] public Transform miniArrowDps_T;
	[System.NonSerialized] public Transform Overlay_T;
	[System.NonSerialized] public Transform Overlay2_T;
	[System.NonSerialized] public Transform InfoLabelContainer_T;
	[System.NonSerialized] public Transform ExtraDesc_T;
	[System.NonSerialized] public Transform NoBuyContainer_T;
	[System.NonSerialized] public Transform NoBuyContainer_LBL_T;
	[System.NonSerialized] public Transform BuySellContainer_T;
	[System.NonSerialized] public Transform Spinner_T;
	[System.NonSerialized] public Transform BuySellNowLbl_T;
	[System.NonSerialized] public Transform MoreThenOne_T;
	[System.NonSerialized] public Transform Minus_T;
	[System.NonSerialized] public Transform MinusIcon_T;
	[System.NonSerialized] public Transform Plus_T;
	[System.NonSerialized] public Transform PlusIcon_T;
	[System.NonSerialized] public Transform costPerVal_T;
	[System.NonSerialized] public Transform leftVal_T;
	[System.NonSerialized] public Transform buyCurrencyIcon_T;
	[System.NonSerialized] public Transform CountBg_T;
	[System.NonSerialized] public Transform amountToBuy_T;
	[System.NonSerialized] public Transform BuySell_T;
	[System.NonSerialized] public Transform BuySellVal_T;
	[System.NonSerialized] public Transform BuySellCostIcon_T;
	[System.NonSerialized] public TweenPosition miniArrowAtk_TweenPosition;
	[System.NonSerialized] public TweenPosition miniArrowDps_TweenPosition;
	[System.NonSerialized] public UILabel Title_UILabel;
	[System.NonSerialized] public UILabel LargeDesc_UILabel;
	[System.NonSerialized] public UILabel AtkLbl_UILabel;
	[System.NonSerialized] public UILabel AtkVal_UILabel;
	[System.NonSerialized] public UILabel DPSVal_UILabel;
	[System.NonSerialized] public UILabel DPSLbl_UILabel;
	[System.NonSerialized] public UILabel ExtraDesc_UILabel;
	[System.NonSerialized] public UILabel NoBuyContainer_LBL_UILabel;
	[System.NonSerialized] public UILabel BuySellNowLbl_UILabel;
	[System.NonSerialized] public UILabel costPerVal_UILabel;
	[System.NonSerialized] public UILabel leftVal_UILabel;
	[System.NonSerialized] public UILabel amountToBuy_UILabel;
	[System.NonSerialized] public UILabel BuySellVal_UILabel;
	[System.NonSerialized] public UISprite BG_UISprite;
	[System.NonSerialized] public UISprite Frame_UISprite;
	[System.NonSerialized] public UISprite Shadow_UISprite;
	[System.NonSerialized] public UISprite Icon_UISprite;
	[System.NonSerialized] public UISprite AtkTypeIcon_UISprite;
	[System.NonSerialized] public UISprite miniArrowAtk_UISprite;
	[System.NonSerialized] public UISprite miniArrowDps_UISprite;
	[System.NonSerialized] public UISprite Overlay_UISprite;
	[System.NonSerialized] public UISprite Overlay2_UISprite;
	[System.NonSerialized] public UISprite Spinner_UISprite;
	[System.NonSerialized] public UISprite Minus_UISprite;
	[System.NonSerialized] public UISprite MinusIcon_UISprite;
	[System.NonSerialized] public UISprite Plus_UISprite;
	[System.NonSerialized] public UISprite PlusIcon_UISprite;
	[System.NonSerialized] public UISprite buyCurrencyIcon_UISprite;
	[System.NonSerialized] public UISprite CountBg_UISprite;
	[System.NonSerialized] public UISprite BuySell_UISprite;
	[System.NonSerialized] public UISprite BuySellCostIcon_UISprite;
	[System.NonSerialized] public UIWidget CmpBuySell_UIWidget;
	[System.NonSerialized] public UIWidget NoBuyContainer_UIWidget;
	[System.NonSerialized] public UIWidget BuySellContainer_UIWidget;
		/// <summary>
		/// Each field is matched by a string equal to its field name, so adding or renaming a field
		/// needs both a matching SetField line here and a component stored under that key by
		/// DicAll.
		/// </summary>
		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			// DicAll fills the dictionary from this GameObject, replacing the empty one created
			// above through the out parameter; every SetField call below reads from it.
			InstaFinderUtils.DicAll(this.gameObject, out components);
			// The flag is raised before any lookup runs, so it is already true while the fields
			// are being assigned.
			instafound = true;
			Minus_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "Minus_BoxCollider2D", components);
		Plus_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "Plus_BoxCollider2D", components);
		BuySell_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "BuySell_BoxCollider2D", components);
		Minus_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "Minus_TinyButton", components);
		Plus_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "Plus_TinyButton", components);
		BuySell_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "BuySell_TinyButton", components);
		Title_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Title_TinyLabel", components);
		LargeDesc_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "LargeDesc_TinyLabel", components);
		AtkLbl_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "AtkLbl_TinyLabel", components);
		AtkVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "AtkVal_TinyLabel", components);
		DPSVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "DPSVal_TinyLabel", components);
		DPSLbl_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "DPSLbl_TinyLabel", components);
		ExtraDesc_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ExtraDesc_TinyLabel", components);
		NoBuyContainer_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "NoBuyContainer_LBL_TinyLabel", components);
		BuySellNowLbl_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "BuySellNowLbl_TinyLabel", components);
		costPerVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "costPerVal_TinyLabel", components);
		leftVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "leftVal_TinyLabel", components);
		amountToBuy_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "amountToBuy_TinyLabel", components);
		BuySellVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "BuySellVal_TinyLabel", components);
		Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "Spinner_TinyUIAnim", components);
		CmpBuySell_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpBuySell_T", components);
		BG_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BG_T", components);
		Frame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Frame_T", components);
		Shadow_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Shadow_T", components);
		Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Icon_T", components);
		Title_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Title_T", components);
		LargeDesc_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LargeDesc_T", components);
		AtkLbl_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AtkLbl_T", components);
		AtkVal_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AtkVal_T", components);
		AtkTypeIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AtkTypeIcon_T", components);
		DPSVal_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "DPSVal_T", components);
		DPSLbl_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "DPSLbl_T", components);
		miniArrowAtk_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "miniArrowAtk_T", components);
		miniArrowDps_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "miniArrowDps_T", components);
		Overlay_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Overlay_T", components);
		Overlay2_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Overlay2_T", components);
		InfoLabelContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "InfoLabelContainer_T", components);
		ExtraDesc_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ExtraDesc_T", components);
		NoBuyContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NoBuyContainer_T", components);
		NoBuyContainer_LBL_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NoBuyContainer_LBL_T", components);
		BuySellContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BuySellContainer_T", components);
		Spinner_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Spinner_T", components);
		BuySellNowLbl_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BuySellNowLbl_T", components);
		MoreThenOne_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "MoreThenOne_T", components);
		Minus_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Minus_T", components);
		MinusIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "MinusIcon_T", components);
		Plus_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Plus_T", components);
		PlusIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "PlusIcon_T", components);
		costPerVal_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "costPerVal_T", components);
		leftVal_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "leftVal_T", components);
		buyCurrencyIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "buyCurrencyIcon_T", components);
		CountBg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CountBg_T", components);
		amountToBuy_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "amountToBuy_T", components);
		BuySell_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BuySell_T", components);
		BuySellVal_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BuySellVal_T", components);
		BuySellCostIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BuySellCostIcon_T", components);
		miniArrowAtk_TweenPosition = InstaFinderUtils.SetField<TweenPosition>(CMP_NAME, "miniArrowAtk_TweenPosition", components);
		miniArrowDps_TweenPosition = InstaFinderUtils.SetField<TweenPosition>(CMP_NAME, "miniArrowDps_TweenPosition", components);
		Title_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Title_UILabel", components);
		LargeDesc_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "LargeDesc_UILabel", components);
		AtkLbl_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "AtkLbl_UILabel", components);
		AtkVal_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "AtkVal_UILabel", components);
		DPSVal_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "DPSVal_UILabel", components);
		DPSLbl_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "DPSLbl_UILabel", components);
		ExtraDesc_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ExtraDesc_UILabel", components);
		NoBuyContainer_LBL_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "NoBuyContainer_LBL_UILabel", components);
		BuySellNowLbl_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "BuySellNowLbl_UILabel", components);
		costPerVal_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "costPerVal_UILabel", components);
		leftVal_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "leftVal_UILabel", components);
		amountToBuy_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "amountToBuy_UILabel", components);
		BuySellVal_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "BuySellVal_UILabel", components);
		BG_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BG_UISprite", components);
		Frame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Frame_UISprite", components);
		Shadow_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Shadow_UISprite", components);
		Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", components);
		AtkTypeIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "AtkTypeIcon_UISprite", components);
		miniArrowAtk_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "miniArrowAtk_UISprite", components);
		miniArrowDps_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "miniArrowDps_UISprite", components);
		Overlay_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Overlay_UISprite", components);
		Overlay2_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Overlay2_UISprite", components);
		Spinner_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Spinner_UISprite", components);
		Minus_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Minus_UISprite", components);
		MinusIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "MinusIcon_UISprite", components);
		Plus_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Plus_UISprite", components);
		PlusIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "PlusIcon_UISprite", components);
		buyCurrencyIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "buyCurrencyIcon_UISprite", components);
		CountBg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CountBg_UISprite", components);
		BuySell_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BuySell_UISprite", components);
		BuySellCostIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BuySellCostIcon_UISprite", components);
		CmpBuySell_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpBuySell_UIWidget", components);
		NoBuyContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "NoBuyContainer_UIWidget", components);
		BuySellContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "BuySellContainer_UIWidget", components);
		}
        #endregion

        #region Class Properties

		/// <summary>
		/// Spawned once inside InfoLabelContainer_T during first setup and torn down in Destroy.
		/// </summary>
		private CmpInfoLabel _infoLabel;
		/// <summary>
		/// Chooses the Buy or Sell path in OnBuySellClick, RefreshLabels and SetContent; in this
		/// file it is set only by SetBuyContent and SetSellContent.
		/// </summary>
		public BuySellState state;
        /// <summary>
        /// Current item. It keeps its previous value when SetContent receives null, because that
        /// path returns before assigning it.
        /// </summary>
        public IInventoryItem item;
        /// <summary>
        /// Built once in Spawn and handed to item.SetUIInfoDetails. SetContent clears its elements
        /// when given no item.
        /// </summary>
        public UIDetailsRefs detailsRefs;
        /// <summary>
        /// Quantity to trade. SetContent resets it to 1, OnMinusClick keeps it at least 1, and
        /// OnPlusClick caps it at the owned count. If the owned count is 0, a plus click sets it to
        /// 0, which OnBuySellClick then ignores.
        /// </summary>
        public int amount;
        /// <summary>
        /// Static, so one in-flight request blocks every CmpBuySell instance. It is true from
        /// sending until the response callback, and Tick shows the spinner while it is set.
        /// </summary>
        public static bool makingServerRequest;

        /// <summary>
        /// Seconds a minus or plus button must be held before Tick starts repeating its click on
        /// every tick.
        /// </summary>
        public const float HOLD_TIME = 0.4f;
        /// <summary>
        /// Minimum delay, counted down in curBuySellButtonReactivateTime, before a hidden buy/sell
        /// button may come back.
        /// </summary>
        public const float BUTTON_REACTIVATE_WAIT_TIME = 0.5f;
        public float curHoldTime;
        /// <summary>
        /// Set to BUTTON_REACTIVATE_WAIT_TIME when the button is hidden and reduced by dt on every
        /// Tick. It must reach 0 or below before the button is shown again.
        /// </summary>
        public float curBuySellButtonReactivateTime;

		/// <summary>
		/// Handle of the running fade. SetContent stops it before starting a new fade, so two fades
		/// never drive the widget's alpha at once.
		/// </summary>
		public Coroutine currentFadeCR;
        /// <summary>
        /// Reads through item, so it and the three flags below need item to be set.
        /// </summary>
        public MerchantItemType MerchantItemType
        {
            get { return item.GetMerchantType(); }
        }

        public bool isGear
        {
            get { return MerchantItemType == MerchantItemType.Gear; }
        }

        public bool isItem
        {
            get { return MerchantItemType == MerchantItemType.Item; }
        }

        public bool isKeyItem
        {
            get { return MerchantItemType == MerchantItemType.KeyItem; }
        }

        /// <summary>
        /// Per-unit buy cost times quantity; for example, 3 units at 50 give 150.
        /// </summary>
        public long TotalBuyCost { get { return amount * item.GetMerchantBuyCost(); } }
        /// <summary>
        /// Same multiplication for gem-priced items; RefreshLabels and Buy use it instead of
        /// TotalBuyCost when CostsGemsForMerchant is true.
        /// </summary>
        public long TotalGemCost { get { return amount * item.GetMerchantGemBuyCost(); } }
        /// <summary>
        /// Floored at 1, so selling never quotes 0 even when the per-unit sell price is 0; for
        /// example, 4 × 0 gives 1. This floor also feeds the merchant-gold and wallet checks.
        /// </summary>
        public long TotalSellCost { get { return Mathf.Max(1,amount * item.GetMerchantSellCost()); } }
        /// <summary>
        /// Both the shop-wide flag and this class's static flag must be clear; Buy and Sell return
        /// silently otherwise.
        /// </summary>
        public bool CanMakeServerRequest { get { return !ScreenShop.activeServerRequest && !makingServerRequest; } }
        #endregion

        #region Spawning Methods

		/// <summary>
		/// Gets an instance from the prefab under parent. One-time setup runs only when instafound
		/// is false. The position and the spinner are reset on every call.
		/// </summary>
		public static CmpBuySell Spawn(Transform parent,Vector3 pos)
		{
			CmpBuySell cmp = UIComponents.ObjFromPrefab<CmpBuySell>(ref prefab, CMP_NAME, parent) as CmpBuySell;

			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Callbacks are wired only during first setup; a pooled instance keeps them, so
				// doing this again on each spawn is not needed.
				cmp.Minus_TinyButton.clickCallback = cmp.OnMinusClick;
				cmp.Plus_TinyButton.clickCallback = cmp.OnPlusClick;
				cmp.BuySell_TinyButton.clickCallback = () => cmp.OnBuySellClick();

				// Maps this panel's labels, sprites and arrow tweens to the slots that
				// item.SetUIInfoDetails fills in SetContent.
				cmp.detailsRefs = new UIDetailsRefs
				{
					nameLabel = cmp.Title_UILabel,
					nameTinyLabel = cmp.Title_TinyLabel,
					icon = cmp.Icon_UISprite,
					frame = cmp.Frame_UISprite,
					descLineOne = cmp.LargeDesc_UILabel,
					descLineTwo = cmp.ExtraDesc_UILabel,
					atkLabel = cmp.AtkLbl_UILabel,
					atkAmount = cmp.AtkVal_UILabel,
					attackTypeIcon = cmp.AtkTypeIcon_UISprite,
					dpsLabel = cmp.DPSLbl_UILabel,
					dpsAmount = cmp.DPSVal_UILabel,
					attackArrowSprite = cmp.miniArrowAtk_UISprite,
					attackArrowTween = cmp.miniArrowAtk_TweenPosition,
					dpsArrowSprite = cmp.miniArrowDps_UISprite,
					dpsArrowTween = cmp.miniArrowDps_TweenPosition
				};
				cmp._infoLabel = CmpInfoLabel.Spawn(cmp.InfoLabelContainer_T, 0);
			}


			// Applied on every spawn, including reuse, so a pooled panel moves to the new
			// position.
			cmp.transform.localPosition = pos;

			// Hides any spinner left visible from a request made while the panel was last in use.
			UIComponents.HideSpinner(cmp.Spinner_TinyUIAnim);

			return cmp;
		}

		#endregion

		/// <summary>
		/// The owner must call this regularly: hold-repeat and the spinner/button swap happen only
		/// here. While a button stays held past HOLD_TIME, its click fires once per Tick. Minus
		/// wins if both are held.
		/// </summary>
		public void Tick(float dt)
        {
            if(Minus_TinyButton.holdTime > HOLD_TIME)
            {
                OnMinusClick();
            }
            else if(Plus_TinyButton.holdTime > HOLD_TIME)
            {
                OnPlusClick();
            }

            // The activeInHierarchy check makes this run once per request instead of every frame.
            // It hides the button, shows the spinner and restarts the reactivation wait.
            if (makingServerRequest && BuySell_TinyButton.gameObject.activeInHierarchy)
            {
                BuySell_TinyButton.gameObject.SetActive(false);
                UIComponents.ShowSpinner(Spinner_TinyUIAnim);
                curBuySellButtonReactivateTime = BUTTON_REACTIVATE_WAIT_TIME;
            }
            else if (!makingServerRequest && !BuySell_TinyButton.gameObject.activeInHierarchy &&
                     CmpBuySell_UIWidget.alpha >= 1 && curBuySellButtonReactivateTime <= 0)
            {
                BuySell_TinyButton.gameObject.SetActive(true);
                UIComponents.HideSpinner(Spinner_TinyUIAnim);
                UIComponents.HideSpinner(ScreenShop.instance.RefreshSpinner_TinyUIAnim);
                ScreenShop.instance.RefreshNowBg_T.gameObject.SetActive(true);
                ScreenShop.instance.invSlotData.slotClickingDisabled = false;
                ScreenShop.instance.RefreshCurrent();
            }
            // Counts down on every tick, even during the request. If a request takes 0.8s, the
            // 0.5s wait has already passed when the flag clears, so the button returns on the next
            // tick at full alpha.
            curBuySellButtonReactivateTime -= dt;
        }

        /// <summary>
        /// Decrement, then clamp; at amount 1, this gives 0 and then 1 again, so the quantity never
        /// drops below one.
        /// </summary>
        void OnMinusClick()
        {
            amount--;
            amount = Mathf.Max(amount, 1);
            RefreshLabels();
        }
        
        /// <summary>
        /// Increments first, so going one past the owned count triggers the red notice at the plus
        /// icon and the pop on the left-count label; the clamp then undoes the step. For example,
        /// with 3 owned, 3 becomes 4, the notice shows, and the amount returns to 3.
        /// </summary>
        void OnPlusClick()
        {
            amount++;
            if(amount > item.GetOwnedCount())
            {
                UI.ShowText(LocalizationManager.GetText("ui_merchant_info_no_items_left"), PlusIcon_T.position, UILabelColorType.Red);
                Utils.Coroutines.Pop(leftVal_T, 0.1f, 0.1f);
            }
            amount = Mathf.Min(amount, item.GetOwnedCount());

            RefreshLabels();
        }

        /// <summary>
        /// Amount can be 0 only after a plus click on an item with none owned; that case is
        /// ignored.
        /// </summary>
        void OnBuySellClick()
        {
            if (amount == 0)
                return;

            if (state == BuySellState.Buy)
            {
                Buy();
            }
            else if (state == BuySellState.Sell)
            {
                Sell();
            }
        }

        /// <summary>
        /// Each out value is the item cast with as, so it is null unless item is that type. Callers
        /// pass the outs in the same order as this signature.
        /// </summary>
        void GetItemTypeAndInst(out ItemInst itemInst, out GearInstance gearInst, out KeyItemInst keyItemInst, out ToolModInst toolModInst)
        {
            gearInst = item as GearInstance;
            itemInst = item as ItemInst;
            keyItemInst = item as KeyItemInst;
            toolModInst = item as ToolModInst;
        }

        /// <summary>
        /// Checks only one currency: gems when the item is gem-priced, gold otherwise, each against
        /// the total for the current amount.
        /// </summary>
        bool CanAfford()
        {
            bool canAfford = true;
            if (item.CostsGemsForMerchant() && PlayerManager.Gems < TotalGemCost)
            {
                canAfford = false;
            }
            else if(!item.CostsGemsForMerchant() && PlayerManager.Gold < TotalBuyCost)
            {
                canAfford = false;
            }
            return canAfford;
        }

        /// <summary>
        /// Adds the stack already owned, looked up by definition id, to the amount being bought.
        /// For example, with max 99, 95 owned and 5 to buy, 100 &gt; 99 blocks the purchase;
        /// exactly 99 is allowed.
        /// </summary>
        bool ReachedMaxStackForItem(ItemInst itemInst)
        {
            int alreadyOwned = 0;
            ItemInst existInst = PlayerManager.GetItemInstance(itemInst.Def.id);

            if (existInst != null)
            {
                alreadyOwned = existInst.GetOwnedCount();
            }

            return amount + alreadyOwned > itemInst.Def.maxQuantity;
        }

        /// <summary>
        /// Anything that is not an ItemInst reports false; RefreshLabels and Buy only call it when
        /// they treat the item as an item.
        /// </summary>
        bool CanBuyItem()
        {
            if (!(item is ItemInst))
                return false;

            return !ReachedMaxStackForItem(item as ItemInst);
        }

        /// <summary>
        /// The popup's callback, when the shop is open, sets the shop as the default inner screen
        /// and closes the shop screen.
        /// </summary>
        void ShowNotEnoughGems()
        {
            bool isIdle = Game.state == GameState.Idle;
            UI.ShowNotEnoughGems(isIdle, delegate
            {
                if (ScreenShop.instance != null)
                {
                    ScreenShop.defaultToScreen = InnerScreenType.InnerScreenShop;
                    ScreenShop.instance.Close();
                }
            });
        }

        /// <summary>
        /// Runs its checks in a fixed order — gear space, gems, gold, stack limit, owned key item —
        /// and the first failure shows its own message and returns. Only after all pass and no
        /// request is running does it play feedback and send the buy request.
        /// </summary>
        void Buy()
        {
            GearInstance gearInst;
            ItemInst itemInst;
            KeyItemInst keyItemInst;
            ToolModInst toolModInst;

            GetItemTypeAndInst(out itemInst, out gearInst, out keyItemInst, out toolModInst);

            // Gear room is checked for one piece, whatever amount is selected.
            int amountNeeded = 1;
            if (isGear && !PlayerManager.HasEnoughRoomForNewGear(amountNeeded))
            {
                UI.ShowNotEnoughGearSpace(amountNeeded);
                return;
            }
            
            if (item.CostsGemsForMerchant() && PlayerManager.Gems < TotalGemCost)
            {
                ShowNotEnoughGems();
                return;
            }

            if (!item.CostsGemsForMerchant() && PlayerManager.Gold < TotalBuyCost)
            {
                // Buy is passed as a callback, so the popup can retry the purchase; a retry runs
                // every check again from the top.
                UI.ShowNotEnoughGoldPopup("MerchantBuySell", TotalBuyCost, Buy, ShowNotEnoughGems);
                return;
            }

            // The stack message appears only when the stack limit is the cause; otherwise the
            // method returns without a message.
            if (isItem && !CanBuyItem())
            {
                if (ReachedMaxStackForItem(itemInst))
                {
                    UI.ShowText
                    (
                        LocalizationManager.GetText("ui_merchant_info_max_stack_amount"),
                        BuySell_T.position,UILabelColorType.Red
                    );
                }
                
                return;
            }

            if (isKeyItem && PlayerManager.keyItems.HasKeyItem(item.GetMerchantDefId()))
            {
                UI.ShowAlreadyHaveKeyItem();
                return;
            }

            // Items and key items are sent by their merchant definition id and gear by its
            // instance id. Any other merchant type gives -1, which stops the purchase below.
            long boughtDefId = (isItem || isKeyItem) ? item.GetMerchantDefId() :
                               isGear             ? gearInst.id :
                               -1;
           
            // Placed after the validation popups, so those still show while a request is running,
            // but a second request is never sent.
            if (boughtDefId == -1 || !CanMakeServerRequest)
                return;
         
            // Sounds and the slot poof play before the request is sent, so they play even if the
            // server then reports failure.
            Audio.PlaySound(SoundFXType.UiItemBought);
            Audio.PlaySound(ScreenShop.content.merchantDef.buySound);

            ScreenShop.instance.invSlotData.selectedSlot.ShowTrashPoof(ScreenShop.instance.PageScroll_UIPanel.transform);

            MerchantItemType type = item.GetMerchantType();

            // Merchant id comes from the shop's current content, and count is the selected amount.
            var requestdata = new BuyMerchantRequest
            {
                function = "MerchantService.BuyRequest",
                merchantId = ScreenShop.content.merchantResponse.merchantData.merchantId,
                count = amount,
                itemId = boughtDefId,
                itemType = type
            };

            // Raised just before sending; the callback clears it before checking success, so Tick
            // can bring the button back after a failed response as well.
            makingServerRequest = true;
            ServerManager.SendRequest(requestdata, delegate (string json) {

                makingServerRequest = false;
                SyncMerchantResponse response = JsonUtility.FromJson<SyncMerchantResponse>(json);

                // On a failed response nothing else changes apart from the flag being cleared.
                if (response.success)
                {
                    ScreenShop.instance.ActivateCoinEffect();

                    // Replaces the shop content with the server's merchant state and stamps it
                    // with realtimeSinceStartup.
                    ScreenShop.SetContent
                    (
                        new MerchantContent
                        {
                            merchantDef = ScreenShop.content.merchantDef,
                            merchantResponse = response,
                            syncTime = Time.realtimeSinceStartup
                        }
                    );

                    // At most one branch applies, chosen in this order: gear with level above 0,
                    // then an item with count above 0, then a key item with id 0 or higher.
                    if (response.merchantData.playerGear != null && response.merchantData.playerGear.level > 0)
                    {
                        GearInstance merchGearInst = response.merchantData.playerGear;
                        // Deleting before adding replaces any copy of this gear instance already
                        // held with the server's version.
                        PlayerManager.DeleteGearInstance(merchGearInst, "SideIdle");
                        PlayerManager.AddGearInstance(merchGearInst);
                        CharacterClassInst classInst = Game.player.ClassInst;

                        MetricManager.SubmitMerchantBought("Gear");
                        
                        string reason = string.Empty;
                        // The equip offer appears only when the player's current class can equip
                        // the gear; the reason text is not used.
                        if (merchGearInst.CanEquip(classInst, out reason))
                        {
                            int slotindex = 0;
                            EquipSlotType equipType = merchGearInst.GetEquipSlotType();
                            // An accessory goes into slot 1 only when slot 0 is filled and slot 1
                            // is empty; in every other case it targets slot 0.
                            if (equipType == EquipSlotType.Accessory 
                                && classInst.GetInventoryItemForEquipSlot(EquipSlotType.Accessory, 0) != null
                                && classInst.GetInventoryItemForEquipSlot(EquipSlotType.Accessory, 1) == null)
                            {
                                slotindex = 1;
                            }
                            // The first Replace swaps {LEVEL} for the localized level word. The
                            // second then fills any {LEVEL} still in the text with the gear's
                            // number, which happens only if that localized word itself contains
                            // the placeholder.
                            string body = LocalizationManager.GetText("ui_common_equip_request_desc").Replace("{LEVEL}",LocalizationManager.GetText("ui_common_level"));
                            body = body.Replace("{LEVEL}", merchGearInst.level.ToString());
                            body = body.Replace("{NAME}", merchGearInst.GetLootDropName());
                            // The confirm lambda captures classInst, equipType and slotindex as
                            // they are now; it equips only if the player confirms.
                            UI.ShowConfirmation(new ConfirmRequest
                            {
                                title = LocalizationManager.GetText("ui_common_equip_request_title"),
                                body = body,
                                confirmCallBack = () => merchGearInst.Equip(classInst, equipType, slotindex),
                                noText = LocalizationManager.GetText("ui_confirmation_no"),
                            });
                        }                       
                    }
                    else if (response.merchantData.playerItem != null && response.merchantData.playerItem.count > 0)
                    {
                        PlayerManager.AddItems(response.merchantData.playerItem, false, true, false);
                        MetricManager.SubmitMerchantBought("Item");

                    }
                    else if(response.merchantData.playerKeyItem != null && response.merchantData.playerKeyItem.keyItemId >= 0)
                    {
                        PlayerManager.keyItems.AddKeyItem(response.merchantData.playerKeyItem);
                        MetricManager.SubmitMerchantBought("KeyItem");
                    }
                    
                    // Runs after any successful buy, whichever branch applied, so local gold and
                    // gems always end at the server's balances.
                    PlayerManager.SetGoldAndGemsFromServer
                    (
                        response.merchantData.newGoldBalance,
                        response.merchantData.newGemBalance,
                        true
                    );
                }

            }, null);
        }

        /// <summary>
        /// forceSell skips both confirmation prompts below. Each prompt calls Sell(true) on
        /// confirm, so confirming the wallet prompt also skips the equipped-gear prompt.
        /// </summary>
        void Sell(bool forceSell = false)
        {
            GearInstance gearInst;
            ItemInst itemInst;
            KeyItemInst keyItemInst;
            ToolModInst toolModInst;

            GetItemTypeAndInst(out itemInst, out gearInst, out keyItemInst, out toolModInst);

            // Only items, by definition id, and gear, by instance id, can be sold; key items and
            // other types give -1 and return.
            long soldDefId = isItem ? item.GetMerchantDefId() :
                             isGear ? gearInst.id :
                             -1;

            if (soldDefId == -1 || !CanMakeServerRequest)
                return;
            long totalSellCost = TotalSellCost;
            // Asks before a sale whose gold would exceed the wallet limit; the player can confirm
            // to sell anyway.
            if (!forceSell && PlayerManager.AddingAmountWillExceedWallet((long)Mathf.Max(1f, totalSellCost)))
            {
                ConfirmRequest request = new ConfirmRequest
                {
                    title = LocalizationManager.GetText("ui_merchant_sell_goldLimit_title"),
                    body = LocalizationManager.GetText("ui_merchant_sell_goldLimit_body"),
                    confirmCallBack = delegate
                    {
                        Sell(true);
                    },
                    noCallBack = null
                };
                UI.ShowConfirmation(request);
                return;
            }

            // Selling equipped gear needs an extra confirmation.
            if(!forceSell && isGear && PlayerManager.IsGearCurrentlyEquipped(gearInst))
            {
                ConfirmRequest request = new ConfirmRequest
                {
                    title = LocalizationManager.GetText("ui_merchant_sell_equipped_title"),
                    body = LocalizationManager.GetText("ui_merchant_sell_equipped_body"),
                    confirmCallBack = delegate
                    {
                        Sell(true);
                    },
                    noCallBack = null
                };
                UI.ShowConfirmation(request);
                return;
            }

            // Without merchant data the sale returns silently. With it, the merchant must hold at
            // least TotalSellCost gold; otherwise an OK popup explains and the sale stops.
            if (ScreenShop.content.merchantResponse != null && ScreenShop.content.merchantResponse.merchantData != null)
            {
                if (ScreenShop.content.merchantResponse.merchantData.merchantGold < TotalSellCost)
                {
                    OkRequest okrequest = new OkRequest
                    {
                        title = LocalizationManager.GetText("ui_merchant_insufficient_gold_title"),
                        body = LocalizationManager.GetText("ui_merchant_insufficient_gold_body"),
                    };
                    UI.ShowConfirmation(okrequest);
                    return;
                }
            }
            else
            {
                return;
            }

            // itemType uses the property, which reads item's merchant type, while itemId follows
            // the id choice above.
            var requestdata = new SellMerchantRequest
            {
                function = "MerchantService.SellRequest",
                count = amount,
                itemId = soldDefId,
                itemType = MerchantItemType,
                merchantId = ScreenShop.content.merchantResponse.merchantData.merchantId
            };

            // The poof and sound play before sending, independent of the server's answer.
            ScreenShop.instance.invSlotData.selectedSlot.ShowSellPoof(ScreenShop.instance.PageScroll_UIPanel.transform);
            Audio.PlaySound(SoundFXType.UiItemSold);

            // Same flag handling as Buy: raised before sending, cleared first in the callback, so
            // Tick swaps the spinner back after any response.
            makingServerRequest = true;
            ServerManager.SendRequest(requestdata, delegate (string json) {

                makingServerRequest = false;
                SyncMerchantResponse response = JsonUtility.FromJson<SyncMerchantResponse>(json);

                if (response.success)
                {
                    // On success the shop content is replaced first, then the coin effect plays.
                    ScreenShop.SetContent
                    (
                        new MerchantContent
                        {
                            merchantDef = ScreenShop.content.merchantDef,
                            merchantResponse = response,
                            syncTime = Time.realtimeSinceStartup
                        }
                    );

                    ScreenShop.instance.ActivateCoinEffect();

                    // Sold gear is removed by the returned instance. A sold item instead has its
                    // count set from the returned instance, and the displayed player is refreshed.
                    if (response.merchantData.playerGear != null && response.merchantData.playerGear.level > 0)
                    {
                        PlayerManager.DeleteGearInstance(response.merchantData.playerGear, "SideIdle");
                        
                        MetricManager.SubmitMerchantSold("Gear");
                    }
                    else if (response.merchantData.playerItem != null && response.merchantData.playerItem.itemDefId != -1)
                    {
                        PlayerManager.SetItemCountFromSoldInstance(response.merchantData.playerItem);
                        Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "SideIdle", 1f, false, true);

                        MetricManager.SubmitMerchantSold("Item");

                    }

                    // The server's balances overwrite the local gold and gems after every
                    // successful sale.
                    PlayerManager.SetGoldAndGemsFromServer
                    (
                        response.merchantData.newGoldBalance,
                        response.merchantData.newGemBalance,
                        true
                    );

                }
            }, null);
        }

        /// <summary>
        /// Only turns the amount label red. The button stays clickable, and Buy and Sell repeat
        /// their own checks when pressed.
        /// </summary>
        void SetBuySellButtonDisabled()
        {
            amountToBuy_TinyLabel.SetColorAndStroke(UILabelColorType.Red,UILabelStrokeType.Red);
        }
        /// <summary>
        /// Resets both label colours to normal first and turns them red only when a check fails, so
        /// earlier red states never linger. This local isItem tests the class type, not the
        /// merchant type used by the property.
        /// </summary>
        void RefreshLabels()
        {
            bool isItem = item is ItemInst;
            bool isBuy = state == BuySellState.Buy;

            amountToBuy_UILabel.text = amount.ToString();
            amountToBuy_TinyLabel.SetColorAndStroke(UILabelColorType.White, UILabelStrokeType.Black);
            BuySellVal_TinyLabel.SetColorAndStroke(UILabelColorType.White, UILabelStrokeType.DarkGreen);
            
            if (isBuy)
            {
                // Evaluated as (isItem && !CanBuyItem()) || !CanAfford(): a full stack or an
                // unaffordable total both mark the amount red.
                if (isItem && !CanBuyItem() || !CanAfford())
                {
                    SetBuySellButtonDisabled();
                }
            }
            else if (!isBuy && ScreenShop.content.merchantResponse.merchantData.merchantGold < TotalSellCost)
            {
                SetBuySellButtonDisabled();
            }

            // Shows the gold total for the current state; the block below switches to the gem icon
            // and gem total for gem-priced buys.
            BuySellVal_UILabel.text = isBuy ? TotalBuyCost.ToString() : TotalSellCost.ToString();

            BuySellCostIcon_UISprite.spriteName = CurrencyType.Gold.GetIconName();
            if (isBuy && item.CostsGemsForMerchant())
            {
                BuySellCostIcon_UISprite.spriteName = CurrencyType.Gem.GetIconName();
                BuySellVal_UILabel.text = TotalGemCost.ToString();
            }

            // Shows the owned count minus the selected amount. For example, 5 owned with 5
            // selected shows 0 in red, and 5 owned with 2 selected shows 3 in white.
            int owned = item.GetOwnedCount() - amount;
            leftVal_UILabel.text = LocalizationManager.GetText("ui_common_amount_left").Replace("{VALUE}",owned.ToString());

            if (owned == 0)
            {
                leftVal_TinyLabel.SetColorAndStroke(UILabelColorType.Red, UILabelStrokeType.Red);
            }
            else
            {
                leftVal_TinyLabel.SetColorAndStroke(UILabelColorType.White, UILabelStrokeType.Black);
            }

            // Chests always have the buy/sell button hidden, and this repeats on every refresh.
            if (item is ChestInst)
            {
                BuySell_T.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// state must be set before SetContent, because SetContent and RefreshLabels read it.
        /// </summary>
        public void SetBuyContent(IInventoryItem item,CharacterClassInst classInst)
        {
            state = BuySellState.Buy;
            SetContent(item, classInst);

        }

        public void SetSellContent(IInventoryItem item, CharacterClassInst classInst)
        {
            state = BuySellState.Sell;
            SetContent(item, classInst);

        }

        /// <summary>
        /// With null it clears the details, hides the button and fades the panel out if visible,
        /// leaving item unchanged. Otherwise it fades the panel in, stores the item, resets the
        /// amount to 1 and refreshes every label.
        /// </summary>
        void SetContent(IInventoryItem itemIn, CharacterClassInst classInst)
        {
	        if (itemIn == null)
	        {
		        this.detailsRefs.ClearAllUIElements();
		        this.BuySell_T.gameObject.SetActive(false);
		        if (CmpBuySell_UIWidget.alpha > 0)
		        {
			        // Stops any fade still running before starting a new one, so the two fades
			        // don't both drive alpha.
			        if (currentFadeCR != null) Game.StopCR(ref currentFadeCR);
			        currentFadeCR = Game.StartCR(CmpBuySell_UIWidget.Fade(CmpBuySell_UIWidget.alpha,0,0.3f));			  
		        }
		        return;
	        }

	        if (CmpBuySell_UIWidget.alpha < 1)
	        {
		        if (currentFadeCR != null) Game.StopCR(ref currentFadeCR);
		        currentFadeCR = Game.StartCR(CmpBuySell_UIWidget.Fade(CmpBuySell_UIWidget.alpha,1,0.3f));			  
	        }
	        
            // This local shadows the field; true means buy.
            bool state = this.state == BuySellState.Buy;

            // The comparison arrows start hidden; SetUIInfoDetails, called at the end, receives
            // their sprites and tweens through detailsRefs.
            miniArrowAtk_T.gameObject.SetActive(false);
            miniArrowDps_T.gameObject.SetActive(false);
            item = itemIn;
            amount = 1;
            
            costPerVal_UILabel.text = state ? item.GetMerchantBuyCost().ToString() : item.GetMerchantSellCost().ToString();

            // Quantity controls show only when more than one is owned. The single-item label shows
            // only when exactly one is owned and the item isn't a chest, so at 0 owned neither
            // shows.
            MoreThenOne_T.gameObject.SetActive(item.GetOwnedCount() > 1);
            BuySellNowLbl_T.gameObject.SetActive(item.GetOwnedCount() == 1 &&  !(item is ChestInst));
            // In sell state the label reads the "ui_common_sell_now" text.
            BuySellNowLbl_UILabel.text = LocalizationManager.GetText(state ? string.Empty : "ui_common_sell_now");

            bool showBuySellContainer = true;
            // Quest items swap the buy/sell container for the no-buy container; every other item
            // shows buy/sell.
            if (itemIn is ItemInst)
            {
                var itemInst = itemIn as ItemInst;
                if( itemInst.Def.type == ItemType.Quest)
                {
                    showBuySellContainer = false;
                }
            }

            this.BuySellContainer_T.SetActive(showBuySellContainer);
            this.NoBuyContainer_T.SetActive(!showBuySellContainer);

            // Labels are refreshed before the item fills its detail fields through detailsRefs.
            RefreshLabels();
            item.SetUIInfoDetails(detailsRefs,classInst);
        }

        #region Clean Up

        /// <summary>
        /// Returns the panel to the pool under CMP_NAME, then destroys the info label spawned
        /// during first setup and clears the reference.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this,CMP_NAME);

            if (_infoLabel != null)
            {
                _infoLabel.Destroy();
                _infoLabel = null;
            }
        }


        #endregion

    }
}
