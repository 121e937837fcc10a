/*
 * Drives one cell of the in-game shop grid: a pooled prefab instance whose child components are
 * found once by name and then filled from an IIAPShopItem. Spawn takes an instance from the
 * prefab, binds its references on first use and clears leftover state. SetContent then resets
 * every toggled element to a default and branches on the concrete item type to choose the layout
 * and the click callback. Each purchase path uses the shop-wide
 * InnerScreenShop.instance.makingPurchase flag to allow one request at a time. It sends a server
 * or store request, and its callback updates player data, handles rewards and refreshes the shop.
 * Tick keeps the ad-reward cell's timer and spinner current while the shop screen is selected.
 */
using UnityEngine;

using System.Collections.Generic;

namespace CALNEVEL
{
    public class CmpIAPShopItem : TinyCmp
    {
        /// <summary>
        /// Prefab shared by every cell, passed by reference to UIComponents.ObjFromPrefab in Spawn
        /// so the helper can fill or reuse it.
        /// </summary>
        private static GameObject prefab;

        const string CMP_NAME = "CmpIAPShopItem";
        /// <summary>
        /// Extra pixels added to the widget size in Width and Height so neighbouring cells do not
        /// touch.
        /// </summary>
        public const int PADDING = 2;

        [System.NonSerialized]
        public bool instafound = false;

        [System.NonSerialized]
        public BoxCollider2D BgBacking_BoxCollider2D;

        [System.NonSerialized]
        public TinyButton BgBacking_TinyButton;

        [System.NonSerialized]
        public TinyLabel NameLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel CurrencyQuantity_TinyLabel;

        [System.NonSerialized]
        public TinyLabel Duration_TinyLabel;

        [System.NonSerialized]
        public TinyLabel Quantity_TinyLabel;

        [System.NonSerialized]
        public TinyLabel SoldOut_TinyLabel;

        [System.NonSerialized]
        public TinyLabel TimeRemaining_TinyLabel;

        [System.NonSerialized]
        public TinyLabel LevelLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel QuantityLeftLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel CostLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel FreeLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel RealMoneyLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel GemBannerLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel SaleBannerLabel_TinyLabel;

        [System.NonSerialized]
        public TinyUIAnim Spinner_TinyUIAnim;

        [System.NonSerialized]
        public TinyUIAnim NewNotification_TinyUIAnim;

        [System.NonSerialized]
        public Transform CmpIAPShopItem_T;

        [System.NonSerialized]
        public Transform BgBacking_T;

        [System.NonSerialized]
        public Transform Bg_T;

        [System.NonSerialized]
        public Transform NameLabel_T;

        [System.NonSerialized]
        public Transform Icon_T;

        [System.NonSerialized]
        public Transform CurrencyQuantity_T;

        [System.NonSerialized]
        public Transform CurrencyQuantityIcon_T;

        [System.NonSerialized]
        public Transform DurationContainer_T;

        [System.NonSerialized]
        public Transform Duration_T;

        [System.NonSerialized]
        public Transform DurationIcon_T;

        [System.NonSerialized]
        public Transform Quantity_T;

        [System.NonSerialized]
        public Transform SoldOutContainer_T;

        [System.NonSerialized]
        public Transform BgDarken_T;

        [System.NonSerialized]
        public Transform SoldOut_T;

        [System.NonSerialized]
        public Transform TimeRemaining_T;

        [System.NonSerialized]
        public Transform LevelLabel_T;

        [System.NonSerialized]
        public Transform QuantityLeftLabel_T;

        [System.NonSerialized]
        public Transform CostSection_T;

        [System.NonSerialized]
        public Transform CurrencyIcon_T;

        [System.NonSerialized]
        public Transform CostLabel_T;

        [System.NonSerialized]
        public Transform FreeLabel_T;

        [System.NonSerialized]
        public Transform RealMoneyLabel_T;

        [System.NonSerialized]
        public Transform Spinner_T;

        [System.NonSerialized]
        public Transform IconBacking_T;

        [System.NonSerialized]
        public Transform LegendaryBgHighlight_T;

        [System.NonSerialized]
        public Transform LegendaryBgHighlight1_T;

        [System.NonSerialized]
        public Transform FreeBgHighlight_T;

        [System.NonSerialized]
        public Transform FreeBgHighlight2_T;

        [System.NonSerialized]
        public Transform NewNotification_T;

        [System.NonSerialized]
        public Transform GemBanner_T;

        [System.NonSerialized]
        public Transform GemBannerLabel_T;

        [System.NonSerialized]
        public Transform BG_T;

        [System.NonSerialized]
        public Transform SaleContainer_T;

        [System.NonSerialized]
        public Transform SaleBannerLabel_T;

        [System.NonSerialized]
        public Transform SaleBannerSprite_T;

        [System.NonSerialized]
        public TweenAlpha LegendaryBgHighlight1_TweenAlpha;

        [System.NonSerialized]
        public TweenAlpha FreeBgHighlight_TweenAlpha;

        [System.NonSerialized]
        public TweenAlpha FreeBgHighlight2_TweenAlpha;

        [System.NonSerialized]
        public UIDragScrollView BgBacking_UIDragScrollView;

        [System.NonSerialized]
        public UILabel NameLabel_UILabel;

        [System.NonSerialized]
        public UILabel CurrencyQuantity_UILabel;

        [System.NonSerialized]
        public UILabel Duration_UILabel;

        [System.NonSerialized]
        public UILabel Quantity_UILabel;

        [System.NonSerialized]
        public UILabel SoldOut_UILabel;

        [System.NonSerialized]
        public UILabel TimeRemaining_UILabel;

        [System.NonSerialized]
        public UILabel LevelLabel_UILabel;

        [System.NonSerialized]
        public UILabel QuantityLeftLabel_UILabel;

        [System.NonSerialized]
        public UILabel CostLabel_UILabel;

        [System.NonSerialized]
        public UILabel FreeLabel_UILabel;

        [System.NonSerialized]
        public UILabel RealMoneyLabel_UILabel;

        [System.NonSerialized]
        public UILabel GemBannerLabel_UILabel;

        [System.NonSerialized]
        public UILabel SaleBannerLabel_UILabel;

        [System.NonSerialized]
        public UISprite BgBacking_UISprite;

        [System.NonSerialized]
        public UISprite Bg_UISprite;

        [System.NonSerialized]
        public UISprite Icon_UISprite;

