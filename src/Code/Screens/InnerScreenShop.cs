/*
 * Shop screen that builds and lays out its sections. Awake binds child components by name, hides
 * the waiting spinner and asks the server for all shop data. The callback turns a successful reply
 * into one section per category. Every section lives in _allSections, which LayoutSections sorts
 * by display order and stacks vertically inside the scroll panel. Tick, Refresh and
 * LocalizationChanged pass down to every section. Init, run later, filters special gear for the
 * current class, rebuilds bundles, lays out again, refreshes and reports chest metrics. Scroll
 * helpers stop section centering and then center the shop on one section.
 */
using System.Linq;
using UnityEngine;
using CALNEVEL;
using System.Collections.Generic;

public class InnerScreenShop : UIInnerScreen {
    /// <summary>
    /// All of these references are filled in Awake from the component lookup and are not
    /// serialized, so they are null before Awake runs.
    /// </summary>
    [System.NonSerialized] public BoxCollider2D ScrollPanel_BoxCollider2D;
    [System.NonSerialized] public BoxCollider2D BGDim_BoxCollider2D;
    [System.NonSerialized] public InnerScreenShop InnerScreenShop_InnerScreenShop;
    [System.NonSerialized] public TinyLabel WaitingLabel_TinyLabel;
    [System.NonSerialized] public TinyUIAnim WaitingSpinner_TinyUIAnim;
    [System.NonSerialized] public Transform InnerScreenShop_T;
    [System.NonSerialized] public Transform ShopScroll_T;
    [System.NonSerialized] public Transform ScrollPanel_T;
    [System.NonSerialized] public Transform WaitingContainer_T;
    [System.NonSerialized] public Transform BGDim_T;
    [System.NonSerialized] public Transform PaperBG_T;
    [System.NonSerialized] public Transform WaitingLabel_T;
    [System.NonSerialized] public Transform WaitingSpinner_T;
    [System.NonSerialized] public UIDragScrollView ScrollPanel_UIDragScrollView;
    [System.NonSerialized] public UILabel WaitingLabel_UILabel;
    [System.NonSerialized] public UIPanel ShopScroll_UIPanel;
    [System.NonSerialized] public UIPanel WaitingContainer_UIPanel;
    [System.NonSerialized] public UIScrollView ShopScroll_UIScrollView;
    [System.NonSerialized] public UISprite BGDim_UISprite;
    [System.NonSerialized] public UISprite PaperBG_UISprite;
    [System.NonSerialized] public UISprite WaitingSpinner_UISprite;
    [System.NonSerialized] public UIWidget InnerScreenShop_UIWidget;
    [System.NonSerialized] public UIWidget ScrollPanel_UIWidget;

    /// <summary>
    /// Points at the most recently awakened shop screen.
    /// </summary>
    public static InnerScreenShop instance;

    /// <summary>
    /// Holds every spawned section. LayoutSections reorders it, and the bundle and social-media
    /// code remove their entries before destroying the sections.
    /// </summary>
    private List<CmpIAPShopSection> _allSections = new List<CmpIAPShopSection>();
    private CmpIAPShopSection _bundleSection;
    private CmpIAPShopSection _gearSection;
    private CmpIAPShopSection _specialGearSection;
    private CmpIAPShopSection _chestSection;
    private CmpIAPShopSection _itemSection;
    private CmpIAPShopSection _goldItemSection;
    private CmpIAPShopSection _blessingSection;
    private CmpIAPShopSection _gemBundleSection;
    private CmpIAPShopSection _socialMediaSection;
    public CmpIAPShopSection expansionSection;

    /// <summary>
    /// Set only after a successful server reply; Awake sends the request only while it is false.
    /// </summary>
    private bool _fetchedAllData;

    public bool makingPurchase;

    /// <summary>
    /// The special gear for all classes from the last reply; RefreshSpecialGearToShow narrows it to
    /// the current class.
    /// </summary>
    [System.NonSerialized] public IAPShopGearInst[] totalSpecialGear;

