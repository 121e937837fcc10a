/*
 * Runs a merchant shop screen where the player buys merchant stock or sells their own gear and
 * items. The static SetContent takes a server merchant response, filters its key items, marks each
 * instance as coming from the shop and records which of the three tabs have anything in them. Init
 * then dresses the screen from the merchant definition, and tab or mode clicks rebuild the slot
 * list held by invSlotData, whose selection event feeds the buy/sell panel. Tick counts down the
 * stock expiry, recomputes the gem price of an early refresh and asks for new stock once time runs
 * out. Static fields (content, shopMode, activeServerRequest, instance and the tab flags) carry
 * state between calls and visits, and SetContent must have run before Init or Tick read content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace CALNEVEL
{
    /// <summary>
    /// A UIBase screen whose many public fields are not serialized; Awake fills them from the
    /// screen's own hierarchy before any other method uses them.
    /// </summary>
    public class ScreenShop : UIBase
    {
        #region Inspector

        /// <summary>
        /// Every [NonSerialized] field in this region is assigned in Awake by a name lookup, not in
        /// the inspector, so it is null until Awake has run.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D Chat_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D Buy_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D Sell_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D ButtonDetails_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D Tab_Inv_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D Tab_Items_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D Tab_Other_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D PageGrid_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D RefreshNow_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D Exit_BoxCollider2D;

        /// <summary>
        /// Filled by the same name lookup as the other fields; Awake gives it no further use.
        /// </summary>
        [NonSerialized]
        public ScreenShop ScreenShop_ScreenShop;

        [NonSerialized]
        public TinyButton Chat_TinyButton;

        [NonSerialized]
        public TinyButton Buy_TinyButton;

        [NonSerialized]
        public TinyButton Sell_TinyButton;

        [NonSerialized]
        public TinyButton ButtonDetails_TinyButton;

        [NonSerialized]
        public TinyButton Tab_Inv_TinyButton;

        [NonSerialized]
        public TinyButton Tab_Items_TinyButton;

        [NonSerialized]
        public TinyButton Tab_Other_TinyButton;

        [NonSerialized]
        public TinyButton RefreshNow_TinyButton;

        [NonSerialized]
        public TinyButton Exit_TinyButton;

        [NonSerialized]
        public TinyLabel Buy_LBL_TinyLabel;

        [NonSerialized]
        public TinyLabel Sell_LBL_TinyLabel;

        [NonSerialized]
        public TinyLabel Lbl_Details_TinyLabel;

        [NonSerialized]
        public TinyLabel PageCount_TinyLabel;

        [NonSerialized]
        public TinyLabel RefreshNowVal_TinyLabel;

        [NonSerialized]
        public TinyLabel RefreshNowLbl_TinyLabel;

        [NonSerialized]
        public TinyLabel NewItemsInLbl_TinyLabel;

        [NonSerialized]
        public TinyLabel NewItemsInVal_TinyLabel;

        [NonSerialized]
        public TinyLabel Exit_LBL_TinyLabel;

        [NonSerialized]
        public TinyLabel MerchGoldVal_TinyLabel;

        [NonSerialized]
        public TinyUIAnim Merchant_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim Chat_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim selectedDiamond_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim ButtonBacking_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim RefreshSpinner_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim RefreshNow_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim notif_TinyUIAnim;

        [NonSerialized]
        public Transform ScreenShop_T;

        [NonSerialized]
        public Transform TopBG_T;

        [NonSerialized]
        public Transform HeroIcon_T;

        [NonSerialized]
        public Transform BotBG_T;

        [NonSerialized]
        public Transform BotBGR_T;

        [NonSerialized]
        public Transform Merchant_T;

        [NonSerialized]
        public Transform Counter_T;

        [NonSerialized]
        public Transform Chat_T;

        [NonSerialized]
        public Transform ShopOptions_T;

        [NonSerialized]
        public Transform Buy_LBL_T;

        [NonSerialized]
        public Transform Buy_T;

        [NonSerialized]
        public Transform Sell_LBL_T;

        [NonSerialized]
        public Transform Sell_T;

        [NonSerialized]
        public Transform selectedDiamond_T;

        [NonSerialized]
        public Transform ButtonDetails_T;

        [NonSerialized]
        public Transform ButtonBacking_T;

        [NonSerialized]
        public Transform Lbl_Details_T;

        [NonSerialized]
        public Transform TabGrid_T;

        [NonSerialized]
        public Transform Tab_Inv_T;

        [NonSerialized]
        public Transform Inv_Icon_T;

        [NonSerialized]
        public Transform Tab_Items_T;

        [NonSerialized]
        public Transform Items_Icon_T;

        [NonSerialized]
        public Transform Tab_Other_T;

        [NonSerialized]
        public Transform Other_Icon_T;

        [NonSerialized]
        public Transform PageCount_T;

        [NonSerialized]
        public Transform MiniSelectionGrid_T;

        [NonSerialized]
        public Transform PageBackground2Rows_T;

        [NonSerialized]
        public Transform PageScroll_T;

        [NonSerialized]
        public Transform PageGrid_T;

        [NonSerialized]
        public Transform BR_T;

        [NonSerialized]
        public Transform RefreshSpinner_T;

        [NonSerialized]
        public Transform RefreshNowBg_T;

        [NonSerialized]
        public Transform RefreshNow_T;

        [NonSerialized]
        public Transform RefreshNowVal_T;

        [NonSerialized]
        public Transform RefreshNowLbl_T;

        [NonSerialized]
        public Transform BotBar_T;

        [NonSerialized]
        public Transform WoodFrame_T;

        [NonSerialized]
        public Transform BL_T;

        [NonSerialized]
        public Transform NewItemsInLbl_T;

        [NonSerialized]
        public Transform NewItemsInVal_T;

        [NonSerialized]
        public Transform Exit_T;

        [NonSerialized]
        public Transform Exit_LBL_T;

        [NonSerialized]
        public Transform MerchGoldBg_T;

        [NonSerialized]
        public Transform MerchGoldVal_T;

        [NonSerialized]
        public Transform MerchCoin_T;

        [NonSerialized]
        public Transform BuyEffectParent_T;

        [NonSerialized]
        public Transform BuyEffect_T;

        [NonSerialized]
        public Transform SellEffectParent_T;

        [NonSerialized]
        public Transform SellEffect_T;

        [NonSerialized]
        public Transform Backing_T;

        [NonSerialized]
        public Transform notif_T;

        [NonSerialized]
        public UICenterOnChild PageGrid_UICenterOnChild;

        [NonSerialized]
        public UIDragScrollView Tab_Inv_UIDragScrollView;

        [NonSerialized]
        public UIDragScrollView Tab_Items_UIDragScrollView;

        [NonSerialized]
        public UIDragScrollView Tab_Other_UIDragScrollView;

        [NonSerialized]
        public UIDragScrollView PageGrid_UIDragScrollView;

        [NonSerialized]
        public UIGrid TabGrid_UIGrid;

        [NonSerialized]
        public UIGrid MiniSelectionGrid_UIGrid;

        [NonSerialized]
        public UIGrid PageGrid_UIGrid;

        [NonSerialized]
        public UILabel Buy_LBL_UILabel;

        [NonSerialized]
        public UILabel Sell_LBL_UILabel;

        [NonSerialized]
        public UILabel Lbl_Details_UILabel;

        [NonSerialized]
        public UILabel PageCount_UILabel;

        [NonSerialized]
        public UILabel RefreshNowVal_UILabel;

        [NonSerialized]
        public UILabel RefreshNowLbl_UILabel;

        [NonSerialized]
        public UILabel NewItemsInLbl_UILabel;

        [NonSerialized]
        public UILabel NewItemsInVal_UILabel;

        [NonSerialized]
        public UILabel Exit_LBL_UILabel;

        [NonSerialized]
        public UILabel MerchGoldVal_UILabel;

        [NonSerialized]
        public UIPanel ScreenShop_UIPanel;

        [NonSerialized]
        public UIPanel PageScroll_UIPanel;

        [NonSerialized]
        public UIScrollView PageScroll_UIScrollView;

        [NonSerialized]
        public UISprite TopBG_UISprite;

        [NonSerialized]
        public UISprite BotBG_UISprite;

        [NonSerialized]
        public UISprite BotBGR_UISprite;

        [NonSerialized]
        public UISprite Merchant_UISprite;

        [NonSerialized]
        public UISprite Counter_UISprite;

        [NonSerialized]
        public UISprite Chat_UISprite;

        [NonSerialized]
        public UISprite ShopOptions_UISprite;

        [NonSerialized]
        public UISprite Buy_UISprite;

        [NonSerialized]
        public UISprite Sell_UISprite;

        [NonSerialized]
        public UISprite selectedDiamond_UISprite;

        [NonSerialized]
        public UISprite ButtonDetails_UISprite;

        [NonSerialized]
        public UISprite ButtonBacking_UISprite;

        [NonSerialized]
        public UISprite Tab_Inv_UISprite;

        [NonSerialized]
        public UISprite Inv_Icon_UISprite;

        [NonSerialized]
        public UISprite Tab_Items_UISprite;

        [NonSerialized]
        public UISprite Items_Icon_UISprite;

        [NonSerialized]
        public UISprite Tab_Other_UISprite;

        [NonSerialized]
        public UISprite Other_Icon_UISprite;

        [NonSerialized]
        public UISprite PageBackground2Rows_UISprite;

        [NonSerialized]
        public UISprite RefreshSpinner_UISprite;

        [NonSerialized]
        public UISprite RefreshNowBg_UISprite;

        [NonSerialized]
        public UISprite RefreshNow_UISprite;

        [NonSerialized]
        public UISprite BotBar_UISprite;

        [NonSerialized]
        public UISprite WoodFrame_UISprite;

        [NonSerialized]
        public UISprite Exit_UISprite;

        [NonSerialized]
        public UISprite MerchGoldBg_UISprite;

        [NonSerialized]
        public UISprite MerchCoin_UISprite;

        [NonSerialized]
        public UISprite BuyEffect_UISprite;

        [NonSerialized]
        public UISprite SellEffect_UISprite;

        [NonSerialized]
        public UISprite Backing_UISprite;

		[NonSerialized]
		public UISprite notif_UISprite;

        [NonSerialized]
        public UITexture HeroIcon_UITexture;

        [NonSerialized]
        public UITinyAnimator BuyEffect_UITinyAnimator;

        [NonSerialized]
        public UITinyAnimator SellEffect_UITinyAnimator;

        [NonSerialized]
        public UIWidget BR_UIWidget;

        [NonSerialized]
        public UIWidget BL_UIWidget;
        #endregion

        /// <summary>
        /// Rows shown per page. Awake passes it to InvSlotsData, and it is the only key registered
        /// in _pageBackgroundsByRowCount, so a different value also needs a background sprite added
        /// under that key.
        /// </summary>
        public const int ROWS_PER_PAGE = 2;

        [NonSerialized]
        public CmpTopInfo topInfoBar;

        /// <summary>
        /// Position tweens made in Awake, one for each tab icon, moving the icon between local y 10
        /// and y 12. OnSwitchTab hands each one to UI.SetTabSelected together with its tab sprite.
        /// </summary>
        private TweenPosition _invIconTween;
        private TweenPosition _itemIconTween;
        private TweenPosition _otherIconTween;

        /// <summary>
        /// _hasItems, _hasGear and _hasOther are recomputed by every SetContent call, and each one
        /// is true only when the filtered merchant data has at least one instance of that kind.
        /// </summary>
        private static bool _hasItems;
        private static bool _hasGear;
        private static bool _hasOther;
        /// <summary>
        /// True when exactly one of the three content flags is set. SetBuyTabs then hides every tab
        /// button, because a single category needs no tab switching.
        /// </summary>
        private static bool _oneTab;

        /// <summary>
        /// Page count for the current slot list: the item count divided by 10, rounded up. The 10
        /// equals ROWS_PER_PAGE times the 5 passed beside it to InvSlotsData in Awake, so keep the
        /// three values in step. For example, 23 items give 2.3, which rounds up to 3 pages, 20
        /// items give exactly 2, and an empty list gives 0.
        /// </summary>
        public int NumPages
        {
            get
            {
                return Mathf.CeilToInt((float)invSlotData.currentItems.Count / 10f);
            }
        }

        public ShopTab selectedShopTab;

        /// <summary>
        /// Static, so it keeps its value from one visit to the next. Because OnShopModeChange
        /// returns early when the mode does not change, Init's switch to Buy does nothing when the
        /// last visit ended in Buy. Init therefore re-applies the Buy tabs and the default tab
        /// directly.
        /// </summary>
        public static ShopMode shopMode;

        public InvSlotsData invSlotData;

        public CmpBuySell cmpBuySell;

        /// <summary>
        /// The merchant payload set by SetContent. Init, Tick and the slot builders dereference it
        /// without checks, so SetContent must run before the screen is initialised or ticked.
        /// </summary>
        public static MerchantContent content;

        /// <summary>
        /// Taken from content.merchantDef in Init. The chat tree, the sell filters, buysGear and
        /// buysItems, and the quest notifier are all read from it later.
        /// </summary>
        public static MerchantShopDef currentMerchantShopDef;

        /// <summary>
        /// Static guard that stops two stock-refresh requests from overlapping. RefreshFromExpired
        /// and OnRefreshNowClick set it. The ShowMerchant completion callback and HandleShopRefresh
        /// clear it.
        /// </summary>
        public static bool activeServerRequest = false;

        /// <summary>
        /// Set in Awake. SetContent uses it to update the gold label when a screen exists, and
        /// HandleShopRefresh uses it to reach the refresh spinner.
        /// </summary>
        public static ScreenShop instance;

        /// <summary>
        /// Recomputed on every Tick from the minutes left before expiry. OnRefreshNowClick charges
        /// this value and compares the player's gems with it.
        /// </summary>
        public int refreshGemCost;

        /// <summary>
        /// The counter's local position as captured in Awake. Init adds each merchant's offset to
        /// this snapshot instead of to the current position, so offsets never build up over visits.
        /// </summary>
        private Vector2 _counterDefaultPosition;

        private float _oldSpringStrength;

        /// <summary>
        /// Static. SetContent resets it to InnerScreenPlayer, and the not-enough-gems exit sets it
        /// to InnerScreenShop. TransOutCR copies it to ScreenGame.innerScreenToDefaultTo when the
        /// screen returned to is a ScreenGame.
        /// </summary>
        public static InnerScreenType defaultToScreen = InnerScreenType.InnerScreenPlayer;
        /// <summary>
        /// Page background sprites keyed by row count. Game.SetInvSlots receives this dictionary,
        /// and Awake registers only the two-row sprite.
        /// </summary>
        private Dictionary<int, UISprite> _pageBackgroundsByRowCount = new Dictionary<int, UISprite>();

        /// <summary>
        /// Created in Init, but only when the merchant definition has a decoration id of zero or
        /// more. It holds one spawned CmpMerchantDecor per decoration, and TransOutCR passes the
        /// list to CleanupTinyCmpList.
        /// </summary>
        public List<CmpMerchantDecor> _decorPieces;

        /// <summary>
        /// Copied from the merchant definition in Init. When it is not QuestNotifier.None,
        /// UpdateNotifier uses it to show or hide the notif icon.
        /// </summary>
        [NonSerialized]
        public QuestNotifier notifier;

        /// <summary>
        /// Passes the language change on to the buy/sell panel as well. That panel is only spawned
        /// in the first Init, so it can still be null here.
        /// </summary>
        public override void LocalizationChanged(LocalizedLanguage newLanguage)
        {
            base.LocalizationChanged(newLanguage);
            if (cmpBuySell != null)
            {
                cmpBuySell.LocalizationChanged(newLanguage);
            }
        }

        /// <summary>
        /// After the base anchors are set, the bottom-left and bottom-right widgets and the bottom
        /// bar sprite are moved by the shared bottom-bar offset.
        /// </summary>
        public override void SetTopAndBottomAnchors()
        {
            base.SetTopAndBottomAnchors();
            OffsetTopAndBottomAnchors(BL_UIWidget, UI.BOTTOM_BAR_OFFSET);
            OffsetTopAndBottomAnchors(BR_UIWidget, UI.BOTTOM_BAR_OFFSET);
            OffsetTopAndBottomAnchors(BotBar_UISprite, UI.BOTTOM_BAR_OFFSET);
        }

        /// <summary>
        /// Wiring runs in this order: component lookup, slot-data creation, button callbacks, icon
        /// tweens, then the instance and layout snapshots. Callbacks such as
        /// invSlotData.OnClickInvDetails bind to the InvSlotsData object that exists when they are
        /// assigned, so invSlotData has to be built first. Replacing it later would leave those
        /// buttons calling the old object.
        /// </summary>
        public void Awake()
        {
            Dictionary<string, Component> sceneDict;
            // Collects the components under this GameObject into sceneDict. Each SetField call
            // below fetches from it with a string equal to its field's name, so renaming a field
            // means changing its string too.
            InstaFinderUtils.DicAll(this.gameObject, out sceneDict);
            this.Chat_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Chat_BoxCollider2D", sceneDict);
            this.Buy_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Buy_BoxCollider2D", sceneDict);
            this.Sell_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Sell_BoxCollider2D", sceneDict);
            this.ButtonDetails_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "ButtonDetails_BoxCollider2D", sceneDict);
            this.Tab_Inv_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Tab_Inv_BoxCollider2D", sceneDict);
            this.Tab_Items_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Tab_Items_BoxCollider2D", sceneDict);
            this.Tab_Other_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Tab_Other_BoxCollider2D", sceneDict);
            this.PageGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "PageGrid_BoxCollider2D", sceneDict);
            this.RefreshNow_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "RefreshNow_BoxCollider2D", sceneDict);
            this.Exit_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("ScreenShop", "Exit_BoxCollider2D", sceneDict);
            this.ScreenShop_ScreenShop = InstaFinderUtils.SetField<ScreenShop>("ScreenShop", "ScreenShop_ScreenShop", sceneDict);
            this.Chat_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Chat_TinyButton", sceneDict);
            this.Buy_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Buy_TinyButton", sceneDict);
            this.Sell_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Sell_TinyButton", sceneDict);
            this.ButtonDetails_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "ButtonDetails_TinyButton", sceneDict);
            this.Tab_Inv_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Tab_Inv_TinyButton", sceneDict);
            this.Tab_Items_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Tab_Items_TinyButton", sceneDict);
            this.Tab_Other_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Tab_Other_TinyButton", sceneDict);
            this.RefreshNow_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "RefreshNow_TinyButton", sceneDict);
            this.Exit_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenShop", "Exit_TinyButton", sceneDict);
            this.Buy_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "Buy_LBL_TinyLabel", sceneDict);
            this.Sell_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "Sell_LBL_TinyLabel", sceneDict);
            this.Lbl_Details_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "Lbl_Details_TinyLabel", sceneDict);
            this.PageCount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "PageCount_TinyLabel", sceneDict);
            this.RefreshNowVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "RefreshNowVal_TinyLabel", sceneDict);
            this.RefreshNowLbl_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "RefreshNowLbl_TinyLabel", sceneDict);
            this.NewItemsInLbl_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "NewItemsInLbl_TinyLabel", sceneDict);
            this.NewItemsInVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "NewItemsInVal_TinyLabel", sceneDict);
            this.Exit_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "Exit_LBL_TinyLabel", sceneDict);
            this.MerchGoldVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenShop", "MerchGoldVal_TinyLabel", sceneDict);
            this.Merchant_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "Merchant_TinyUIAnim", sceneDict);
            this.Chat_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "Chat_TinyUIAnim", sceneDict);
            this.selectedDiamond_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "selectedDiamond_TinyUIAnim", sceneDict);
            this.ButtonBacking_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "ButtonBacking_TinyUIAnim", sceneDict);
            this.RefreshSpinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "RefreshSpinner_TinyUIAnim", sceneDict);
            this.RefreshNow_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "RefreshNow_TinyUIAnim", sceneDict);
            this.notif_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenShop", "notif_TinyUIAnim", sceneDict);
            this.ScreenShop_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "ScreenShop_T", sceneDict);
            this.TopBG_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "TopBG_T", sceneDict);
            this.HeroIcon_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "HeroIcon_T", sceneDict);
            this.BotBG_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BotBG_T", sceneDict);
            this.BotBGR_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BotBGR_T", sceneDict);
            this.Merchant_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Merchant_T", sceneDict);
            this.Counter_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Counter_T", sceneDict);
            this.Chat_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Chat_T", sceneDict);
            this.ShopOptions_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "ShopOptions_T", sceneDict);
            this.Buy_LBL_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Buy_LBL_T", sceneDict);
            this.Buy_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Buy_T", sceneDict);
            this.Sell_LBL_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Sell_LBL_T", sceneDict);
            this.Sell_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Sell_T", sceneDict);
            this.selectedDiamond_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "selectedDiamond_T", sceneDict);
            this.ButtonDetails_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "ButtonDetails_T", sceneDict);
            this.ButtonBacking_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "ButtonBacking_T", sceneDict);
            this.Lbl_Details_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Lbl_Details_T", sceneDict);
            this.TabGrid_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "TabGrid_T", sceneDict);
            this.Tab_Inv_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Tab_Inv_T", sceneDict);
            this.Inv_Icon_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Inv_Icon_T", sceneDict);
            this.Tab_Items_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Tab_Items_T", sceneDict);
            this.Items_Icon_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Items_Icon_T", sceneDict);
            this.Tab_Other_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Tab_Other_T", sceneDict);
            this.Other_Icon_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Other_Icon_T", sceneDict);
            this.PageCount_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "PageCount_T", sceneDict);
            this.MiniSelectionGrid_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "MiniSelectionGrid_T", sceneDict);
            this.PageBackground2Rows_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "PageBackground2Rows_T", sceneDict);
            this.PageScroll_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "PageScroll_T", sceneDict);
            this.PageGrid_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "PageGrid_T", sceneDict);
            this.BR_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BR_T", sceneDict);
            this.RefreshSpinner_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "RefreshSpinner_T", sceneDict);
            this.RefreshNowBg_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "RefreshNowBg_T", sceneDict);
            this.RefreshNow_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "RefreshNow_T", sceneDict);
            this.RefreshNowVal_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "RefreshNowVal_T", sceneDict);
            this.RefreshNowLbl_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "RefreshNowLbl_T", sceneDict);
            this.BotBar_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BotBar_T", sceneDict);
            this.WoodFrame_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "WoodFrame_T", sceneDict);
            this.BL_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BL_T", sceneDict);
            this.NewItemsInLbl_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "NewItemsInLbl_T", sceneDict);
            this.NewItemsInVal_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "NewItemsInVal_T", sceneDict);
            this.Exit_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Exit_T", sceneDict);
            this.Exit_LBL_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Exit_LBL_T", sceneDict);
            this.MerchGoldBg_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "MerchGoldBg_T", sceneDict);
            this.MerchGoldVal_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "MerchGoldVal_T", sceneDict);
            this.MerchCoin_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "MerchCoin_T", sceneDict);
            this.BuyEffectParent_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BuyEffectParent_T", sceneDict);
            this.BuyEffect_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "BuyEffect_T", sceneDict);
            this.SellEffectParent_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "SellEffectParent_T", sceneDict);
            this.SellEffect_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "SellEffect_T", sceneDict);
            this.Backing_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "Backing_T", sceneDict);
            this.notif_T = InstaFinderUtils.SetField<Transform>("ScreenShop", "notif_T", sceneDict);
            this.PageGrid_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>("ScreenShop", "PageGrid_UICenterOnChild", sceneDict);
            this.Tab_Inv_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("ScreenShop", "Tab_Inv_UIDragScrollView", sceneDict);
            this.Tab_Items_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("ScreenShop", "Tab_Items_UIDragScrollView", sceneDict);
            this.Tab_Other_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("ScreenShop", "Tab_Other_UIDragScrollView", sceneDict);
            this.PageGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("ScreenShop", "PageGrid_UIDragScrollView", sceneDict);
            this.TabGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("ScreenShop", "TabGrid_UIGrid", sceneDict);
            this.MiniSelectionGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("ScreenShop", "MiniSelectionGrid_UIGrid", sceneDict);
            this.PageGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("ScreenShop", "PageGrid_UIGrid", sceneDict);
            this.Buy_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "Buy_LBL_UILabel", sceneDict);
            this.Sell_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "Sell_LBL_UILabel", sceneDict);
            this.Lbl_Details_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "Lbl_Details_UILabel", sceneDict);
            this.PageCount_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "PageCount_UILabel", sceneDict);
            this.RefreshNowVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "RefreshNowVal_UILabel", sceneDict);
            this.RefreshNowLbl_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "RefreshNowLbl_UILabel", sceneDict);
            this.NewItemsInLbl_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "NewItemsInLbl_UILabel", sceneDict);
            this.NewItemsInVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "NewItemsInVal_UILabel", sceneDict);
            this.Exit_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "Exit_LBL_UILabel", sceneDict);
            this.MerchGoldVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenShop", "MerchGoldVal_UILabel", sceneDict);
            this.ScreenShop_UIPanel = InstaFinderUtils.SetField<UIPanel>("ScreenShop", "ScreenShop_UIPanel", sceneDict);
            this.PageScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("ScreenShop", "PageScroll_UIPanel", sceneDict);
            this.PageScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("ScreenShop", "PageScroll_UIScrollView", sceneDict);
            this.TopBG_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "TopBG_UISprite", sceneDict);
            this.BotBG_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "BotBG_UISprite", sceneDict);
            this.BotBGR_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "BotBGR_UISprite", sceneDict);
            this.Merchant_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Merchant_UISprite", sceneDict);
            this.Counter_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Counter_UISprite", sceneDict);
            this.Chat_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Chat_UISprite", sceneDict);
            this.ShopOptions_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "ShopOptions_UISprite", sceneDict);
            this.Buy_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Buy_UISprite", sceneDict);
            this.Sell_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Sell_UISprite", sceneDict);
            this.selectedDiamond_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "selectedDiamond_UISprite", sceneDict);
            this.ButtonDetails_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "ButtonDetails_UISprite", sceneDict);
            this.ButtonBacking_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "ButtonBacking_UISprite", sceneDict);
            this.Tab_Inv_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Tab_Inv_UISprite", sceneDict);
            this.Inv_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Inv_Icon_UISprite", sceneDict);
            this.Tab_Items_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Tab_Items_UISprite", sceneDict);
            this.Items_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Items_Icon_UISprite", sceneDict);
            this.Tab_Other_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Tab_Other_UISprite", sceneDict);
            this.Other_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Other_Icon_UISprite", sceneDict);
            this.PageBackground2Rows_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "PageBackground2Rows_UISprite", sceneDict);
            this.RefreshSpinner_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "RefreshSpinner_UISprite", sceneDict);
            this.RefreshNowBg_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "RefreshNowBg_UISprite", sceneDict);
            this.RefreshNow_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "RefreshNow_UISprite", sceneDict);
            this.BotBar_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "BotBar_UISprite", sceneDict);
            this.WoodFrame_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "WoodFrame_UISprite", sceneDict);
            this.Exit_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Exit_UISprite", sceneDict);
            this.MerchGoldBg_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "MerchGoldBg_UISprite", sceneDict);
            this.MerchCoin_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "MerchCoin_UISprite", sceneDict);
            this.BuyEffect_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "BuyEffect_UISprite", sceneDict);
            this.SellEffect_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "SellEffect_UISprite", sceneDict);
            this.Backing_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "Backing_UISprite", sceneDict);
            this.notif_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenShop", "notif_UISprite", sceneDict);
            this.HeroIcon_UITexture = InstaFinderUtils.SetField<UITexture>("ScreenShop", "HeroIcon_UITexture", sceneDict);
            this.BuyEffect_UITinyAnimator = InstaFinderUtils.SetField<UITinyAnimator>("ScreenShop", "BuyEffect_UITinyAnimator", sceneDict);
            this.SellEffect_UITinyAnimator = InstaFinderUtils.SetField<UITinyAnimator>("ScreenShop", "SellEffect_UITinyAnimator", sceneDict);
            this.BR_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenShop", "BR_UIWidget", sceneDict);
            this.BL_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenShop", "BL_UIWidget", sceneDict);
            // One InvSlotsData drives paging, the page-count label, the selection grid and
            // centering for every tab and mode. Only its currentItems list is swapped as the view
            // changes.
            invSlotData = new InvSlotsData(PageScroll_UIScrollView, PageCount_UILabel, PageGrid_UIGrid, MiniSelectionGrid_UIGrid, PageGrid_UICenterOnChild, ROWS_PER_PAGE, 5, null);
            // Every slot selection raises this event, and OnSlotSelection then loads the chosen
            // item into the buy/sell panel for the current mode.
            invSlotData.OnSlotSelection += OnSlotSelection;
            // Centering on a page through swipe or snap is reported back to invSlotData, which
            // tracks the current page.
            PageGrid_UICenterOnChild.onCenter = this.invSlotData.OnCenterPage;

            Exit_TinyButton.clickCallback = OnExitClick;
            ButtonDetails_TinyButton.clickCallback = invSlotData.OnClickInvDetails;
            RefreshNow_TinyButton.clickCallback = OnRefreshNowClick;
            Chat_TinyButton.clickCallback = OnChatClick;
            // Each mode and tab button passes a fixed enum value to a shared handler, so one code
            // path covers all mode changes and one covers all tab changes.
            Buy_TinyButton.clickCallback = () => {
                OnShopModeChange(ShopMode.Buy);
            };
            Sell_TinyButton.clickCallback = () =>
            {
                OnShopModeChange(ShopMode.Sell);
            };

            Tab_Inv_TinyButton.clickCallback = () =>
            {
                OnSwitchTab(ShopTab.Gear);
            };
            Tab_Items_TinyButton.clickCallback = () =>
            {
                OnSwitchTab(ShopTab.Items);
            };
            Tab_Other_TinyButton.clickCallback = () =>
            {
                OnSwitchTab(ShopTab.Other);
            };

            // Start and end points for the tab icon bob: a two-unit rise from y 10 to y 12, eased
            // by the playerStatArrow curve.
            Vector3 small = new Vector3(0, 10);
            Vector3 big = new Vector3(0, 12);
            AnimationCurve c = Game.Def.curves.playerStatArrow;
            UI.AddTweenFromTo(Inv_Icon_UISprite.gameObject, small, big, c, out _invIconTween);
            UI.AddTweenFromTo(Items_Icon_UISprite.gameObject, small, big, c, out _itemIconTween);
            UI.AddTweenFromTo(Other_Icon_UISprite.gameObject, small, big, c, out _otherIconTween);

            // From here on, a later SetContent call can refresh this screen's gold label. Calls
            // made before this line skip that step, and Init's Refresh shows the gold anyway.
            instance = this;

            // The two-row background is registered and then hidden, because Game.SetInvSlots takes
            // it from the dictionary as a pattern for page backgrounds.
            _pageBackgroundsByRowCount.Add(ROWS_PER_PAGE, PageBackground2Rows_UISprite);
            PageBackground2Rows_T.gameObject.SetActive(false);

            _oldSpringStrength = PageGrid_UICenterOnChild.springStrength;

            // Assigning the Vector3 localPosition to a Vector2 drops z. When Init writes the sum
            // back to localPosition, z becomes 0.
            _counterDefaultPosition = Counter_T.transform.localPosition;
        }

        /// <summary>
        /// Static, so it can run before any screen exists. It first removes key items the player
        /// already owns, then resets the tab flags and the default inner screen. Next it marks
        /// every item and gear instance with SetFromMerchantShop and keeps only the key items that
        /// pass HasPreviousInCategory. Finally it derives _oneTab and updates the gold label when a
        /// screen instance exists.
        /// </summary>
        public static void SetContent(MerchantContent newContent)
        {
          FilterMerchantData(newContent.merchantResponse.merchantData);

            content = newContent;
            _hasItems = false;
            _hasGear = false;
            _hasOther = false;
            defaultToScreen = InnerScreenType.InnerScreenPlayer;

            // The flag is set on each pass, so it ends true exactly when the array has at least
            // one element. The loop's real work is tagging each instance.
            for (int i = 0; i < content.merchantResponse.merchantData.itemInstances.Length; i++)
            {
                _hasItems = true;
                content.merchantResponse.merchantData.itemInstances[i].SetFromMerchantShop();
            }
            for (int i = 0; i < content.merchantResponse.merchantData.gearInstances.Length; i++)
            {
                _hasGear = true;
                content.merchantResponse.merchantData.gearInstances[i].SetFromMerchantShop();
            }

            // Walking backwards keeps RemoveAt from shifting elements that have not been checked
            // yet. For example, with key items [A, B, C] where only B fails, index 2 keeps C,
            // index 1 removes B, and index 0 keeps A, giving [A, C].
            List<KeyItemInst> keyItems = new List<KeyItemInst>(content.merchantResponse.merchantData.keyItemInstances);
            for (int index = keyItems.Count - 1; index >= 0; index--)
            {
                if (PlayerManager.keyItems.HasPreviousInCategory(keyItems[index]) == false)
                    keyItems.RemoveAt(index);
            }
            // The filtered array is written back into the response itself, so the Other tab and
            // the _hasOther loop below see only the key items that were kept.
            content.merchantResponse.merchantData.keyItemInstances = keyItems.ToArray();

            for (int i = 0; i < content.merchantResponse.merchantData.keyItemInstances.Length; i++)
            {
                _hasOther = true;
                content.merchantResponse.merchantData.keyItemInstances[i].SetFromMerchantShop();
            }

            // Counts how many categories have content. Gear alone gives 1, so _oneTab is true and
            // all tabs are hidden. Gear plus items gives 2, and both tabs are shown. Nothing at
            // all gives 0, so _oneTab is false, but every tab is still hidden because each flag is
            // false.
            int boolsTrue = _hasGear ? 1 : 0; 
            boolsTrue += _hasItems ? 1 : 0;
            boolsTrue += _hasOther ? 1 : 0;
            _oneTab = boolsTrue == 1;

            if (instance != null)
            {
                instance.RefreshGold();
            }
        }

        /// <summary>
        /// Spawns the buy/sell panel once, switches to Buy and sets the default tab. It then
        /// applies the merchant's animation, background, counter and decorations, clears any
        /// leftover refresh state and hooks the quest notifier. base.Init follows, and Refresh
        /// builds the slots and selects the first one.
        /// </summary>
        public override void Init()
        {
            if (cmpBuySell == null)
            {
                // The panel is spawned only when none exists, so the same CmpBuySell is reused
                // across visits, placed 18 units up under the screen root.
                cmpBuySell = CmpBuySell.Spawn(ScreenShop_T, new Vector3(0f, 18f));
            }
            Game.ToggleDisplayPlayer(true);

            // A new top bar is spawned on every Init, and TransOutCR kills it through the ref, so
            // each visit owns exactly one.
            topInfoBar = CmpTopInfo.Spawn(this.gameObject);

            OnShopModeChange(ShopMode.Buy);
            SetBuyTabs();

            // Chooses the first non-empty buy category in the order gear, items, other. The tab
            // grid is repositioned because SetBuyTabs may have hidden some tabs.
            SetDefaultTab(_hasGear, _hasItems);
            TabGrid_UIGrid.Reposition();

            MerchantShopDef merchDef = content.merchantDef;
            currentMerchantShopDef = merchDef;

            // The definition's characterType is cast straight to a UIAnimationType, so its numeric
            // value must match an entry of that enum.
            Merchant_TinyUIAnim.PlayAnimation((UIAnimationType)merchDef.characterType);
            TopBG_UISprite.spriteName = merchDef.backgroundName;

            Counter_UISprite.spriteName = merchDef.counterSpriteName;
            // Resizes the counter sprite to the native size of the newly assigned sprite, because
            // counters differ between merchants.
            Counter_UISprite.MakePixelPerfect();

            // The offset is added to the snapshot taken in Awake. For example, a default of (0,
            // -100) with an offset of (5, 3) places the counter at (5, -97) on every visit, not
            // further along each time.
            Counter_T.localPosition = _counterDefaultPosition + new Vector2(merchDef.counterOffset.x, merchDef.counterOffset.y);
            if (merchDef.decoreId >= 0)
            {
                _decorPieces = new List<CmpMerchantDecor>();
                // The decoration set is looked up by the merchant's decoration id, and each entry
                // is spawned under the screen root and given its data.
                MerchantDecoration[] decorations = Game.Def.merchantVisuals.GetMerchantsDecorationsById(content.merchantDef.decoreId).decorations;
                for (int i = 0; i < decorations.Length; i++)
                {
                    CmpMerchantDecor t = CmpMerchantDecor.Spawn(ScreenShop_T);
                    t.SetContent(decorations[i]);
                    _decorPieces.Add(t);
                }
            }

            // Any spinner or disabled slot clicks left over from a refresh request in an earlier
            // visit are reset, so the screen opens ready to use.
            UIComponents.HideSpinner(RefreshSpinner_TinyUIAnim);
            invSlotData.slotClickingDisabled = false;

            notifier = currentMerchantShopDef.notifier;
            if (notifier != QuestNotifier.None)
            {
                UpdateNotifier();

                // Unsubscribing first means repeated Init calls never add the handler twice.
                // TransOutCR removes it again on the way out.
                QuestManager.QuestsUpdated -= UpdateNotifier;
                QuestManager.QuestsUpdated += UpdateNotifier;
            }

            base.Init();
            // Must follow base.Init. Refresh builds the slot pages for the selected tab and
            // selects slot 0, which also fills the buy/sell panel.
            Refresh();
        }

        /// <summary>
        /// Picks the tab with priority gear, then items, then other. When both flags are false it
        /// falls back to Other, whether or not the Other category has anything in it.
        /// </summary>
        void SetDefaultTab(bool hasGear, bool hasItems)
        {
            if (hasGear)
            {
                selectedShopTab = ShopTab.Gear;
            }
            else if (hasItems)
            {
                selectedShopTab = ShopTab.Items;
            }
            else
            {
                selectedShopTab = ShopTab.Other;
            }
        }

        /// <summary>
        /// Plays the coins clip once on the sell-effect animator.
        /// </summary>
        public void ActivateCoinEffect()
        {
            SellEffect_UITinyAnimator.PlayOneShotAnim(Game.Def.uiTinyAnimClips.coinsClip, 1, null );
        }

        /// <summary>
        /// Rebuilds the selected tab's slots in full, redraws the player and the gold, and selects
        /// the first slot. The OnShopModeChange call passes the current mode, so it returns
        /// straight away at that method's equality check.
        /// </summary>
        public void Refresh()
        {
            OnSwitchTab(selectedShopTab, true);
            OnShopModeChange(shopMode);
            // Shows the player's current display data in the front idle pose on the shared display
            // model.
            Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "FrontIdle", 1, false, true);
            RefreshGold();
            this.invSlotData.OnSelection(0, true, false);
        }

        /// <summary>
        /// Shows the merchant's gold. It does nothing when the response or its merchant data is
        /// missing.
        /// </summary>
        public void RefreshGold()
        {

            if (content.merchantResponse != null && content.merchantResponse.merchantData != null)
            {
                MerchGoldVal_UILabel.text = content.merchantResponse.merchantData.merchantGold.ToString();
            }
            
        }

        /// <summary>
        /// A buy tab is shown only when its category has content and more than one category does.
        /// For example, gear and items with no other content show the Gear and Items tabs and hide
        /// Other.
        /// </summary>
        void SetBuyTabs()
        {
            Tab_Other_T.gameObject.SetActive(_hasOther && _oneTab == false);
            Tab_Inv_T.gameObject.SetActive(_hasGear && _oneTab == false);
            Tab_Items_T.gameObject.SetActive(_hasItems && _oneTab == false);
        }

        /// <summary>
        /// Refreshes the existing slots in place for the current mode and tab, without rebuilding
        /// pages, then reselects the same slot. When that slot is now empty, for example after its
        /// last item was bought, selection moves to the last slot and centers on it.
        /// </summary>
        public void RefreshCurrent()
        {
            SetGearFromShopMode(true);
            invSlotData.ReselectCurrent();
            if (invSlotData.selectedSlot.data == null)
            {
                invSlotData.SelectAndCenterOnLast();
            }
        }

        /// <summary>
        /// Runs every frame. It ticks the buy/sell panel, toggles the details button, updates the
        /// expiry countdown and triggers a refresh when time is up, reprices the early refresh, and
        /// closes the screen on Escape.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            if (cmpBuySell != null)
            {
                cmpBuySell.Tick(dt);
            }

            // The details button needs a selected slot that holds data, and it never shows on the
            // Other tab.
            bool showItemDetailsButton = invSlotData.selectedSlot != null && invSlotData.selectedSlot.data != null && selectedShopTab != ShopTab.Other;
            ButtonDetails_T.gameObject.SetActive(showItemDetailsButton);

            // Seconds left are the server's secondsUntilExpiry minus the real time that has passed
            // since the response arrived. For example, an expiry of 600 s synced at 100 s, read at
            // 250 s, leaves 450 s, shown as 07:30.
            float timeRemainuing = content.merchantResponse.merchantData.secondsUntilExpiry - (Time.realtimeSinceStartup - content.syncTime);
            TimeSpan ts = TimeSpan.FromSeconds(timeRemainuing);
            // Only the minutes and seconds components are shown, each as at least two digits, so
            // hours fall out: 3700 s displays as 01:40.
            NewItemsInVal_UILabel.text = string.Format("{0,-2:00}:{1,-2:00}", ts.Minutes, ts.Seconds);
            // Once the countdown reaches zero, a refresh is requested a single time, because
            // RefreshFromExpired sets activeServerRequest and later frames skip this branch until
            // it is cleared.
            if (ts.TotalSeconds <= 0 && activeServerRequest == false)
            {
                RefreshFromExpired();
            }


            // Each started ten minutes costs one unit, with a minimum of one. For example, 25
            // minutes gives 2.5, rounded up to 3, while 0 and 9 minutes both give 1. The cost is
            // that count times the per-10-minute gem cost, capped at the maximum: with 5 per unit
            // and a cap of 12, 25 minutes costs min(15, 12) = 12. Only the minutes component is
            // used, so whole hours add nothing.
            int more10s = Mathf.Max(1, Mathf.CeilToInt((float)ts.Minutes / 10f));
            refreshGemCost = DefManager.merchantDefFile.merchRefreshGemCostPer10Min * more10s;
            refreshGemCost = Mathf.Min(refreshGemCost, DefManager.merchantDefFile.merchRefreshGemCostMax);
            RefreshNowVal_UILabel.text = refreshGemCost.ToString();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
              Close();
            }

        }

        /// <summary>
        /// Sets the shared guard and asks UI.ShowMerchant to open this merchant again. The guard is
        /// cleared only when that call's completion callback runs.
        /// </summary>
        public void RefreshFromExpired()
        {
            if (activeServerRequest == false)
            {
                activeServerRequest = true;
                UI.ShowMerchant(content.merchantResponse.merchantData.merchantId, false, () =>
                {
                    activeServerRequest = false;
                });
            }
        }

        /// <summary>
        /// Server callback for an early stock refresh. On success it installs the new stock with a
        /// fresh sync time, applies the server's gem balance and logs a metric. It restores the
        /// slot UI only while the buy/sell panel is not fully opaque. On failure it always restores
        /// the slot UI. In both cases the panel's request flag and activeServerRequest end up
        /// cleared.
        /// </summary>
        private void HandleShopRefresh(string json)
        {
            CmpBuySell.makingServerRequest = false;

            SyncMerchantResponse resp = JsonUtility.FromJson<SyncMerchantResponse>(json);
            if (resp.success)
            {
                // The merchant definition is kept and only the server response is replaced.
                // Resetting syncTime restarts Tick's countdown from the new secondsUntilExpiry.
                SetContent(new MerchantContent()
                {
                    merchantDef = content.merchantDef,
                    merchantResponse = resp,
                    syncTime = Time.realtimeSinceStartup
                });
                PlayerManager.SetGemsFromServer(resp.merchantData.newGemBalance, true);

                // The in-place slot refresh, spinner removal and click re-enabling happen here
                // only when the panel's alpha is below 1.
                if (cmpBuySell.CmpBuySell_UIWidget.alpha < 1f)
                {
                    invSlotData.slotClickingDisabled = false;
                    UIComponents.HideSpinner(instance.RefreshSpinner_TinyUIAnim);
                    instance.RefreshNowBg_T.gameObject.SetActive(true);
                    RefreshCurrent();
                }

                MetricManager.Submit(MetricType.GemsMerchantRefresh);
            }
            else
            {
                invSlotData.slotClickingDisabled = false;
                UIComponents.HideSpinner(RefreshSpinner_TinyUIAnim);
                RefreshNowBg_T.gameObject.SetActive(true);
            }
            activeServerRequest = false;
        }

        /// <summary>
        /// Removes key items the player already holds, walking backwards so removals do not skip
        /// entries. The ownership test runs only when Game.SanityCheck passes for a non-null
        /// PlayerManager.keyItems.
        /// </summary>
        private static void FilterMerchantData( ServerMerchantData merchantData )
        {
          List<KeyItemInst> keptKeyItems = merchantData.keyItemInstances.ToList();

          for ( int i = keptKeyItems.Count - 1; i >= 0; --i )
          {
            KeyItemInst keyItemInst = keptKeyItems[i];

            if ( Game.SanityCheck( PlayerManager.keyItems != null ) )
            {
              if ( PlayerManager.keyItems.HasKeyItem( keyItemInst.keyItemId ) )
              {
                keptKeyItems.RemoveAt( i );
              }
            }
          }

          // The array is replaced only when something was removed. When nothing was, the response
          // keeps its original array object.
          if ( keptKeyItems.Count != merchantData.keyItemInstances.Length )
          {
            merchantData.keyItemInstances = keptKeyItems.ToArray();
          }
        }


        /// <summary>
        /// Returns false, so the game scene behind this screen does not take clicks while the shop
        /// is open.
        /// </summary>
        public override bool SceneCanBeClicked()
        {
            return false;
        }

        /// <summary>
        /// Shows the notif icon while QuestManager reports an active quest for this shop's
        /// notifier. It runs in Init and on every QuestsUpdated event until TransOutCR unsubscribes
        /// it.
        /// </summary>
        public void UpdateNotifier()
        {
            notif_T.SetActive(QuestManager.ActiveQuestWithNotifier(notifier));
        }

        #region Scene
        /// <summary>
        /// Starts the merchant's looping sound, when there is one, and checks the intro tip for
        /// merchant ids 1, 2 and 3. Other ids show no tip.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            if (content.merchantDef.loopingSound != SoundClipId.NONE)
            {
              // The callback reports whether the screen root is still active in the hierarchy, and
              // it is passed to the sound call each time that call invokes it.
              Audio.PlaySound(content.merchantDef.loopingSound, 0f, 0f, 0f, (float time) => ScreenShop_T.gameObject.activeInHierarchy, null, null, null);
            }

            switch (content.merchantDef.id)
            {
                case 1:
                    TipManager.Check(TipType.ItemShopIntro);
                    break;
                case 2:
                    TipManager.Check(TipType.GearShopIntro);
                    break;
                case 3:
                    TipManager.Check(TipType.FishShopIntro);
                    break;
            }
            
            yield return null;
        }

        /// <summary>
        /// After one frame, returns to the previous screen. When that screen is a ScreenGame, it
        /// receives the chosen default inner screen. This method then hides the display player,
        /// cleans up decorations, kills the top bar and drops the quest subscription.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            yield return null;
            UI.ShowPreviousScreen();

            // Runs after ShowPreviousScreen and tests only the type of UI.previousScreen.
            if (UI.previousScreen is ScreenGame)
            {
                ScreenGame.innerScreenToDefaultTo = defaultToScreen;
            }
            Game.ToggleDisplayPlayer(false);

            UIComponents.CleanupTinyCmpList(_decorPieces);

            CmpTopInfo.Kill(ref topInfoBar);

            QuestManager.QuestsUpdated -= UpdateNotifier;
        }
        #endregion

        /// <summary>
        /// Starts the merchant's chat tree only when it has one and no other dialogue is running,
        /// so repeated taps cannot stack dialogues.
        /// </summary>
        void OnChatClick()
        {
            DialogueTree dialogue = currentMerchantShopDef.ChatTree;
            if (dialogue != null && DialogueTreeManager.dialogueActive == false)
            {
                DialogueTreeManager.BeginNewDialogueTree(dialogue);
            }
        }

        /// <summary>
        /// Returns at once when the mode is unchanged. Otherwise it moves the selection marker,
        /// sets tab visibility for the new mode, picks the default tab, rebuilds the slots and
        /// jumps to the first page, then repositions the tab grid.
        /// </summary>
        void OnShopModeChange(ShopMode inMode)
        {   
            if (shopMode == inMode)
            {
                return;
            }
            shopMode = inMode;

            switch (shopMode)
            {
                case ShopMode.Buy:
                    // Local y 6 places the selection diamond on Buy, and -9 places it on Sell.
                    selectedDiamond_T.SetLocalY(6f);
                    SetBuyTabs();
                    // The gear list is built first, but OnSwitchTab below rebuilds the slots for
                    // whichever default tab is chosen, so this build stands only when that tab is
                    // Gear.
                    SetShopGearSlots();
                    SetDefaultTab(_hasGear, _hasItems);
                    OnSwitchTab(selectedShopTab);
                    // Jumps straight to page 0 so a previous page index never outlives the list
                    // change.
                    invSlotData.InstaCenterOnPage(0);
                    break;
                case ShopMode.Sell:
                    Player player = Game.player;

                    // Something is sellable only if the player owns it and the merchant's
                    // definition accepts that kind. For example, a player with gear but no items,
                    // at a merchant that buys both, gets a count of 1, so both tabs are hidden and
                    // Gear is chosen.
                    bool anySellableGear = PlayerManager.GetGearCount() > 0 && currentMerchantShopDef.buysGear;
                    bool anySellableItems = PlayerManager.GetAllItemInstances().Count > 0 && currentMerchantShopDef.buysItems;
                    int allboolsTrue = anySellableGear ? 1 : 0;
                    allboolsTrue += anySellableItems ? 1 : 0;
                    bool onlyOneTab = allboolsTrue == 1;

                    selectedDiamond_T.SetLocalY(-9f);
                    // Key items cannot be sold here, so the Other tab is always hidden in Sell
                    // mode.
                    Tab_Other_T.gameObject.SetActive(false);
                    Tab_Inv_T.gameObject.SetActive(anySellableGear && onlyOneTab == false);
                    Tab_Items_T.gameObject.SetActive(anySellableItems && onlyOneTab == false);

                    SetPlayerGearSlots();
                    // When neither category is sellable this picks Other. SetGearFromShopMode has
                    // no Sell case for Other, so the slots stay as SetPlayerGearSlots filled them
                    // just above.
                    SetDefaultTab(anySellableGear, anySellableItems);
                    OnSwitchTab(selectedShopTab);
                    invSlotData.InstaCenterOnPage(0);
                    break;
            }
            // Runs after tab visibility changes so the grid closes the gaps left by hidden tabs.
            TabGrid_UIGrid.Reposition();

        }

        void OnExitClick()
        {
            FancyClose();
        }

        /// <summary>
        /// Opens the not-enough-gems dialog and says whether the game is idle. Its callback makes
        /// the shop the default inner screen for the return trip and then leaves this screen.
        /// </summary>
        void ShowNotEnoughGems()
        {
            bool returnToIdleGame = Game.state == GameState.Idle;
            UI.ShowNotEnoughGems(returnToIdleGame, () =>
            {
                ScreenShop.defaultToScreen = InnerScreenType.InnerScreenShop;
                OnExitClick();
            });
        }

        /// <summary>
        /// Ignored while another refresh request is pending. When the player has fewer gems than
        /// the current refreshGemCost, the not-enough-gems dialog opens. Otherwise the slots are
        /// locked, a spinner is shown and the refresh request is sent.
        /// </summary>
        void OnRefreshNowClick()
        {
            if (activeServerRequest)
            {
                return;
            }

            if (PlayerManager.Gems < refreshGemCost)
            {
                ShowNotEnoughGems();
            }
            else
            {
                activeServerRequest = true;
                // Slot clicks stay blocked until HandleShopRefresh re-enables them.
                invSlotData.slotClickingDisabled = true;
                // Only while the buy/sell panel is at least partly visible, the panel is flagged
                // as waiting on the server and its button reactivation time is set to 0.5.
                // HandleShopRefresh clears that flag.
                if (cmpBuySell.CmpBuySell_UIWidget.alpha > 0f)
                {
                    CmpBuySell.makingServerRequest = true;
                    cmpBuySell.curBuySellButtonReactivateTime = 0.5f;
                }

                UIComponents.ShowSpinner(RefreshSpinner_TinyUIAnim);
                RefreshNowBg_T.gameObject.SetActive(false);
                // The request carries the gem cost computed by the latest Tick, which is the same
                // value the player just passed the gem check for.
                RefreshMerchantRequest req = new RefreshMerchantRequest()
                {
                    function = "MerchantService.RefreshRequest",
                    merchantId = content.merchantResponse.merchantData.merchantId,
                    playerLevel = Game.player.GetLevel(),
                    gemCost = refreshGemCost
                };
                ServerManager.SendRequest(req, HandleShopRefresh);
            }
        }

        /// <summary>
        /// Makes the given tab the selected one, sets the selected look on that tab's sprite and
        /// bobbing icon and the unselected look on the other two, rebuilds the slot pages for the
        /// current mode, and selects slot 0.
        /// </summary>
        void OnSwitchTab(ShopTab inTab, bool init = false)
        {
            ShopTab oldTab = selectedShopTab;
            selectedShopTab = inTab;

            UI.SetTabSelected(inTab == ShopTab.Gear, Tab_Inv_UISprite, Inv_Icon_UISprite, _invIconTween);
            UI.SetTabSelected(inTab == ShopTab.Items, Tab_Items_UISprite, Items_Icon_UISprite, _itemIconTween);
            UI.SetTabSelected(inTab == ShopTab.Other, Tab_Other_UISprite, Other_Icon_UISprite, _otherIconTween);

            SetGearFromShopMode();
            invSlotData.OnSelection(0, true, false);
        }

        /// <summary>
        /// Chooses the slot source for the current mode and tab. Sell covers Gear and Items only.
        /// Buy also covers Other. Any other combination leaves currentItems as it was.
        /// </summary>
        void SetGearFromShopMode(bool onlyRefresh = false)
        {
            if (shopMode == ShopMode.Sell)
            {
                switch (selectedShopTab)
                {
                    case ShopTab.Gear:
                        SetPlayerGearSlots(onlyRefresh);
                        break;
                    case ShopTab.Items:
                        SetPlayerItemSlots(onlyRefresh);
                        break;
                }
            }
            else if (shopMode == ShopMode.Buy)
            {
                switch (selectedShopTab)
                {
                    case ShopTab.Gear:
                        SetShopGearSlots(onlyRefresh);
                        break;
                    case ShopTab.Items:
                        SetShopItemSlots(onlyRefresh);
                        break;
                    case ShopTab.Other:
                        SetShopOtherSlots(onlyRefresh);
                        break;
                }
            }

        }



        /// <summary>
        /// Copies the merchant's gear into a new list before sorting, so the response array keeps
        /// its order. The sorted list becomes the current slot list.
        /// </summary>
        public void SetShopGearSlots(bool onlyRefresh = false)
        {
            List<IInventoryItem> shopItemGearInstances = new List<IInventoryItem>(content.merchantResponse.merchantData.gearInstances);
            shopItemGearInstances.Sort(Game.SortItemsForGearTab);

            invSlotData.currentItems = shopItemGearInstances;
            SetInvSlotsOfType(InvSlotsType.Gear, onlyRefresh);
        }

        /// <summary>
        /// Same pattern as the gear tab: copy the merchant's items, sort the copy, then build the
        /// Items slots from it.
        /// </summary>
        public void SetShopItemSlots(bool onlyRefresh = false)
        {
            List<IInventoryItem> shopItemInstances = new List<IInventoryItem>(content.merchantResponse.merchantData.itemInstances);
            shopItemInstances.Sort(Game.SortItems);

            invSlotData.currentItems = shopItemInstances;
            SetInvSlotsOfType(InvSlotsType.Items, onlyRefresh);
        }

        /// <summary>
        /// Copies the filtered key items, sorts them with the key-item comparer and builds the
        /// Other slots, so the page count comes from their number.
        /// </summary>
        public void SetShopOtherSlots(bool onlyRefresh = false)
        {
            List<IInventoryItem> shopItemInstances = new List<IInventoryItem>(content.merchantResponse.merchantData.keyItemInstances);
            shopItemInstances.Sort(Game.SortKeyItems);

            invSlotData.currentItems = shopItemInstances;
            SetInvSlotsOfType(InvSlotsType.Other, onlyRefresh);
        }

        /// <summary>
        /// Shows the player's item inventory filtered by what this merchant accepts. Filter's
        /// return value is not used, so any filtering has to act on the list it is passed.
        /// </summary>
        public void SetPlayerItemSlots(bool onlyRefresh = false)
        {
            invSlotData.currentItems = PlayerManager.GetCurrentItemInventory();
            ItemFilter.Filter(invSlotData.currentItems, currentMerchantShopDef.itemFilter);

            SetInvSlotsOfType(InvSlotsType.Items, onlyRefresh);
        }

        /// <summary>
        /// Shows the player's gear filtered by the merchant's gear filter. A full rebuild sizes the
        /// pages from the game's gear inventory page count, not from NumPages, and passes a handler
        /// for buying more inventory rows.
        /// </summary>
        public void SetPlayerGearSlots(bool onlyRefresh = false)
        {
            invSlotData.currentItems = PlayerManager.GetCurrentInventoryGear();
            GearFilter.Filter(invSlotData.currentItems, currentMerchantShopDef.gearFilter);

            int numPages = DefManager.GetNumGearInventoryPages(ROWS_PER_PAGE);

            if (onlyRefresh)
            {
                Game.RefreshInvSlotData(invSlotData, invSlotData.OnSelection);
            }
            else
            {
                Game.SetInvSlots(invSlotData, numPages, ROWS_PER_PAGE, InvSlotsType.Gear, PurchaseGearInventoryRowClicked, invSlotData.OnSelection, _pageBackgroundsByRowCount, invSlotData.OnClickInvDetails);
            }
        }

        /// <summary>
        /// Tries to buy a gear inventory row. With too few gems, or too little gold for a gold row,
        /// it opens the matching shortfall popup. Otherwise it makes the purchase with the current
        /// page list.
        /// </summary>
        void PurchaseGearInventoryRowClicked(int rowIndex)
        {
            GearInventoryRowDef rowDef = DefManager.GetGearInventoryRowDef(rowIndex);
            if (rowDef.currencyType == CurrencyType.Gem && PlayerManager.Gems < rowDef.cost)
            {
                ShowNotEnoughGems();
            }
            else if (rowDef.currencyType == CurrencyType.Gold && PlayerManager.Gold < rowDef.cost)
            {
                // The popup's first callback runs this method again for the same row, so funds are
                // checked again. Its second callback moves on to the gem shortfall dialog.
                UI.ShowNotEnoughGoldPopup("PurchaseGearRowMerchant", rowDef.cost, () =>
                {
                    PurchaseGearInventoryRowClicked(rowIndex);
                }, () =>
                {
                    ShowNotEnoughGems();
                });
            }
            else
            {
                Game.PurchaseGearInventoryRow(rowIndex, invSlotData.currentPages);
            }
        }

        /// <summary>
        /// onlyRefresh updates the slots already on screen from the current list. Otherwise the
        /// pages are rebuilt with NumPages, the shared row-purchase handler and the page
        /// backgrounds.
        /// </summary>
        void SetInvSlotsOfType(InvSlotsType type, bool onlyRefresh = false)
        {
            if (onlyRefresh)
            {
                Game.RefreshInvSlotData(invSlotData, invSlotData.OnSelection);
            }
            else
            {
                Game.SetInvSlots(invSlotData, NumPages, ROWS_PER_PAGE, type, PurchaseGearInventoryRowClicked, invSlotData.OnSelection, _pageBackgroundsByRowCount, invSlotData.OnClickInvDetails);
            }
        }

        /// <summary>
        /// Handler for invSlotData's selection event. It reads the selection from
        /// invSlotData.selectedSlot, not from the slot argument, and loads it into the buy or sell
        /// view of the panel for the current class.
        /// </summary>
        void OnSlotSelection(CmpInventorySlot slot)
        {
            if (ScreenShop.shopMode == ShopMode.Buy)
            {
                cmpBuySell.SetBuyContent(invSlotData.selectedSlot.data, PlayerManager.CurrentClassInst);
            }
            else if (ScreenShop.shopMode == ShopMode.Sell)
            {
                cmpBuySell.SetSellContent(invSlotData.selectedSlot.data, PlayerManager.CurrentClassInst);
            }
        }
    }
}