        [System.NonSerialized]
        public UISprite CurrencyQuantityIcon_UISprite;

        [System.NonSerialized]
        public UISprite DurationIcon_UISprite;

        [System.NonSerialized]
        public UISprite BgDarken_UISprite;

        [System.NonSerialized]
        public UISprite CurrencyIcon_UISprite;

        [System.NonSerialized]
        public UISprite Spinner_UISprite;

        [System.NonSerialized]
        public UISprite IconBacking_UISprite;

        [System.NonSerialized]
        public UISprite LegendaryBgHighlight_UISprite;

        [System.NonSerialized]
        public UISprite LegendaryBgHighlight1_UISprite;

        [System.NonSerialized]
        public UISprite FreeBgHighlight_UISprite;

        [System.NonSerialized]
        public UISprite FreeBgHighlight2_UISprite;

        [System.NonSerialized]
        public UISprite NewNotification_UISprite;

        [System.NonSerialized]
        public UISprite BG_UISprite;

        [System.NonSerialized]
        public UISprite SaleBannerSprite_UISprite;

        [System.NonSerialized]
        public UIWidget CmpIAPShopItem_UIWidget;

        /// <summary>
        /// Whether the section holding this cell has a running sale; stored by SetContent so
        /// Refresh can replay it, and used there to hide the gem banner in favour of the sale
        /// banner.
        /// </summary>
        public bool activeSectionSaleOngoing;

        /// <summary>
        /// Item shown by this cell; Initialize sets it to null, SetContent sets it, and every
        /// callback and purchase method reads it again when it runs.
        /// </summary>
        public IIAPShopItem shopItem;