    void Awake() {
        Dictionary<string, Component> components;
        // Collects the components once so each SetField call can pick its entry by key.
        InstaFinderUtils.DicAll(gameObject, out components);
        ScrollPanel_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenShop", "ScrollPanel_BoxCollider2D", components);
        BGDim_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenShop", "BGDim_BoxCollider2D", components);
        InnerScreenShop_InnerScreenShop = InstaFinderUtils.SetField<InnerScreenShop>("InnerScreenShop", "InnerScreenShop_InnerScreenShop", components);
        WaitingLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenShop", "WaitingLabel_TinyLabel", components);
        WaitingSpinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenShop", "WaitingSpinner_TinyUIAnim", components);
        InnerScreenShop_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "InnerScreenShop_T", components);
        ShopScroll_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "ShopScroll_T", components);
        ScrollPanel_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "ScrollPanel_T", components);
        WaitingContainer_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "WaitingContainer_T", components);
        BGDim_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "BGDim_T", components);
        PaperBG_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "PaperBG_T", components);
        WaitingLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "WaitingLabel_T", components);
        WaitingSpinner_T = InstaFinderUtils.SetField<Transform>("InnerScreenShop", "WaitingSpinner_T", components);
        ScrollPanel_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenShop", "ScrollPanel_UIDragScrollView", components);
        WaitingLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenShop", "WaitingLabel_UILabel", components);
        ShopScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenShop", "ShopScroll_UIPanel", components);
        WaitingContainer_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenShop", "WaitingContainer_UIPanel", components);
        ShopScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenShop", "ShopScroll_UIScrollView", components);
        BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenShop", "BGDim_UISprite", components);
        PaperBG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenShop", "PaperBG_UISprite", components);
        WaitingSpinner_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenShop", "WaitingSpinner_UISprite", components);
        InnerScreenShop_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenShop", "InnerScreenShop_UIWidget", components);
        ScrollPanel_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenShop", "ScrollPanel_UIWidget", components);

        // The static instance is set before the request goes out, so it already exists when the
        // reply arrives.
        instance = this;
        ShowWaitingContainer(false);
		
        if (!_fetchedAllData) {
            GetAllIAPShopDataRequest r = new GetAllIAPShopDataRequest();
            r.function = "IAPShopService.GetAllIAPShopData";
            ServerManager.SendRequest(r, OnGetAllIAPShopDataCallback);
        }
    }

    private void OnGetAllIAPShopDataCallback(string jsonData) {
        var response = JsonUtility.FromJson<GetAllIAPShopDataResponse>(jsonData);
        // On a failed reply no sections are built, but the scroll panel is still sized and reset
        // below.
        if (response.success) {
            _fetchedAllData = true;

            CreateBundleSection();
            CreateItemSection(response.itemExpireUnixTime, response.items);

            // The special gear section exists only while a special gear time span is active, and
            // its expiry comes from that span, not from the reply.
            var special = DefManager.iapShopData.specialGear;
            var timeSpan = special.timeSpans.GetActiveTimeSpan();
            if (timeSpan != null) {
                var expirationUnixTime = timeSpan.TimeLeftUnix;
                totalSpecialGear = response.specialGear;

                CreateSpecialGearSection(expirationUnixTime);
            }

            CreateChestSection(response.chestExpireUnixTime, response.freeChest, response.chests);
            CreateGemBundleSection(response.adsData);

            CreateGoldItemSection();
            CreateBlessingSection();
            CreateSocialMediaSection();
            CreateExpansionSection();

            // Creation order above does not decide the display order; LayoutSections sorts the
            // sections by their configured order.
            LayoutSections();

            ScreenGame.instance.CheckForNewNotifications();
        }
        // Sizes the scroll viewport to the full UI width and the inner screen height less 40.
        ShopScroll_UIPanel.SetRect(0f, 0f, UI.CurrentSettings.Width, (int)ScreenGame.finalLocalInnerScreenSize.y - 40);
        ShopScroll_UIScrollView.ResetPosition();
    }

    public void LayoutSections() {
        // Sorts by the display order configured for each section type.
        _allSections = _allSections.OrderBy(x => DefManager.GetIAPShopSectionDisplayOrder(x.sectionData.type)).ToList();

        // Layout starts lower on iPhone X.
        int y = UI.IsIphoneX() ? -40 : -30;
        for (int k = 0; k < _allSections.Count; k++) {
            CmpIAPShopSection cmpSection = _allSections[k];
            cmpSection.transform.SetLocalY(y);
            int h = cmpSection.Height;
            cmpSection.CmpIAPShopSection_UIWidget.SetDimensions(cmpSection.CmpIAPShopSection_UIWidget.width, h);
            // Each section moves the cursor down by its height less 10, so neighbours overlap by
            // 10. For heights 200 and 150 starting at -30, the sections sit at -30 and -220, and
            // the cursor ends at -360.
            y -= (h - 10);
        }
        // The panel height is the distance covered, 360 in that example.
        ScrollPanel_UIWidget.SetDimensions(ScrollPanel_UIWidget.width, Mathf.Abs((int)y));
        // The drag collider is made three times the panel height.
        ScrollPanel_BoxCollider2D.size = new Vector2(ScrollPanel_UIWidget.width, ScrollPanel_UIWidget.height * 3);
    }

    void CreateBundleSection() {
        // Without Unity services no bundle section is built, and the layout and scroll are left as
        // they are.
        if (!UnityServices.IsInitialized())
            return;

        if (_bundleSection != null) {
            // Destroy any existing bundles if being re-created.
            int bundleIndex = _allSections.IndexOf(_bundleSection);
            if (bundleIndex != -1)
                _allSections.Remove(_bundleSection);

            _bundleSection.Destroy();
            _bundleSection = null;
        }

        List<IAPShopBundleDef> shopBundles = new List<IAPShopBundleDef>();
        var bundlesDefs = DefManager.GetIAPShopBundles();
        for (int b = 0; b < bundlesDefs.Count; b++) {
            IAPShopBundleDef bundle = bundlesDefs[b];

            // A raid bundle is shown only when it is enabled and is the bundle of the active rush;
            // other bundles need to be enabled and pass CanShow.
            if (bundle.isRaidBundle && !bundle.disabled) {
                // check for Raid Bundle
                RushDef swts = Rushes.ActiveRush();
                if (swts != null && swts.bundleId == bundle.id) {
                    shopBundles.Add(bundle);
                }
            }
            else if(!bundle.isRaidBundle && !bundle.disabled && bundle.CanShow() ){
                shopBundles.Add(bundle);
            }
        }

        if (shopBundles.Count > 0) {
            // Raid bundles come first, because false sorts before true on the negated flag;
            // visibilityOrder decides within each group.
            shopBundles = shopBundles
                .OrderBy(b=> !b.isRaidBundle)
                .ThenBy(b => b.visibilityOrder)
                .ToList();

            // The new section is appended unpositioned; Init and the data callback call
            // LayoutSections afterwards.
            _bundleSection = this.CreateSection("ui_iap_section_bundles",
                IAPShopSectionType.Bundles,
                null,
                false,
                -1,
                shopBundles
            );
        }
        else {
            // With no bundles there is no section, so the remaining sections are stacked again to
            // close the gap.
            LayoutSections();
        }

        ShopScroll_UIScrollView.RestrictWithinBounds(true);
        ShopScroll_UIScrollView.ResetPosition();
    }

    public CmpIAPShopItem GetFreeChestItem() {
        CmpIAPShopItem result = null;
        // Reads _chestSection directly, so it needs the chest section to exist; returns the first
        // free-slot chest component, or null if there is none.
        for (int i = 0; i < _chestSection.shopItemComponents.Count; i++) {
            CmpIAPShopItem comp = _chestSection.shopItemComponents[i];
            IAPShopChestInst chestItem = comp.shopItem as IAPShopChestInst;
            if (chestItem != null && chestItem.IsFreeSlot) {
                result = comp;
                break;
            }
        }
        return result;
    }

    public void RefreshGearSection(int expireUnixTimestamp, IAPShopGearInst[] gear) { }

    void CreateGearSection(int expireUnixTimestamp, IAPShopGearInst[] gear) { }

    public void RefreshChestSection(int expireUnixTimestamp, IAPShopChestInst freeChest, IAPShopChestInst[] chests) {
        _chestSection.SetChestSectionData(expireUnixTimestamp, freeChest, chests);
    }

    public void RefreshBundles() {
        CreateBundleSection();
    }

    void CreateChestSection(int expireUnixTimestamp, IAPShopChestInst freeChest, IAPShopChestInst[] chests) {
        // Created empty with refresh enabled and the chest expiry; the chest data is filled in by
        // the refresh call next.
        _chestSection = this.CreateSection("ui_iap_section_chests", IAPShopSectionType.Chests, null, true, expireUnixTimestamp, null, "ui_iap_section_chests_toptext");
        RefreshChestSection(expireUnixTimestamp, freeChest, chests);
    }

    public void RefreshItemSection(int expireUnixTimestamp, IAPShopItemInst[] items) {
        _itemSection.SetItemSectionData(expireUnixTimestamp, items);
    }

    void CreateItemSection(int expireUnixTimestamp, IAPShopItemInst[] items) {
        // Built the same way as the chest section: an empty, refreshable section with an expiry,
        // filled in right after.
        _itemSection = this.CreateSection("ui_iap_section_potions",
            IAPShopSectionType.Items,
            null,
            true,
            expireUnixTimestamp,
            null,
            "ui_iap_section_potions_toptext"
        );
        RefreshItemSection(expireUnixTimestamp, items);
    }

    void CreateGoldItemSection() {
        // Gold offers come from the defs rather than the server reply, so the section never
        // refreshes or expires.
        _goldItemSection = this.CreateSection("ui_iap_section_gold",
            IAPShopSectionType.GoldBundles,
            DefManager.GetIAPShopGoldItems().Cast<IIAPShopItem>().ToList()
        , false, -1, null, "ui_iap_section_gold_toptext"
        );
    }

    void CreateBlessingSection() {
        _blessingSection = this.CreateSection("ui_iap_section_blessings",
            IAPShopSectionType.Blessings,
            DefManager.GetIAPShopBlessings().Cast<IIAPShopItem>().ToList(),
            false, -1, null, "ui_iap_section_blessings_toptext"
        );
    }

    void CreateSpecialGearSection(int expireUnixTimestamp) {
        // The only section created with canExpire set. It starts without gear, which
        // RefreshSpecialGearToShow supplies.
        _specialGearSection = this.CreateSection("ui_iap_section_special_gear", IAPShopSectionType.SpecialGear, null, false, expireUnixTimestamp,
            null, "ui_iap_section_special_gear_toptext", true);
    }

    void CreateGemBundleSection(AdBonusData adBonusData) {
        // Skipped without Unity services, leaving _gemBundleSection null, which
        // RefreshGemBundleSection and the scroll helpers check.
        if (!UnityServices.IsInitialized())
            return;

        _gemBundleSection = this.CreateSection("ui_iap_section_gems", IAPShopSectionType.GemBundles, null, true, adBonusData.expiresUnixTimestamp,
            null, "ui_iap_section_gems_toptext");

        RefreshGemBundleSection(adBonusData);
    }

    public void RefreshGemBundleSection(AdBonusData adBonusData) {
        if (_gemBundleSection != null) {
            _gemBundleSection.SetGemBundleSectionData(adBonusData);
        }
    }

    void CreateSocialMediaSection() {
        // Built only while the player has not followed every social channel; RefreshSocialSection
        // needs this section to exist.
        if (!PlayerManager.FollowedAllSocialMedia()) {
            _socialMediaSection = this.CreateSection("ui_iap_section_daily_bonus", IAPShopSectionType.SocialMedia, null, false, -1,
                null, "ui_iap_section_daily_bonus_toptext");
            RefreshSocialSection();
        }
    }

    void CreateExpansionSection() {
        expansionSection = this.CreateSection("ui_iap_section_expansions", IAPShopSectionType.Expansions, null, false, -1,
            null, "ui_iap_section_expansions_toptext");
        RefreshExpansionSection();
    }

    public void RefreshSocialSection() {
        _socialMediaSection.SetSocialMediaSectionData();
    }

    public void RefreshExpansionSection() {
        expansionSection.SetExpansionData();
        // Hidden when the expansion data leaves it with no items.
        expansionSection.gameObject.SetActive(expansionSection.sectionData.shopItems.Count > 0);
    }

    public void RemoveSocialMediaSection() {
        if (_socialMediaSection != null) {
            int socialMediaIndex = _allSections.IndexOf(_socialMediaSection);
            if (socialMediaIndex != -1)
                _allSections.RemoveAt(socialMediaIndex);

            _socialMediaSection.Destroy();
            _socialMediaSection = null;
        }
    }

    /// <summary>
    /// Every section is made here. It packs the arguments into section data, with the tokens used
    /// as localization keys and isRefreshing starting false, then spawns the component under the
    /// scroll panel and registers it in _allSections.
    /// </summary>
    CmpIAPShopSection CreateSection(string titleToken, IAPShopSectionType sectionType, List<IIAPShopItem> shopItems,
        bool canShopItemsRefresh, int shopItemsExpireUnixTimestamp, List<IAPShopBundleDef> specialBundles, string topMessageToken = "",
        bool canExpire = false) {
        // item section that needs to be created
        IAPShopSectionData itemSectionData = new IAPShopSectionData();
        itemSectionData.titleToken = titleToken;
        itemSectionData.type = sectionType;
        itemSectionData.topMessageToken = topMessageToken;
        itemSectionData.canExpire = canExpire;
        itemSectionData.canRefresh = canShopItemsRefresh;
        itemSectionData.expireUnixTime = shopItemsExpireUnixTimestamp;
        itemSectionData.isRefreshing = false;
        itemSectionData.shopItems = shopItems;
        itemSectionData.specialBundles = specialBundles;

        CmpIAPShopSection comp = CmpIAPShopSection.Spawn(ScrollPanel_T);
        comp.SetSectionData(itemSectionData);
        _allSections.Add(comp);
        return comp;
    }

    public override void LocalizationChanged(LocalizedLanguage newLanguage) {
        base.LocalizationChanged(newLanguage);
        for (int j = 0; j < _allSections.Count; j++) {
            CmpIAPShopSection cmpSection = _allSections[j];
            cmpSection.LocalizationChanged(newLanguage);
        }
    }

    public override void Init() {
        base.Init();

        var special = DefManager.iapShopData.specialGear;
        // Filters special gear only when a time span is active and the server sent special gear.
        if (special.timeSpans.IsActive && totalSpecialGear != null && totalSpecialGear.Length > 0) {
            RefreshSpecialGearToShow();
        }
        // Bundles are rebuilt on every Init, so bundle availability is checked again each time.
        CreateBundleSection();

        LayoutSections();
        Refresh();

        initialized = true;

        if (_chestSection != null) {
            // Submits a metric for each chest currently listed in the chest section.
            TT_ListExtension.RunFuncOnAll(_chestSection.sectionData.shopItems, item => {
                if (item is IAPShopChestInst chestItem) {
                    MetricManager.SubmitIAPChestShown(chestItem);
                }
            });
        }
    }

    public void RefreshSpecialGearToShow() {
        var special = DefManager.iapShopData.specialGear;
        var timeSpan = special.timeSpans.GetActiveTimeSpan();
        if (timeSpan != null) {
            var expirationUnixTime = timeSpan.TimeLeftUnix;
            // Keeps the gear whose class matches the player's current class.
            var classSpecificGear = totalSpecialGear.Where(x=> x.classDefId == PlayerManager.CurrentCharacterClass).ToArray();
            _specialGearSection.SetGearSectionData(expirationUnixTime, classSpecificGear);
        }
    }

    public override bool CheckForNewNotifications() {
        // The shop reports a notification exactly when a free chest can be claimed.
        var result = IsFreeChestReady();
        return result;
    }

    public bool IsFreeChestReady() {
        bool result = false;
        if (_chestSection != null && _chestSection.sectionData != null && _chestSection.sectionData.shopItems != null) {
            for (int k = 0; k < _chestSection.sectionData.shopItems.Count; k++) {
                IIAPShopItem item = _chestSection.sectionData.shopItems[k];
                if (item is IAPShopChestInst) {
                    IAPShopChestInst chest = item as IAPShopChestInst;
                    // A free chest counts only with at least one left.
                    if (chest.IsFreeSlot && chest.currentAmount >= 1) {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    public void StopAllScrolling() {
        // Turns off centering on the gem, chest, gold, blessing and item sections before a
        // ScrollTo helper centers on one section.
        if (_gemBundleSection != null) {
            _gemBundleSection.CenterObj_UICenterOnChild.enabled = false;
        }
        if (_chestSection != null) {
            _chestSection.CenterObj_UICenterOnChild.enabled = false;
        }
        if (_goldItemSection != null) {
            _goldItemSection.CenterObj_UICenterOnChild.enabled = false;
        }
        if (_blessingSection != null) {
            _blessingSection.CenterObj_UICenterOnChild.enabled = false;
        }
        if (_itemSection != null) {
            _itemSection.CenterObj_UICenterOnChild.enabled = false;
        }
    }

    public void ScrollToGemBundles() {
        StopAllScrolling();
        if (_gemBundleSection != null) {
            _gemBundleSection.CenterOnSection();
        }
    }

    public void ScrollToChests() {
        StopAllScrolling();
        if (_chestSection != null) {
            _chestSection.CenterOnSection();
        }
    }

    public void ScrollToGoldSection() {
        StopAllScrolling();
        if (_goldItemSection != null) {
            _goldItemSection.CenterOnSection();
        }
    }

    public void ScrollToExpansionsSection() {
        StopAllScrolling();
        if (expansionSection != null) {
            expansionSection.CenterOnSection();
        }
    }

    public void ScrollToBlessingSection() {
        StopAllScrolling();
        if (_blessingSection != null) {
            _blessingSection.CenterOnSection();
        }
    }

    public void ScrollToItemsSection() {
        StopAllScrolling();
        if (_itemSection != null) {
            _itemSection.CenterOnSection();
        }
    }
    
    public int GetNextFreeChestTimeInSeconds() {
        int secondsUntilFreeChest = -1;
        if (_chestSection != null && _chestSection.sectionData != null) {
            // Counts down to the chest section's expiry, and is -1 when there is no chest section.
            secondsUntilFreeChest = ServerManager.GetSecondsUntil(_chestSection.sectionData.expireUnixTime);
        }
        return secondsUntilFreeChest;
    }

    public override void Tick(float dt) {
        base.Tick(dt);
        for (int k = 0; k < _allSections.Count; k++) {
            CmpIAPShopSection cmpSection = _allSections[k];
            cmpSection.Tick(dt);
        }
    }

    public void Refresh(bool recreateBundles = false, bool resetScroll = true) {
        // Bundles are rebuilt first so that the new bundle section is refreshed in the loop too.
        if (recreateBundles) {
            CreateBundleSection();
        }

        for (int k = 0; k < _allSections.Count; k++) {
            CmpIAPShopSection cmpSection = _allSections[k];
            cmpSection.Refresh();
        }
        if (resetScroll) {
            ShopScroll_UIScrollView.ResetPosition();
        }
    }

    public void ShowWaitingContainer(bool show) {
        WaitingContainer_T.gameObject.SetActive(show);
        if (show) {
            UIComponents.ShowSpinner(WaitingSpinner_TinyUIAnim);
        }
        else {
            UIComponents.HideSpinner(WaitingSpinner_TinyUIAnim);
        }
    }
}