        /// <summary>
        /// Binds every NonSerialized reference above in one pass: DicAll collects the components
        /// under this GameObject into a dictionary, and each SetField call reads one entry by its
        /// string key. The key, not the C# field name, is what gets matched, so a renamed child or
        /// key breaks only the matching line. CMP_NAME goes with each lookup as the owning
        /// component's name.
        /// </summary>
        private void Instafind()
        {
            Dictionary<string, Component> all;
            InstaFinderUtils.DicAll(this.gameObject, out all);

            // Marked before the lookups run, so Spawn will not repeat this work for this instance
            // even on later reuse.
            instafound = true;


            this.BgBacking_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "BgBacking_BoxCollider2D", all);
            this.BgBacking_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "BgBacking_TinyButton", all);
            this.NameLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "NameLabel_TinyLabel", all);
            this.CurrencyQuantity_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "CurrencyQuantity_TinyLabel", all);
            this.Duration_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Duration_TinyLabel", all);
            this.Quantity_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Quantity_TinyLabel", all);
            this.SoldOut_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "SoldOut_TinyLabel", all);
            this.TimeRemaining_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "TimeRemaining_TinyLabel", all);
            this.LevelLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "LevelLabel_TinyLabel", all);
            this.QuantityLeftLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "QuantityLeftLabel_TinyLabel", all);
            this.CostLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "CostLabel_TinyLabel", all);
            this.FreeLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "FreeLabel_TinyLabel", all);
            this.RealMoneyLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "RealMoneyLabel_TinyLabel", all);
            this.GemBannerLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "GemBannerLabel_TinyLabel", all);
            this.SaleBannerLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "SaleBannerLabel_TinyLabel", all);
            this.Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "Spinner_TinyUIAnim", all);
            this.NewNotification_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "NewNotification_TinyUIAnim", all);
            this.CmpIAPShopItem_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpIAPShopItem_T", all);
            this.BgBacking_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BgBacking_T", all);
            this.Bg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Bg_T", all);
            this.NameLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NameLabel_T", all);
            this.Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Icon_T", all);
            this.CurrencyQuantity_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CurrencyQuantity_T", all);
            this.CurrencyQuantityIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CurrencyQuantityIcon_T", all);
            this.DurationContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "DurationContainer_T", all);
            this.Duration_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Duration_T", all);
            this.DurationIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "DurationIcon_T", all);
            this.Quantity_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Quantity_T", all);
            this.SoldOutContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SoldOutContainer_T", all);
            this.BgDarken_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BgDarken_T", all);
            this.SoldOut_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SoldOut_T", all);
            this.TimeRemaining_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TimeRemaining_T", all);
            this.LevelLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LevelLabel_T", all);
            this.QuantityLeftLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "QuantityLeftLabel_T", all);
            this.CostSection_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CostSection_T", all);
            this.CurrencyIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CurrencyIcon_T", all);
            this.CostLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CostLabel_T", all);
            this.FreeLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "FreeLabel_T", all);
            this.RealMoneyLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RealMoneyLabel_T", all);
            this.Spinner_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Spinner_T", all);
            this.IconBacking_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "IconBacking_T", all);
            this.LegendaryBgHighlight_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LegendaryBgHighlight_T", all);
            this.LegendaryBgHighlight1_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LegendaryBgHighlight1_T", all);
            this.FreeBgHighlight_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "FreeBgHighlight_T", all);
            this.FreeBgHighlight2_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "FreeBgHighlight2_T", all);
            this.NewNotification_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NewNotification_T", all);
            this.GemBanner_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GemBanner_T", all);
            this.GemBannerLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GemBannerLabel_T", all);
            this.BG_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BG_T", all);
            this.SaleContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SaleContainer_T", all);
            this.SaleBannerLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SaleBannerLabel_T", all);
            this.SaleBannerSprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SaleBannerSprite_T", all);
            this.LegendaryBgHighlight1_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>(CMP_NAME, "LegendaryBgHighlight1_TweenAlpha", all);
            this.FreeBgHighlight_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>(CMP_NAME, "FreeBgHighlight_TweenAlpha", all);
            this.FreeBgHighlight2_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>(CMP_NAME, "FreeBgHighlight2_TweenAlpha", all);
            this.BgBacking_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "BgBacking_UIDragScrollView", all);
            this.NameLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "NameLabel_UILabel", all);
            this.CurrencyQuantity_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "CurrencyQuantity_UILabel", all);
            this.Duration_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Duration_UILabel", all);
            this.Quantity_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Quantity_UILabel", all);
            this.SoldOut_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "SoldOut_UILabel", all);
            this.TimeRemaining_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "TimeRemaining_UILabel", all);
            this.LevelLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "LevelLabel_UILabel", all);
            this.QuantityLeftLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "QuantityLeftLabel_UILabel", all);
            this.CostLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "CostLabel_UILabel", all);
            this.FreeLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "FreeLabel_UILabel", all);
            this.RealMoneyLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "RealMoneyLabel_UILabel", all);
            this.GemBannerLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "GemBannerLabel_UILabel", all);
            this.SaleBannerLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "SaleBannerLabel_UILabel", all);
            this.BgBacking_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BgBacking_UISprite", all);
            this.Bg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bg_UISprite", all);
            this.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", all);
            this.CurrencyQuantityIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CurrencyQuantityIcon_UISprite", all);
            this.DurationIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "DurationIcon_UISprite", all);
            this.BgDarken_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BgDarken_UISprite", all);
            this.CurrencyIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CurrencyIcon_UISprite", all);
            this.Spinner_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Spinner_UISprite", all);
            this.IconBacking_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "IconBacking_UISprite", all);
            this.LegendaryBgHighlight_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "LegendaryBgHighlight_UISprite", all);
            this.LegendaryBgHighlight1_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "LegendaryBgHighlight1_UISprite", all);
            this.FreeBgHighlight_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "FreeBgHighlight_UISprite", all);
            this.FreeBgHighlight2_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "FreeBgHighlight2_UISprite", all);
            this.NewNotification_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "NewNotification_UISprite", all);
            this.BG_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BG_UISprite", all);
            this.SaleBannerSprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "SaleBannerSprite_UISprite", all);
            this.CmpIAPShopItem_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpIAPShopItem_UIWidget", all);
        }


        /// <summary>
        /// Creates or reuses a cell under parent, binds its child references the first time only,
        /// and then resets it with Initialize. Callers must still call SetContent before the cell
        /// shows anything.
        /// </summary>
        public static CmpIAPShopItem Spawn(Transform parent)
        {
            var obj = UIComponents.ObjFromPrefab<CmpIAPShopItem>(ref prefab, CMP_NAME, parent);
            if ( !obj.instafound )
            {
                obj.Instafind();
            }

            // obj is already typed CmpIAPShopItem by the generic call; the as-cast keeps the same
            // reference.
            CmpIAPShopItem cmp = obj as CmpIAPShopItem;
            cmp.Initialize();

            return cmp;
        }

        /// <summary>
        /// Clears what a pooled instance may carry from its last use: the click callback, the bound
        /// item and a visible spinner. After this, Refresh throws on the null shopItem until
        /// SetContent is called.
        /// </summary>
        void Initialize()
        {
            this.BgBacking_TinyButton.clickCallback = null;
            this.shopItem = null;

            UIComponents.HideSpinner(Spinner_TinyUIAnim);
        }

        /// <summary>
        /// Runs the base teardown first, then gives the instance back to ObjectPooling under
        /// CMP_NAME, so the next Spawn with the same name can pick it up again.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, CMP_NAME);
        }

        /// <summary>
        /// Repeats SetContent with the stored item and sale flag; the shop can call this to redraw
        /// after counts change.
        /// </summary>
        public void Refresh()
        {
            SetContent(shopItem, activeSectionSaleOngoing);
        }

        /// <summary>
        /// Sets all the necessary information in all the user elements in the cell
        /// </summary>
        public void SetContent(IIAPShopItem shopItem, bool thereIsAnActiveSaleInSection)
        {
            // Both values are stored first so Refresh can replay this call later. shopItem must
            // not be null, because the next line calls into it.
            this.shopItem = shopItem;
            this.activeSectionSaleOngoing = thereIsAnActiveSaleInSection;

            // Gives the item a chance to prepare its data before any of the getters below are
            // read.
            this.shopItem.IAPShopInitialize();

            #region Check for a sale
            bool onSale = this.shopItem.IsOnSale();
            SaleDef saleDef = this.shopItem.GetSaleDef();
            // The sale banner's visibility follows onSale alone. Its text is written only when a
            // SaleDef also exists, so a sale with no def keeps whatever text the label already
            // had.
            SaleContainer_T.gameObject.SetActive(onSale);
            if ( onSale && saleDef != null )
            {
                SaleBannerLabel_UILabel.text = saleDef.SaleString;
            }
            #endregion


            string duration = this.shopItem.GetIAPItemDuration();
            // An empty or null duration hides the whole duration row; for example "" gives isTimed
            // false, and Duration_UILabel is left as it was.
            bool isTimed = !string.IsNullOrEmpty(duration);
            DurationContainer_T.gameObject.SetActive(isTimed);
            if ( isTimed )
            {
                Duration_UILabel.text = duration;
            }


            NameLabel_UILabel.text = this.shopItem.GetIAPShopName();
            LevelLabel_UILabel.text = this.shopItem.GetIAPShopLevel();

            Icon_UISprite.atlas = this.shopItem.GetIAPShopUIAtlas();
            Icon_UISprite.spriteName = this.shopItem.GetIAPShopSpriteName();

            // The item decides whether its icon frame is drawn; the frame's sprite name is picked
            // further down.
            IconBacking_T.gameObject.SetActive(this.shopItem.ShowIAPShopItemFrame());

            this.CurrencyIcon_UISprite.spriteName = this.shopItem.GetIAPShopCurrencyIcon();
            this.CurrencyQuantityIcon_UISprite.spriteName = this.shopItem.GetIAPShopCurrencyIcon();
            this.CostLabel_UILabel.text = this.shopItem.GetIAPShopCostString();
            // Both price labels get the same string here. Later branches choose which one is
            // visible: RealMoneyLabel for store-priced bundles, CostLabel for the in-game
            // currencies.
            this.RealMoneyLabel_UILabel.text = this.shopItem.GetIAPShopCostString();

            // Default layout, restored on every call because a pooled cell may still show another
            // item type's layout: cost label with currency icon, no free or real-money label, no
            // quantity icon, and the quantity label at (24, -59).
            RealMoneyLabel_T.gameObject.SetActive(false);
            FreeLabel_T.gameObject.SetActive(false);
            CostLabel_T.gameObject.SetActive(true);
            CostLabel_UILabel.alpha = 1f;
            CurrencyIcon_T.gameObject.SetActive(true);
            CurrencyQuantityIcon_T.SetActive(false);
            CurrencyQuantity_T.localPosition = new Vector3(24f, -59f, 0f);

            #region SoldOut?
            bool isSoldOut = this.shopItem.IsIAPShopItemSoldOut();
            this.SoldOutContainer_T.gameObject.SetActive(isSoldOut);
            // By default the overlay shows the sold-out text, not the timer; Tick swaps these two
            // for ad-reward cells.
            SoldOut_T.gameObject.SetActive(true);
            TimeRemaining_T.gameObject.SetActive(false);
            #endregion


            this.QuantityLeftLabel_UILabel.text = this.shopItem.GetIAPShopQuantityLeft();
            this.Quantity_UILabel.text = this.shopItem.GetIAPShopStackAmount();
            this.CurrencyQuantity_UILabel.text = this.shopItem.GetIAPShopCurrencyQuantity();
            // Gold items put the cost label lower, at y -10, and every other type uses y -1; x
            // stays 4.
            CostLabel_T.localPosition = (this.shopItem as IAPShopGoldItemDef) != null ? new Vector3(4f, -10f) : new Vector3(4f, -1f);

            #region Highlight effect
            bool hasHighlight = (this.shopItem.GetIAPShopRarity() == Rarity.Legendary);
            // The legendary glow is shown only for Legendary rarity that is not sold out, so a
            // sold-out legendary item loses it.
            this.LegendaryBgHighlight_T.gameObject.SetActive(!isSoldOut && hasHighlight);
            #endregion
            // The free-item glow is hidden by default; the free chest, Facebook and Twitter
            // branches turn it back on.
            FreeBgHighlight_T.gameObject.SetActive(false);

            // The frame sprite name starts as the one already on the sprite. Only the item, chest
            // and gear types replace it here, and blessing and key items replace it again further
            // down.
            string iconBackingSpriteName = this.IconBacking_UISprite.spriteName;
            if (this.shopItem is IAPShopItemInst)
            {
                iconBackingSpriteName = (this.shopItem as IAPShopItemInst).ItemDef.FrameSpriteName;
            }
            else if (this.shopItem is IAPShopChestInst)
            {
                iconBackingSpriteName = (this.shopItem as IAPShopChestInst).ChestDef.FrameSpriteName;
            }
            else if (this.shopItem is IAPShopGearInst)
            {
                iconBackingSpriteName = (this.shopItem as IAPShopGearInst).GetFrameIconSpriteName();
            }
            this.IconBacking_UISprite.spriteName = iconBackingSpriteName;
            NewNotification_T.gameObject.SetActive(false);
            GemBanner_T.gameObject.SetActive(false);

            // Cleared before the type checks, so an item that matches none of the branches below
            // leaves the cell with no click action.
            BgBacking_TinyButton.clickCallback = null;

            // assign the correct callback depending on the kind of reward
            #region assign correct callback
            if ( this.shopItem as IAPShopGemBundleDef != null )
            {
                // Gem bundles are bought through the store, so the real-money price replaces the
                // currency cost and the quantity label moves up 3 pixels to (24, -56).
                BgBacking_TinyButton.clickCallback = PurchaseGemBundle;

                CurrencyQuantity_T.localPosition = new Vector3(24f, -56f, 0f);
                RealMoneyLabel_T.gameObject.SetActive(true);
                CostLabel_T.gameObject.SetActive(false);

                var gemBundle = this.shopItem as IAPShopGemBundleDef;

                // show the banner if it's not a sale section, otherwise, the sale banner will be shown
                if (!TT_StringExtension.IsNullOrEmpty(gemBundle.bannerToken) && !thereIsAnActiveSaleInSection)
                {
                    // bannerToken is a text key; Game.TEXT resolves it into the text shown on the
                    // banner.
                    GemBanner_T.gameObject.SetActive(true);
                    GemBannerLabel_UILabel.text = Game.TEXT(gemBundle.bannerToken);
                }
            }
            else if ( this.shopItem as IAPShopGearInst != null )
            {
                // Gear is not bought on tap: the tap opens the gear details popup with only its
                // buy button enabled, and that button calls PurchaseGear.
                BgBacking_TinyButton.clickCallback = () => 
                {
                    UI.ShowGearDetailsPopup(this.shopItem as GearInstance, 
                        PlayerManager.CurrentClassInst, showSell: false, showReroll: false, showUpgrade: false, showBuyButton: true, 
                        onBuyCallback: PurchaseGear);
                };
            }
            else if ( this.shopItem as IAPShopChestInst != null )
            {
                var chest = this.shopItem as IAPShopChestInst;
                // A free chest slot drops the price in favour of the free label and shows the free
                // glow and the new marker unless it is sold out, and a tap claims it at once. A
                // paid chest first opens its details popup with the player's level, and the
                // popup's buy action calls PurchaseChest.
                if (chest.IsFreeSlot)
                {
                    CurrencyIcon_T.gameObject.SetActive(false);
                    CostLabel_T.gameObject.SetActive(false);
                    FreeLabel_T.gameObject.SetActive(true);
                    FreeBgHighlight_T.gameObject.SetActive(!isSoldOut);
                    NewNotification_T.gameObject.SetActive(!isSoldOut);
                    BgBacking_TinyButton.clickCallback = PurchaseChest;
                }
                else
                {
                    BgBacking_TinyButton.clickCallback = () =>
                    {
                        UI.ShowChestDefDetailsPopup(chest.defId, Game.player.GetLevel(), -1, PurchaseChest,
                            this.shopItem.GetIAPShopCostString(), chest.GetIAPShopCurrencyType(),
                            PlayerManager.CurrentCharacterClass);
                    };
                }
            }
            else if ( this.shopItem as IAPShopItemInst != null )
            {
                // The item def id is read once, when the content is set. The cost, currency and
                // stack amount inside the callback are read from this.shopItem only when the tap
                // happens.
                int itemDefId = (this.shopItem as IAPShopItemInst).itemDefId;
                BgBacking_TinyButton.clickCallback = () => 
                {
                    UI.ShowItemDefDetailsPopup(itemDefId, PurchaseItem, 
                        this.shopItem.GetIAPShopCostString(), this.shopItem.GetIAPShopCurrencyType(), 
                        this.shopItem.GetIAPShopStackAmount());
                };
            }
            else if (this.shopItem as IAPShopGoldItemDef != null)
            {
                var goldItem = this.shopItem as IAPShopGoldItemDef;
                // A gold item with a store identifier is sold for real money through
                // PurchaseGoldIAPItem. Without one, it is paid in the game currency through
                // PurchaseGoldItem, and the cost label and the real-money label switch to match.
                bool hasIdentifier = !string.IsNullOrEmpty(goldItem.identifier);
                this.CostLabel_T.gameObject.SetActive(!hasIdentifier);
                this.RealMoneyLabel_UILabel.gameObject.SetActive(hasIdentifier);
                CurrencyQuantity_T.localPosition = new Vector3(24f, -56f, 0f);
                // The cast is needed because a conditional between two bare method groups has no
                // type of its own in C#.
                BgBacking_TinyButton.clickCallback = hasIdentifier ? (System.Action)PurchaseGoldIAPItem : PurchaseGoldItem;

                // show the local banner
                if (!TT_StringExtension.IsNullOrEmpty(goldItem.bannerToken))
                {
                    GemBanner_T.gameObject.SetActive(true);
                    GemBannerLabel_UILabel.text = Game.TEXT(goldItem.bannerToken);
                }
            }
            else if ( this.shopItem as IAPShopFacebookDef != null )
            {
                // The tap opens the Facebook link and asks the server for the follow reward. The
                // free glow is tinted a flat Facebook blue with its gradient switched off.
                BgBacking_TinyButton.clickCallback = () => FollowOnSocialMediaBonus(SocialMediaPlatform.Facebook, (this.shopItem as IAPShopFacebookDef).url);
                FreeBgHighlight_T.gameObject.SetActive(true);
                FreeBgHighlight2_T.gameObject.SetActive(false);
                FreeBgHighlight_UISprite.applyGradient = false;
                FreeBgHighlight_UISprite.color = Game.def.facebookBlue;

                // The cost label keeps its text but becomes fully transparent through alpha 0, and
                // the reward amount is shown next to its own quantity icon. The quantity label
                // moves 6 pixels left, to (18, -59).
                CostLabel_UILabel.text = this.shopItem.GetIAPShopCurrencyQuantity() + " ";
                CostLabel_UILabel.alpha = 0f;
                CurrencyIcon_T.SetActive(false);
                CurrencyQuantity_T.localPosition = new Vector3(18f, -59f, 0f);
                CurrencyQuantityIcon_T.SetActive(true);
            }
            else if (this.shopItem as IAPShopAdWatchDef != null)
            {
                IAPShopAdWatchDef adShowItem = this.shopItem as IAPShopAdWatchDef;
                // The tap plays a rewarded video; only a callback with success true goes on to
                // claim the reward for this bonus id. A failed or skipped video leaves the cell
                // unchanged.
                BgBacking_TinyButton.clickCallback = () =>
                {
                    AdManager.ShowRewardedVideo((bool success) =>
                    {
                        if (success)
                        {
                            WatchedAdForReward(adShowItem.id);
                        }
                    });
                };

                // Same hidden-cost layout as the social media cells, but the quantity label sits
                // at (24, -56) instead of (18, -59).
                CostLabel_UILabel.text = this.shopItem.GetIAPShopCurrencyQuantity() + " ";
                CostLabel_UILabel.alpha = 0f;
                CurrencyIcon_T.SetActive(false);
                CurrencyQuantity_T.localPosition = new Vector3(24f, -56f, 0f);
                CurrencyQuantityIcon_T.SetActive(true);
            }
            else if (this.shopItem as IAPShopTwitterDef != null)
            {
                // Same setup as the Facebook branch, with the Twitter URL and a flat cyan glow.
                BgBacking_TinyButton.clickCallback = () => FollowOnSocialMediaBonus(SocialMediaPlatform.Twitter, (this.shopItem as IAPShopTwitterDef).url);
                FreeBgHighlight_T.gameObject.SetActive(true);
                FreeBgHighlight2_T.gameObject.SetActive(false);
                FreeBgHighlight_UISprite.applyGradient = false;
                FreeBgHighlight_UISprite.color = Game.def.twitterCyan;

                CostLabel_UILabel.text = this.shopItem.GetIAPShopCurrencyQuantity() + " ";
                CostLabel_UILabel.alpha = 0f;
                CurrencyIcon_T.SetActive(false);
                CurrencyQuantity_T.localPosition = new Vector3(18f, -59f, 0f);
                CurrencyQuantityIcon_T.SetActive(true);
            }
            #region Keeper + Relic dialog
            else if ( this.shopItem as IAPShopBlessingDef != null )
            {
                // Blessings choose their frame from their rarity. This overrides the frame set
                // earlier and also replaces the icon atlas set near the top with the misc atlas.
                IAPShopBlessingDef def = this.shopItem as IAPShopBlessingDef;
                iconBackingSpriteName = RarityExtensions.GetRarityFrameName(def.GetIAPShopRarity());
                this.IconBacking_UISprite.spriteName = iconBackingSpriteName;
                this.Icon_UISprite.atlas = Game.Def.miscAtlas;

                IconBacking_UISprite.MakePixelPerfect();
                Icon_UISprite.MakePixelPerfect();
                // The frame is moved to local y -33 after MakePixelPerfect resizes both sprites.
                // Nothing earlier in SetContent sets this position again for other item types.
                IconBacking_T.SetLocalY(-33f);

                this.BgBacking_TinyButton.clickCallback = () =>
                {
                    UI.ShowBlessingDetailsPopup(def);
                };
            }
            else if ( this.shopItem as IAPShopKeyItemDef != null )
            {
                IAPShopKeyItemDef def = this.shopItem as IAPShopKeyItemDef;
                iconBackingSpriteName = RarityExtensions.GetRarityFrameName(def.GetIAPShopRarity());
                this.IconBacking_UISprite.spriteName = iconBackingSpriteName;

                IconBacking_UISprite.MakePixelPerfect();
                Icon_UISprite.MakePixelPerfect();

                // Key items move the cost section to local y -63; as with the blessing frame, this
                // position is not set again for other types.
                CostSection_T.SetLocalY(-63f);

                this.BgBacking_TinyButton.clickCallback = () =>
                {
                    UI.ShowKeyItemDetailsPopup(def);
                };
            }
            #endregion


            #region Show the cell overlay if the reward is soldout
            // Runs after every branch, so a sold-out cell ends up with no click action whatever
            // its type. The gear, chest and item purchase methods also check sold-out state
            // themselves.
            if ( isSoldOut )
            {
                this.BgBacking_TinyButton.clickCallback = null;
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Updates only when the shop is the selected inner screen and this cell holds an ad-reward
        /// item; for any other cell it does nothing. While an ad is playing it shows the spinner
        /// once. Otherwise it refreshes the sold-out overlay and puts the countdown in place of the
        /// sold-out text.
        /// </summary>
        public void Tick()
        {
            InnerScreenShop topScreen = ScreenGame.selectedInnerScreen as InnerScreenShop;

            // For ads, let's update the timer
            if (topScreen != null && this.shopItem != null && this.shopItem as IAPShopAdWatchDef != null)
            {
                if (AdManager.showingAd)
                {
                    if (!Spinner_TinyUIAnim.gameObject.activeInHierarchy)
                    {
                        UIComponents.ShowSpinner(Spinner_TinyUIAnim);
                    }
                }
                else
                {
                    bool isSoldOut = this.shopItem.IsIAPShopItemSoldOut();
                    this.SoldOutContainer_T.gameObject.SetActive(isSoldOut);
                    SoldOut_T.gameObject.SetActive(false);
                    TimeRemaining_T.gameObject.SetActive(true);

                    // The countdown runs to the ad bonus expiry time stored on PlayerManager; the
                    // {TIMESPAN} placeholder in the localized text is replaced with the remaining
                    // time in hours, minutes and seconds.
                    System.TimeSpan ts = ServerManager.GetTimeSpanUntil(PlayerManager.adBonusData.expiresUnixTimestamp);
                    TimeRemaining_UILabel.text = Game.TEXT("ui_iap_ads_ready_in").Replace("{TIMESPAN}", ts.ToHMSTimeLeftString());
                }
            }
        }

        /// <summary>
        /// Layout step for this cell: widget width plus PADDING, so a 200-pixel widget takes 202.
        /// </summary>
        public int Width
        {
            get
            {
                return this.CmpIAPShopItem_UIWidget.width + PADDING;
            }
        }

        /// <summary>
        /// Layout step for this cell: widget height plus PADDING, so a 150-pixel widget takes 152.
        /// </summary>
        public int Height
        {
            get
            {
                return this.CmpIAPShopItem_UIWidget.height + PADDING;
            }
        }

        /// <summary>
        /// Sets the flag shared by every cell in the shop and shows or hides this cell's spinner
        /// with it. The purchase methods return early while the flag is true, so a request started
        /// in one cell blocks taps on all the others until its callback clears it.
        /// </summary>
        void MakingPurchase(bool makingPurchase)
        {
            // hides or shows the spinner
            InnerScreenShop.instance.makingPurchase = makingPurchase;

            if (makingPurchase)
            {
                UIComponents.ShowSpinner(Spinner_TinyUIAnim);
            }
            else
            {
                UIComponents.HideSpinner(Spinner_TinyUIAnim);
            }
        }

        void PurchaseGemBundle()
        {
            // A null gem bundle or a purchase already running ends the method quietly. Success and
            // failure callbacks both only clear the busy state; the gems themselves are not
            // granted here.
            var gemBundle = this.shopItem as IAPShopGemBundleDef;
            if (gemBundle == null || InnerScreenShop.instance.makingPurchase)
            {
                return;
            }

            MakingPurchase(true);

            TinyIAP.PurchaseIdentifier(gemBundle.identifier, () =>
            {
                // event onSuccess
                MakingPurchase(false);
            }, () =>
            {
                // event onFail
                MakingPurchase(false);
            });
        }

        void PurchaseGear()
        {
            var gear = this.shopItem as IAPShopGearInst;
            // Checks run in order: busy or sold out first, then inventory room for one gear piece,
            // then currency. Only the last failure passes PurchaseGear as the retry action.
            if ( gear == null || gear.IsIAPShopItemSoldOut() || InnerScreenShop.instance.makingPurchase )
            {
                return;
            }

            const int gearToAdd = 1;
            if ( !PlayerManager.HasEnoughRoomForNewGear(gearToAdd) )
            {
                UI.ShowNotEnoughGearSpace(gearToAdd);
                return;
            }

            if ( !HasEnoughCurrencyForItem(gear) )
            {
                ShowNotEnoughCurrencyPopupForItem(gear, PurchaseGear);
                return;
            }

            MakingPurchase(true);

            var requestObj = new PurchaseIAPShopGearRequest();
            requestObj.function = "IAPShopService.PurchaseSpecialGear";
            requestObj.gearIndex = gear.index;

            // A regenerated response means the server replaced the gear stock: the new stock is
            // shown and nothing is bought. On success, the server balances replace the local ones,
            // and the new gear is marked new and added. The stock count drops by one and the
            // change is saved, then the shop and inventory redraw and notifications are checked
            // again.
            System.Action<string> successCallback = (string jsonData) =>
            {
                MakingPurchase(false);

                var resp = JsonUtility.FromJson<PurchaseIAPShopGearResponse>(jsonData);

                if ( resp.regenerated )
                {
                    ShowItemsRefreshedPopup();

                    InnerScreenShop.instance.RefreshGearSection(resp.expireUnixTimestamp, resp.gear);
                    return;
                }

                if ( resp.success )
                {
                    PlayerManager.SetGoldAndGemsFromServer(resp.newGoldBalance, resp.newGemBalance, true);
                    resp.newGear.Initialize();
                    resp.newGear.isNew = true;
                    PlayerManager.AddGearInstance(resp.newGear);

                    gear.currentAmount--;
                    Game.SaveLocalDataToDisk();

                    InnerScreenShop.instance.Refresh(resetScroll: false);
                    InnerScreenInventory.instance.RefreshUI(recreateItemList: true);
                    ScreenGame.instance.CheckForNewNotifications();

                    ShowSuccessfulPurchasePopup();
                }
            };

            ServerManager.SendRequest(requestObj, successCallback);
        }

        void PurchaseChest()
        {
            var chest = this.shopItem as IAPShopChestInst;
            if ( chest == null || chest.IsIAPShopItemSoldOut() || InnerScreenShop.instance.makingPurchase )
            {
                return;
            }

            // Rarity is read before the request so the metric in the callback can use it.
            Rarity chestRarity = chest.GetIAPShopRarity();

            // A free slot skips the currency check; a paid chest the player cannot afford shows
            // the shortfall popup with PurchaseChest as its retry.
            if ( !chest.IsFreeSlot && !HasEnoughCurrencyForItem(chest) )
            {
                ShowNotEnoughCurrencyPopupForItem(chest, PurchaseChest);
                return;
            }

            MakingPurchase(true);

            var requestObj = new PurchaseIAPShopChestRequest();
            requestObj.function = "IAPShopService.PurchaseChest";
            requestObj.chestIndex = chest.index;
            System.Action<string> receiveCallback = (string jsonData) =>
            {
                PurchaseIAPShopChestResponse resp = JsonUtility.FromJson<PurchaseIAPShopChestResponse>(jsonData);

                MakingPurchase(false);

                // A regenerated response brings new chest stock, including the free chest, and the
                // section is rebuilt from it instead of granting anything.
                if ( resp.regenerated )
                {
                    ShowItemsRefreshedPopup();

                    InnerScreenShop.instance.RefreshChestSection(resp.expireUnixTimestamp, resp.freeChest, resp.chests);
                    return;
                }
                if ( resp.success )
                {
                    RewardData rewards = resp.rewards;

                    // Rewards play with the chest's own opening animation; the callback runs when
                    // reward handling finishes.
                    UITinyAnimClip clipOverride = ChestDef.GetChestOpenClip(chest.ChestDef);
                    Game.HandleRewards(rewards, null, null,
                        () =>
                        {
                            // After a free chest only, the rate-us popup appears when the player
                            // never chose "never", asked to be reminded later, and the reminder
                            // time has passed. A stored time of 0 never qualifies.
                            if ( chest.IsFreeSlot &&
                                (Game.localDataInstance.neverRateUs == false
                                && Game.localDataInstance.laterSet
                                && ServerManager.CurrentUnixTime >= Game.localDataInstance.rateUsLaterUnixTimestamp
                                && Game.localDataInstance.rateUsLaterUnixTimestamp > 0) )
                            {
                                UI.ShowPopup(UISubType.PopupRateUs);
                            }
                        }, clipOverride: clipOverride);
                    chest.currentAmount--;
                    Game.SaveLocalDataToDisk();

                    // Refresh will also redraw the callback() onto this cell, but since no info changed, we should be fine
                    InnerScreenShop.instance.Refresh(resetScroll: false);
                    InnerScreenInventory.instance.RefreshUI(recreateItemList: true);
                    ScreenGame.instance.CheckForNewNotifications();

                    // Free and paid chests are reported under different metric types; only paid
                    // chests send their rarity.
                    if ( chest.IsFreeSlot )
                    {
                        MetricManager.SubmitRewardsGiven(MetricType.IAPFreeChestGot, resp.rewards);
                    }
                    else
                    {
                        MetricManager.SubmitRewardsGiven(MetricType.IAPChestBought, "Rarity", chestRarity, resp.rewards);
                    }
                }
            };
            ServerManager.SendRequest(requestObj, receiveCallback);
        }

        void PurchaseItem()
        {
            // A null item, a sold-out item or a purchase already running ends the method quietly;
            // an unaffordable item shows the shortfall popup with PurchaseItem as its retry.
            var item = this.shopItem as IAPShopItemInst;
            if ( item == null || item.IsIAPShopItemSoldOut() || InnerScreenShop.instance.makingPurchase )
            {
                return;
            }

            if ( !HasEnoughCurrencyForItem(item) )
            {
                ShowNotEnoughCurrencyPopupForItem(item, PurchaseItem);
                return;
            }

            MakingPurchase(true);

            var requestObj = new PurchaseIAPShopItemRequest();
            requestObj.function = "IAPShopService.PurchaseItem";
            requestObj.itemIndex = item.index;
            System.Action<string> receiveCallback = (string jsonData) =>
            {
                MakingPurchase(false);

                PurchaseIAPShopItemResponse resp = JsonUtility.FromJson<PurchaseIAPShopItemResponse>(jsonData);

                // A regenerated response replaces the item stock and grants nothing.
                if ( resp.regenerated )
                {
                    ShowItemsRefreshedPopup();

                    InnerScreenShop.instance.RefreshItemSection(resp.expireUnixTimestamp, resp.items);
                    return;
                }
                if ( resp.success )
                {
                    // On success the stock count drops by one before the redraw, so the cell can
                    // show sold out. The purchase metric is sent before the rewards are handled,
                    // and potions also send their own metric.
                    item.currentAmount--;

                    // Refresh will also redraw the callback() onto this cell, but since no info changed, we should be fine
                    InnerScreenShop.instance.Refresh(resetScroll: false);

                    MetricManager.SubmitIAPItemPurchase(MetricType.IAPItemPurchase, item.ItemDef, resp.rewardData);
                    Game.HandleRewards(resp.rewardData);

                    if ( item.ItemDef.subtype == ItemSubtype.Potion )
                    {
                        MetricManager.Submit(MetricType.IapBoughtPotions);
                    }
                }
            };
            ServerManager.SendRequest(requestObj, receiveCallback);
        }

        void PurchaseGoldItem()
        {
            var goldItem = this.shopItem as IAPShopGoldItemDef;
            if ( goldItem == null || InnerScreenShop.instance.makingPurchase )
            {
                return;
            }

            // Unlike the other purchase paths, no retry action is given, so the gold popup cannot
            // repeat this purchase by itself.
            if ( !HasEnoughCurrencyForItem(goldItem) )
            {
                ShowNotEnoughCurrencyPopupForItem(goldItem, null);
                return;
            }

            MakingPurchase(true);

            var requestObj = new PurchaseGoldItemRequest();
            requestObj.function = "IAPShopService.PurchaseGoldItem";
            requestObj.goldItemId = goldItem.id;
            System.Action<string> successCallback = (string jsonData) =>
            {
                MakingPurchase(false);
                PurchaseGoldItemResponse resp = JsonUtility.FromJson<PurchaseGoldItemResponse>(jsonData);
                // This callback has no regenerated branch: on success the rewards are handled and
                // the shop redraws.
                if ( resp.success )
                {
                    Game.HandleRewards(resp.rewardData);
                    InnerScreenShop.instance.Refresh(resetScroll: false);

                    // Track purchase.
                    switch ( goldItem.id )
                    {
                    case 0:
                        MetricManager.SubmitConvertGold("Small");
                        break;
                    case 1:
                        MetricManager.SubmitConvertGold("Medium");
                        break;
                    case 2:
                        MetricManager.SubmitConvertGold("Large");
                        break;
                    }
                }
            };
            ServerManager.SendRequest(requestObj, successCallback);
        }

        void PurchaseGoldIAPItem()
        {
            var goldItem = this.shopItem as IAPShopGoldItemDef;
            // Also returns when the item has no store identifier; SetContent routes only gold
            // items with an identifier here.
            if ( goldItem == null || InnerScreenShop.instance.makingPurchase || string.IsNullOrEmpty(goldItem.identifier) )
            {
                return;
            }

            MakingPurchase(true);

            TinyIAP.PurchaseIdentifier(goldItem.identifier, () =>
            {
                // event onSuccess
                MakingPurchase(false);
            }, () =>
            {
                // event onFail
                MakingPurchase(false);
            });
        }

		/// <summary>
		/// Opens the link first, then marks the shop busy and reports the follow to the server for
		/// the given platform; the reply goes to FollowOnSocialMediaBonusResponse.
		/// </summary>
		public void FollowOnSocialMediaBonus(SocialMediaPlatform socialMediaPlatform, string url)
		{
		    Application.OpenURL(url);
			
			MakingPurchase(true);
			
			var requestObj = new SocialMediaFollowRewardRequest();
			requestObj.function = "IAPShopService.FollowedOnSocialMedia";
			requestObj.socialMediaPlatform = socialMediaPlatform;
			ServerManager.SendRequest(requestObj, FollowOnSocialMediaBonusResponse);
		}
		
		/// <summary>
		/// Clears the busy state whatever the reply says; the changes below happen only on success.
		/// </summary>
		public void FollowOnSocialMediaBonusResponse(string jsonData)
		{
			MakingPurchase(false);
			
			var resp = JsonUtility.FromJson<SocialMediaFollowRewardResponse>(jsonData);
			if ( resp.success )
			{
				// Add the platform to the local data.
				List<SocialMediaData> newData = new List<SocialMediaData>(PlayerManager.socialMediaData);
				// The platform recorded comes from the response, not from the request.
				// PlayerManager gets a new array that is one element longer, not an edited copy of
				// the old one.
				newData.Add(new SocialMediaData() { platform = resp.socialMediaPlatform });
				PlayerManager.socialMediaData = newData.ToArray();
				
                Game.HandleRewards(resp.rewardData);

				InnerScreenShop innerScreenShop = InnerScreenShop.instance;
				// Once every platform is followed, the social media section is removed and the
				// sections are laid out again before the redraw.
				if ( PlayerManager.FollowedAllSocialMedia() )
				{
					innerScreenShop.RemoveSocialMediaSection();
					innerScreenShop.LayoutSections();
				}
				InnerScreenShop.instance.Refresh(resetScroll: false);
			}
		}

        /// <summary>
        /// Called only after a rewarded video reported success. It sends the bonus id to the server
        /// with the shop marked busy.
        /// </summary>
        public void WatchedAdForReward(int bonusId)
        {
            MakingPurchase(true);

            var requestObj = new AdWatchRewardRequest();
            requestObj.function = "IAPShopService.AdWatchedForBonus";
            requestObj.adBonusId = bonusId;
            ServerManager.SendRequest(requestObj, (string jsonData) =>
            {
                MakingPurchase(false);
                // Tick runs as soon as the busy state is cleared, so the cell redraws its ad state
                // before the response is handled.
                Tick();

                var resp = JsonUtility.FromJson<AdWatchRewardResponse>(jsonData);
                if (resp.success)
                {
                    // The new ad bonus data replaces the old data, including the expiry time that
                    // Tick counts down to.
                    PlayerManager.adBonusData = resp.adBonusData;
                    Game.HandleRewards(resp.rewardData);
                    InnerScreenShop.instance.Refresh(resetScroll: false);
                }
            });
        }

        /// <summary>
        /// Plain OK dialog shown after a successful gear purchase.
        /// </summary>
        void ShowSuccessfulPurchasePopup()
        {
            UI.ShowConfirmation(new OkRequest()
            {
                title = LocalizationManager.GetText("ui_purchase_success_title"),
                body = LocalizationManager.GetText("ui_purchase_success_body"),
                yesText = LocalizationManager.GetText("ui_common_okay"),
            });
        }

        /// <summary>
        /// OK dialog shown whenever a purchase reply says the stock was regenerated instead of
        /// sold.
        /// </summary>
        void ShowItemsRefreshedPopup()
        {
            UI.ShowConfirmation(new OkRequest()
            {
                title = LocalizationManager.GetText("ui_iap_items_refreshed_title"),
                body = LocalizationManager.GetText("ui_iap_items_refreshed_body"),
                yesText = LocalizationManager.GetText("ui_common_okay"),
            });
        }

        #region purchase with local currency methods
        /// <summary>
        /// Compares the item's cost with the player's balance for its currency: for example, a cost
        /// of 50 gold with 49 gold returns false, and 50 returns true. Any currency other than gems
        /// or gold is not checked and always counts as enough.
        /// </summary>
        bool HasEnoughCurrencyForItem(IIAPShopItem item)
        {
            CurrencyType typeCurrency = item.GetIAPShopCurrencyType();
            int costInCurrency = item.GetIAPShopCost();

            if (typeCurrency == CurrencyType.Gem && PlayerManager.Gems < costInCurrency)
            {
                return false;
            }
            if (typeCurrency == CurrencyType.Gold && PlayerManager.Gold < costInCurrency)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gems lead straight to the gem popup. Gold leads to the gold popup, which gets the cost,
        /// the retry action (null is allowed) and the gem popup as its next step. Other currencies
        /// show nothing.
        /// </summary>
        void ShowNotEnoughCurrencyPopupForItem(IIAPShopItem item, System.Action retryGoldPurchaseCallback)
        {
            CurrencyType typeCurrency = item.GetIAPShopCurrencyType();
            int costInCurrency = item.GetIAPShopCost();

            if (typeCurrency == CurrencyType.Gem)
            {
                ShowNotEnoughGemsPopup();
            }
            else if (typeCurrency == CurrencyType.Gold)
            {
                UI.ShowNotEnoughGoldPopup(CMP_NAME, costInCurrency, retryGoldPurchaseCallback,
                    ShowNotEnoughGemsPopup, null);
            }
        }

        /// <summary>
        /// Confirming this dialog scrolls the shop to the gem bundles.
        /// </summary>
        void ShowNotEnoughGemsPopup()
        {
            var request = new ConfirmRequest()
            {
                title = LocalizationManager.GetText("ui_not_enough_gems_iap_popup_title"),
                body = LocalizationManager.GetText("ui_not_enough_gems_iap_popup_body"),
                confirmCallBack = ScrollToGemBundles,
            };
            UI.ShowConfirmation(request);
        }

        void ScrollToGemBundles()
        {
            InnerScreenShop.instance.ScrollToGemBundles();
        }
        #endregion
    }
}
