/*
 * A pooled UI component draws one shop section, either as a three-column grid of item tiles or as
 * a paged carousel of bundle cards. Spawn takes an instance, resolves child references only on
 * first use and resets it. The owner then calls SetSectionData, which builds items or bundles from
 * the model. The Set*SectionData methods rebuild the tile list from server arrays or definitions.
 * Tick must run every frame: it forwards to the children, rewrites the countdown label and, when a
 * refreshable section has expired, sends one server request whose reply goes back into the
 * matching Set*SectionData. The Set*SectionData methods, Refresh and HasFooter read sectionData
 * without a null check, so SetSectionData has to come first after Spawn.
 */
using UnityEngine;
using CALNEVEL.Utils;
using CALNEVEL;
using System.Collections.Generic;
using System;
using System.Linq;

namespace CALNEVEL
{
    public class CmpIAPShopSection : TinyCmp
    {
        /// <summary>
        /// Instafind sets this to true, and Spawn checks it so that a reused pooled instance skips
        /// the lookup and keeps its captured spring strength.
        /// </summary>
        [System.NonSerialized]
        public bool instafound;
        [System.NonSerialized]
        public TinyLabel TitleLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel Message_TinyLabel;
        [System.NonSerialized]
        public TinyLabel RefreshTimeLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel BundlePageCount_TinyLabel;
        [System.NonSerialized]
        public TinyUIAnim LoadingSpinner_TinyUIAnim;
        [System.NonSerialized]
        public Transform CmpIAPShopSection_T;
        [System.NonSerialized]
        public Transform CenterObj_T;
        [System.NonSerialized]
        public Transform CenterObjChild_T;
        [System.NonSerialized]
        public Transform TitleSection_T;
        [System.NonSerialized]
        public Transform Filigree_T;
        [System.NonSerialized]
        public Transform Filigree2_T;
        [System.NonSerialized]
        public Transform TitleBg_T;
        [System.NonSerialized]
        public Transform TitleLabel_T;
        [System.NonSerialized]
        public Transform ItemsSection_T;
        [System.NonSerialized]
        public Transform ItemSectionBg_T;
        [System.NonSerialized]
        public Transform Message_T;
        [System.NonSerialized]
        public Transform LoadingSpinner_T;
        [System.NonSerialized]
        public Transform ItemsContainer_T;
        [System.NonSerialized]
        public Transform RefreshTimeLabel_T;
        [System.NonSerialized]
        public Transform BundlesSection_T;
        [System.NonSerialized]
        public Transform BundleListSection_T;
        [System.NonSerialized]
        public Transform BundleMiniSelectionGrid_T;
        [System.NonSerialized]
        public Transform BundlePageCount_T;
        [System.NonSerialized]
        public Transform BundleListScroll_T;
        [System.NonSerialized]
        public Transform BundleListPageGrid_T;
        [System.NonSerialized]
        public UICenterOnChild CenterObj_UICenterOnChild;
        [System.NonSerialized]
        public UICenterOnChild BundleListPageGrid_UICenterOnChild;
        [System.NonSerialized]
        public UIDragScrollView BundleListPageGrid_UIDragScrollView;
        [System.NonSerialized]
        public UIGrid BundleMiniSelectionGrid_UIGrid;
        [System.NonSerialized]
        public UIGrid BundleListPageGrid_UIGrid;
        [System.NonSerialized]
        public UILabel TitleLabel_UILabel;
        [System.NonSerialized]
        public UILabel Message_UILabel;
        [System.NonSerialized]
        public UILabel RefreshTimeLabel_UILabel;
        [System.NonSerialized]
        public UILabel BundlePageCount_UILabel;
        [System.NonSerialized]
        public UIPanel BundleListScroll_UIPanel;
        [System.NonSerialized]
        public UIScrollView BundleListScroll_UIScrollView;
        [System.NonSerialized]
        public UISprite Filigree_UISprite;
        [System.NonSerialized]
        public UISprite Filigree2_UISprite;
        [System.NonSerialized]
        public UISprite TitleBg_UISprite;
        [System.NonSerialized]
        public UISprite ItemSectionBg_UISprite;
        [System.NonSerialized]
        public UISprite LoadingSpinner_UISprite;
        [System.NonSerialized]
        public UIWidget CmpIAPShopSection_UIWidget;
        [System.NonSerialized]
        public UIWidget CenterObj_UIWidget;
        [System.NonSerialized]
        public UIWidget ItemsSection_UIWidget;
        [System.NonSerialized]
        public UIWidget ItemsContainer_UIWidget;
        [System.NonSerialized]
        public UIWidget BundlesSection_UIWidget;
        [System.NonSerialized]
        public UIWidget BundleListSection_UIWidget;
        /// <summary>
        /// Builds one dictionary of this object's components with InstaFinderUtils.DicAll, then
        /// fills each reference field by a key string that is the same as the field's own name.
        /// </summary>
        private void Instafind() {
            Dictionary<string,Component> cmd_comps_p;InstaFinderUtils.DicAll(gameObject, out cmd_comps_p);
            instafound = true;
            TitleLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "TitleLabel_TinyLabel", cmd_comps_p);
            Message_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Message_TinyLabel", cmd_comps_p);
            RefreshTimeLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "RefreshTimeLabel_TinyLabel", cmd_comps_p);
            BundlePageCount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "BundlePageCount_TinyLabel", cmd_comps_p);
            LoadingSpinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "LoadingSpinner_TinyUIAnim", cmd_comps_p);
            CmpIAPShopSection_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpIAPShopSection_T", cmd_comps_p);
            CenterObj_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CenterObj_T", cmd_comps_p);
            CenterObjChild_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CenterObjChild_T", cmd_comps_p);
            TitleSection_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TitleSection_T", cmd_comps_p);
            Filigree_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Filigree_T", cmd_comps_p);
            Filigree2_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Filigree2_T", cmd_comps_p);
            TitleBg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TitleBg_T", cmd_comps_p);
            TitleLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TitleLabel_T", cmd_comps_p);
            ItemsSection_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemsSection_T", cmd_comps_p);
            ItemSectionBg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemSectionBg_T", cmd_comps_p);
            Message_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Message_T", cmd_comps_p);
            LoadingSpinner_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "LoadingSpinner_T", cmd_comps_p);
            ItemsContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemsContainer_T", cmd_comps_p);
            RefreshTimeLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RefreshTimeLabel_T", cmd_comps_p);
            BundlesSection_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BundlesSection_T", cmd_comps_p);
            BundleListSection_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BundleListSection_T", cmd_comps_p);
            BundleMiniSelectionGrid_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BundleMiniSelectionGrid_T", cmd_comps_p);
            BundlePageCount_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BundlePageCount_T", cmd_comps_p);
            BundleListScroll_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BundleListScroll_T", cmd_comps_p);
            BundleListPageGrid_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BundleListPageGrid_T", cmd_comps_p);
            CenterObj_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>(CMP_NAME, "CenterObj_UICenterOnChild", cmd_comps_p);
            BundleListPageGrid_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>(CMP_NAME, "BundleListPageGrid_UICenterOnChild", cmd_comps_p);
            BundleListPageGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "BundleListPageGrid_UIDragScrollView", cmd_comps_p);
            BundleMiniSelectionGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "BundleMiniSelectionGrid_UIGrid", cmd_comps_p);
            BundleListPageGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "BundleListPageGrid_UIGrid", cmd_comps_p);
            TitleLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "TitleLabel_UILabel", cmd_comps_p);
            Message_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Message_UILabel", cmd_comps_p);
            RefreshTimeLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "RefreshTimeLabel_UILabel", cmd_comps_p);
            BundlePageCount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "BundlePageCount_UILabel", cmd_comps_p);
            BundleListScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>(CMP_NAME, "BundleListScroll_UIPanel", cmd_comps_p);
            BundleListScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>(CMP_NAME, "BundleListScroll_UIScrollView", cmd_comps_p);
            Filigree_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Filigree_UISprite", cmd_comps_p);
            Filigree2_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Filigree2_UISprite", cmd_comps_p);
            TitleBg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TitleBg_UISprite", cmd_comps_p);
            ItemSectionBg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemSectionBg_UISprite", cmd_comps_p);
            LoadingSpinner_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "LoadingSpinner_UISprite", cmd_comps_p);
            CmpIAPShopSection_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpIAPShopSection_UIWidget", cmd_comps_p);
            CenterObj_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CenterObj_UIWidget", cmd_comps_p);
            ItemsSection_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "ItemsSection_UIWidget", cmd_comps_p);
            ItemsContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "ItemsContainer_UIWidget", cmd_comps_p);
            BundlesSection_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "BundlesSection_UIWidget", cmd_comps_p);
            BundleListSection_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "BundleListSection_UIWidget", cmd_comps_p);
        }
        /// <summary>
        /// Tiles spawned by SetShopItems, in the same order as the list it was given; Refresh
        /// depends on that order to find the first row.
        /// </summary>
        public List<CmpIAPShopItem> shopItemComponents = new List<CmpIAPShopItem>();

        /// <summary>
        /// Page dots, filled only when there is more than one bundle; OnBundleCenter pairs them
        /// with _bundleComponents by index.
        /// </summary>
        private List<CmpMiniSelection> _bundleMiniSelections = new List<CmpMiniSelection>();
        private List<CmpIAPShopBundle> _bundleComponents = new List<CmpIAPShopBundle>();

        private const string CMP_NAME = "CmpIAPShopSection";
        /// <summary>
        /// One static slot shared by every instance, passed by ref to ObjFromPrefab.
        /// </summary>
        private static GameObject prefab;

        /// <summary>
        /// Spring strength large enough to make centering on a bundle effectively instant;
        /// CenterToBundle sets it, and OnBundleCenter restores _originalSpringStrength.
        /// </summary>
        private const float INSTANT_SPRING_STRENGTH = 100000000;

        /// <summary>
        /// Row size for the first-row and row-start checks; the tile positions in SetShopItems
        /// divide by a literal 3, not by this constant.
        /// </summary>
        public const int ITEMS_PER_ROW = 3;
        /// <summary>
        /// Fixed height that Height adds on top of the items container's height.
        /// </summary>
        private const int CONTAINER_HEADER_FOOTER_HEIGHT = 75;

        /// <summary>
        /// Value that Height returns whenever any bundle card exists, whatever the content.
        /// </summary>
        private const int BUNDLE_SECTION_HEIGHT = 137;
        private const int BUNDLE_SECTION_HEIGHT_NOREFRESH = 120;

        /// <summary>
        /// The prefab's spring strength, read once in Spawn and put back after each instant jump.
        /// </summary>
        private float _originalSpringStrength;

        public IAPShopSectionData sectionData;

        /// <summary>
        /// Height of the last spawned tile; the container is sized as rows times this one value.
        /// </summary>
        private int _cmpItemHeight;


        /// <summary>
        /// Gets an instance from the prefab or pool, resolves references only the first time, then
        /// resets it through Initialize; SetSectionData still has to be called before any content
        /// is filled.
        /// </summary>
        public static CmpIAPShopSection Spawn(Transform parent)
        {
            var cmp = UIComponents.ObjFromPrefab<CmpIAPShopSection>(ref prefab, CMP_NAME, parent);

            if (!cmp.instafound)
            {
                cmp.Instafind();
                // Read only before any CenterToBundle override, so the value saved is the prefab's
                // own strength.
                cmp._originalSpringStrength = cmp.BundleListPageGrid_UICenterOnChild.springStrength;
            }

            cmp.Initialize();

            return cmp;
        }

        /// <summary>
        /// Clears sectionData and hides both sections so that a reused instance shows nothing from
        /// its previous use; the child lists are released in Destroy, not here.
        /// </summary>
        private void Initialize()
        {
            sectionData = null;

            ItemsSection_T.gameObject.SetActive(false);

            BundlesSection_T.gameObject.SetActive(false);

            // Reassigned on every spawn so that page changes reach OnBundleCenter.
            BundleListPageGrid_UICenterOnChild.onCenter = OnBundleCenter;


            // That is just a placeholder thing to get at the center point of the section
            CenterObj_UICenterOnChild.enabled = false;
            // When the centering started by CenterOnSection ends, OnCenterOnFinished disables the
            // component again, so each call centers only once.
            CenterObj_UICenterOnChild.onFinished = OnCenterOnFinished;
        }

        /// <summary>
        /// Releases all tiles, bundle cards and dots, then returns this object to the pool under
        /// CMP_NAME, the same name Spawn loads it by.
        /// </summary>
        public override void Destroy()
        {
            UIComponents.CleanupTinyCmpList(shopItemComponents);
            UIComponents.CleanupTinyCmpList(_bundleComponents);
            UIComponents.CleanupTinyCmpList(_bundleMiniSelections);

            base.Destroy();
            ObjectPooling.Despawn(this, CMP_NAME);
        }

        /// <summary>
        /// After a language switch, reapplies the header and message text and refreshes every
        /// child; this needs sectionData to be set.
        /// </summary>
        public override void LocalizationChanged(LocalizedLanguage newLanguage)
        {
            base.LocalizationChanged(newLanguage);

            Refresh();
        }

        /// <summary>
        /// Jumps the carousel to the given page with no visible spring motion; index must be inside
        /// _bundleComponents.
        /// </summary>
        private void CenterToBundle(int index)
        {
            BundleListPageGrid_UICenterOnChild.springStrength = INSTANT_SPRING_STRENGTH;
            BundleListPageGrid_UICenterOnChild.CenterOn(_bundleComponents[index].transform);
        }

        /// <summary>
        /// Carousel callback: selects the matching dot and writes a 1-based page label, so the
        /// third of five bundles shows "3/5". This is skipped for a single bundle or when dot and
        /// card counts differ. The original spring strength is restored in every case, which ends
        /// any instant jump.
        /// </summary>
        private void OnBundleCenter(GameObject centeredBundle)
        {
            if (_bundleComponents.Count > 1)
            {
                if (_bundleMiniSelections.Count == _bundleComponents.Count)
                {
                    for (int i = 0; i < _bundleComponents.Count; i++)
                    {
                        var bundleComponent = _bundleComponents[i];
                        var isCentered = bundleComponent.gameObject == centeredBundle;
                        _bundleMiniSelections[i].SetSelected(isCentered);

                        if (isCentered)
                        {
                            BundlePageCount_UILabel.text = (i + 1) + "/" + _bundleComponents.Count;
                        }
                    }

                    BundleMiniSelectionGrid_UIGrid.Reposition();
                }
            }

            BundleListPageGrid_UICenterOnChild.springStrength = _originalSpringStrength;
        }

        /// <summary>
        /// Copies the server array, lets each entry prepare its shop data, sorts it, and passes the
        /// result to SetShopItems, which calls IAPShopInitialize on each entry again. The model's
        /// expiry is updated first, so sectionData must already be set.
        /// </summary>
        public void SetGearSectionData(int expireUnixTimestap, IAPShopGearInst[] gear)
        {
            sectionData.expireUnixTime = expireUnixTimestap;

            List<IAPShopGearInst> shopGear = new List<IAPShopGearInst>(gear);

            for (int i = 0; i < shopGear.Count; i++)
            {
                shopGear[i].IAPShopInitialize();
            }

            // The sort is by currency enum value, then by cost, so entries with the same currency
            // stay together with the cheapest first; for example, costs 50 and 20 in one currency
            // end up as 20, 50.
            shopGear = shopGear.OrderBy(g => g.currencyType)
                                    .ThenBy(g => g.cost)
                                    .ToList();

            SetShopItems(shopGear.Cast<IIAPShopItem>().ToList());
        }

        /// <summary>
        /// Works the same way as gear, but sorts by the chest definition's currency and ChestCost,
        /// then puts freeChest first.
        /// </summary>
        public void SetChestSectionData(int expireUnixTimestap, IAPShopChestInst freeChest,
                                        IAPShopChestInst[] chests)
        {
            sectionData.expireUnixTime = expireUnixTimestap;


            List<IAPShopChestInst> shopChests = new List<IAPShopChestInst>(chests);

            for (int i = 0; i < shopChests.Count; i++)
            {
                shopChests[i].IAPShopInitialize();
            }

            shopChests = shopChests.OrderBy(c => c.ChestDef.currencyType)
                                    .ThenBy(c => c.ChestCost)
                                    .ToList();

            // Inserted after sorting so the free chest always stays the first tile, whatever its
            // cost.
            shopChests.Insert(0, freeChest);

            SetShopItems(shopChests.Cast<IIAPShopItem>().ToList());
        }

        /// <summary>
        /// Works the same way as gear, ordered by the item definition's currency and then
        /// TotalCost.
        /// </summary>
        public void SetItemSectionData(int expireUnixTimestamp, IAPShopItemInst[] items)
        {
            sectionData.expireUnixTime = expireUnixTimestamp;

            List<IAPShopItemInst> shopItems = new List<IAPShopItemInst>(items);

            for (int i = 0; i < shopItems.Count; i++)
            {
                shopItems[i].IAPShopInitialize();
            }

            shopItems = shopItems.OrderBy(i => i.ItemDef.currencyType)
                                    .ThenBy(i => i.TotalCost)
                                    .ToList();

            SetShopItems(shopItems.Cast<IIAPShopItem>().ToList());
        }

        /// <summary>
        /// Stores the ad bonus data on PlayerManager and takes the expiry from it. The list it
        /// builds has one weighted random ad-watch bonus first, followed by every enabled gem
        /// bundle.
        /// </summary>
        public void SetGemBundleSectionData(AdBonusData adBonusData)
        {
            PlayerManager.adBonusData = adBonusData;
            sectionData.expireUnixTime = adBonusData.expiresUnixTimestamp;

            List<IIAPShopItem> shopItems = new List<IIAPShopItem>();

            // Weights are copied in definition order, so the index returned by Utils.Array.Weights
            // points back into adWatchBonuses.
            int[] weights = new int[DefManager.iapShopData.adWatchBonuses.Length];
            for (int i = 0; i < weights.Length; i++)
            {
                IAPShopAdWatchDef retVal = DefManager.iapShopData.adWatchBonuses[i];
                weights[i] = retVal.weight;
            }

            // A new draw happens on every call, so each refresh can show a different bonus.
            int diceResult = Utils.Array.Weights(weights);

            IAPShopAdWatchDef adWatchBonus = DefManager.iapShopData.adWatchBonuses[diceResult];

            shopItems.Add(adWatchBonus);


            List<IAPShopGemBundleDef> gemBundles = DefManager.GetEnabledIAPShopGemBundles();

            for (int i = 0; i < gemBundles.Count; i++)
            {
                IAPShopGemBundleDef gemBundle = gemBundles[i];

                shopItems.Add(gemBundle);
            }

            SetShopItems(shopItems);
        }

        /// <summary>
        /// Shows the daily bonus definitions as they are and leaves the expiry in the model
        /// unchanged.
        /// </summary>
        public void SetSocialMediaSectionData()
        {
            SetShopItems(DefManager.GetIAPDailyBonuses());
        }

        /// <summary>
        /// Changes the shared expansion definitions in DefManager on every call, preparing each one
        /// and tagging it with its key item type before GetIAPExpansions collects them.
        /// </summary>
        public void SetExpansionData()
        {
            DefManager.iapShopData.goldExpansionDefs.RunFuncOnAll(x => { x.IAPShopInitialize(); x.iapType = IAPShopKeyItemType.WalletExpansion; });
            DefManager.iapShopData.invExpansionDefs.RunFuncOnAll(x => { x.IAPShopInitialize(); x.iapType = IAPShopKeyItemType.InventoryExpansion; });

            List<IIAPShopItem> iapExpansions = DefManager.GetIAPExpansions();

            SetShopItems(iapExpansions);
        }

        /// <summary>
        /// This updates the shop item components, showing new game info
        /// </summary>
        public void SetShopItems (List<IIAPShopItem> shopItems)
        {
            sectionData.shopItems = shopItems;

            TitleSection_T.gameObject.SetActive(true);

            ItemsSection_T.gameObject.SetActive(true);

            // True if any item in the section is on sale; the flag is passed to every tile, not
            // only to the tiles on sale.
            var activeSaleInSection = false;

            shopItems.RunFuncOnAll(x =>
            {
                if (x.IsOnSale())
                {
                    activeSaleInSection = true;
                }
            });

            // Old tiles are released before new ones are spawned into the same container.
            UIComponents.CleanupTinyCmpList(shopItemComponents);

            // Extra downward shift for sale banners; it grows by half a banner height for each row
            // after the first that has an item on sale.
            int saleBannerOffsetY = 0;

            for (int i = 0; i < shopItems.Count; i++)
            {
                var shopItemDef = shopItems[i];

                shopItemDef.IAPShopInitialize();

                CmpIAPShopItem cmp = CmpIAPShopItem.Spawn(ItemsContainer_T);
                cmp.SetContent(shopItemDef, activeSaleInSection);
                shopItemComponents.Add(cmp);

                // HACK for hiding/showing first row message
                if (i < ITEMS_PER_ROW)
                {
                    // In the first row, a sale clears the top message and adds no offset.
                    if (shopItemDef.IsOnSale())
                    {
                        Message_UILabel.text = string.Empty;
                    }
                }
                else if (i % ITEMS_PER_ROW == 0)
                {
                    // Runs only at the first tile of each later row and scans that whole row,
                    // stopping at the end of the list; one sale adds the offset once. For example,
                    // with 7 items and a sale at index 4, the check at i=3 adds half a banner
                    // height, and tiles 3 onward move down.
                    for (int z = i; z < i + ITEMS_PER_ROW && z < shopItems.Count; z++)
                    {
                        var rowItem = shopItems[z];

                        if (rowItem.IsOnSale())
                        {
                            saleBannerOffsetY += cmp.SaleBannerSprite_UISprite.height / 2;
                            break;
                        }
                    }
                }

                // For i=4 this gives row 1 and column 1, so x is one tile width and y is one tile
                // height plus the banner offset; y is negated because rows go downward.
                int row = i / 3;
                int col = i % 3;

                int xx = col * cmp.Width;
                int yy = row * cmp.Height + saleBannerOffsetY;

                _cmpItemHeight = cmp.Height;

                cmp.transform.SetLocalXY(xx, -yy);
            }

            // Rows are rounded up, so 7 items give 3 rows. The container height becomes rows times
            // tile height plus the banner offset, and Height reads it from there; with no items,
            // the height is 0.
            var expandY = Mathf.CeilToInt(shopItems.Count / 3.0f);

            ItemsContainer_UIWidget.SetDimensions(ItemsContainer_UIWidget.width, (expandY * _cmpItemHeight) + saleBannerOffsetY);

            var containerScreenCenter = (Vector2)ItemsContainer_T.localPosition;

            containerScreenCenter.x += ItemsContainer_UIWidget.width / 2f;
            containerScreenCenter.y -= ItemsContainer_UIWidget.height / 2f;

            // Hides the spinner object once the tiles are in place.
            LoadingSpinner_T.gameObject.SetActive(false);

            // Puts the centering anchor at half of Height, which already includes the new
            // container height, so CenterOnSection targets the middle of the section.
            CenterObj_T.SetLocalY(-Height / 2f);
        }

        /// <summary>
        /// Hides the title and spawns one card per definition into the page grid, adding them to
        /// _bundleComponents. Dots are added only for more than one bundle, and then the carousel
        /// jumps to page 0.
        /// </summary>
        public void SetBundlesData(List<IAPShopBundleDef> visibileBundles)
        {
            TitleSection_T.gameObject.SetActive(false);

            BundlesSection_T.gameObject.SetActive(true);

            for (int i = 0; i < visibileBundles.Count; i++)
            {
                var bundleDef = visibileBundles[i];

                CmpIAPShopBundle bundleCmp = CmpIAPShopBundle.Spawn(BundleListPageGrid_T);
                bundleCmp.SetData(bundleDef);

                _bundleComponents.Add(bundleCmp);
            }

            BundleListPageGrid_UIGrid.Reposition();

            if (visibileBundles.Count > 1)
            {
                CmpMiniSelection.Populate(_bundleMiniSelections,
                                            BundleMiniSelectionGrid_UIGrid,
                                            visibileBundles.Count);
            }

            CenterToBundle(0);
        }

        /// <summary>
        /// Must be called every frame. It ticks every bundle card and tile, rewrites the countdown
        /// label and starts a server refresh when a refreshable section has expired.
        /// </summary>
        public void Tick(float dt)
        {
            for (int i = 0; i < _bundleComponents.Count; i++)
            {
                CmpIAPShopBundle bundle = _bundleComponents[i];

                bundle.Tick(dt);
            }

            for (int i = 0; i < shopItemComponents.Count; i++)
            {
                shopItemComponents[i].Tick();
            }

            if (sectionData != null)
            {
                if (sectionData.canRefresh || sectionData.canExpire)
                {
                    // Time left until expiry; the seconds become negative once the time has
                    // passed.
                    var refreshTime = ServerManager.GetTimeSpanUntil(sectionData.expireUnixTime);

                    double refreshSeconds = refreshTime.TotalSeconds;

                    string refreshMessage = string.Empty;

                    // Gem bundle sections leave the label empty but still reach the auto-refresh
                    // check below. For other sections, an expiry 90 seconds away shows the
                    // expires-in or refreshes-in text with {TIMESPAN} replaced.
                    if (sectionData.type != IAPShopSectionType.GemBundles)
                    {
                        if (refreshSeconds >= 0)
                        {
                            if (sectionData.canExpire)
                            {
                                refreshMessage = LocalizationManager.GetText("ui_iap_stock_expires_in").Replace("{TIMESPAN}", refreshTime.ToHMSTimeLeftString());
                            }
                            else // can refresh
                            {
                                refreshMessage = LocalizationManager.GetText("ui_iap_stock_refreshes_in").Replace("{TIMESPAN}", refreshTime.ToHMSTimeLeftString());
                            }
                        }
                        else
                        {
                            // An expirable section that has run out zeroes the shop's special gear
                            // counts and asks the shop to recompute them, and it does this on
                            // every Tick while expired.
                            if (sectionData.canExpire)
                            {
                                refreshMessage = LocalizationManager.GetText("ui_iap_section_expired");

                                if (InnerScreenShop.instance != null && InnerScreenShop.instance.totalSpecialGear != null)
                                {
                                    InnerScreenShop.instance.totalSpecialGear.RunFuncOnAll(x =>
                                    {
                                        x.currentAmount = 0;
                                    });

                                    InnerScreenShop.instance.RefreshSpecialGearToShow();
                                }
                            }
                            else
                            {
                                refreshMessage = LocalizationManager.GetText("ui_iap_section_refreshing");
                            }
                        }
                    }

                    RefreshTimeLabel_UILabel.text = refreshMessage;

                    // Only sections with canRefresh refresh themselves, and only while the shop
                    // screen is selected; isRefreshing blocks new requests until the reply
                    // arrives, so at most one request from this section is pending.
                    if (sectionData.canRefresh && refreshSeconds < 0 && !sectionData.isRefreshing
                    && ScreenGame.selectedInnerScreenType == InnerScreenType.InnerScreenShop)
                    {
                        sectionData.isRefreshing = true;

                        var req = new RefreshIAPShopSectionRequest
                        {
                            function = "IAPShopService.GetIAPSectionData",
                            sectionType = sectionData.type
                        };

                        // The reply is parsed with JsonUtility. On success, the matching
                        // Set*SectionData rebuilds the content with the new expiry. In both
                        // branches isRefreshing is cleared, the spinner is hidden and the
                        // container is shown again.
                        ServerManager.SendRequest(req, jsonData =>
                        {
                            var data = JsonUtility.FromJson<RefreshIAPShopSectionResponse>(jsonData);

                            if (data.success)
                            {
                                sectionData.isRefreshing = false;

                                if (sectionData.type == IAPShopSectionType.Items)
                                {
                                    SetItemSectionData(data.expireUnixTime, data.items);
                                }
                                else if (sectionData.type == IAPShopSectionType.Gear)
                                {
                                    SetGearSectionData(data.expireUnixTime, data.gear);
                                }
                                else if (sectionData.type == IAPShopSectionType.Chests)
                                {
                                    SetChestSectionData(data.expireUnixTime, data.freeChest, data.chests);
                                }
                                else if (sectionData.type == IAPShopSectionType.GemBundles)
                                {
                                    SetGemBundleSectionData(data.adsData);
                                }

                                UIComponents.HideSpinner(LoadingSpinner_TinyUIAnim);

                                ItemsContainer_T.gameObject.SetActive(true);
                            }
                            else
                            {
                                sectionData.isRefreshing = false;

                                UIComponents.HideSpinner(LoadingSpinner_TinyUIAnim);

                                ItemsContainer_T.gameObject.SetActive(true);
                            }
                        });

                        // Runs right after the send, hiding the tiles and showing the spinner
                        // while the reply is pending.
                        ItemsContainer_T.gameObject.SetActive(false);

                        UIComponents.ShowSpinner(LoadingSpinner_TinyUIAnim);
                    }
                }
                else
                {
                    RefreshTimeLabel_UILabel.text = string.Empty;
                }
            }
            else
            {
                RefreshTimeLabel_UILabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Reapplies the localized header and message, refreshes every tile and bundle card, and
        /// clears the message again when a first-row tile is on sale, as SetShopItems does.
        /// </summary>
        public void Refresh()
        {
            RefreshHeaderAndFooterText();

            for (int i = 0; i < shopItemComponents.Count; i++)
            {
                var shopItem = shopItemComponents[i];
                shopItem.Refresh();

                if (i < ITEMS_PER_ROW)
                {
                    if (shopItem.shopItem.IsOnSale())
                    {
                        Message_UILabel.text = string.Empty;
                    }
                }
            }

            for (int i = 0; i < _bundleComponents.Count; i++)
            {
                var bundleComponent = _bundleComponents[i];
                bundleComponent.Refresh();
            }
        }

        /// <summary>
        /// Looks up both tokens through Game.TEXT; sectionData must be set.
        /// </summary>
        private void RefreshHeaderAndFooterText()
        {
            TitleLabel_UILabel.text = Game.TEXT(sectionData.titleToken);
            Message_UILabel.text = Game.TEXT(sectionData.topMessageToken);
        }

        /// <summary>
        /// Entry point after Spawn. It stores the model and sets the background's bottom anchor to
        /// -24 with a footer or -9 without. It then shows items if shopItems is set, otherwise
        /// bundles if specialBundles is set, and otherwise neither.
        /// </summary>
        public void SetSectionData(IAPShopSectionData sectionData)
        {
            this.sectionData = sectionData;

            ItemSectionBg_UISprite.bottomAnchor.absolute = HasFooter ? -24 : -9;

            RefreshHeaderAndFooterText();

            ItemsSection_T.gameObject.SetActive(false);

            BundlesSection_T.gameObject.SetActive(false);

            if (this.sectionData.shopItems != null)
            {
                SetShopItems(this.sectionData.shopItems);
            }
            else if (this.sectionData.specialBundles != null)
            {
                SetBundlesData(this.sectionData.specialBundles);
                BundleListPageGrid_UIGrid.Reposition();
            }

            // Overwrites any clearing that SetShopItems did for a first-row sale, so right after
            // this call the message always comes from the token; a later Refresh clears it again.
            Message_UILabel.text = Game.TEXT(sectionData.topMessageToken);
        }

        /// <summary>
        /// Turns the centering component on; OnCenterOnFinished turns it off when it is done.
        /// </summary>
        public void CenterOnSection()
        {
            CenterObj_UICenterOnChild.enabled = true;
        }

        private void OnCenterOnFinished()
        {
            CenterObj_UICenterOnChild.enabled = false;
        }

        /// <summary>
        /// Bundle sections return the fixed BUNDLE_SECTION_HEIGHT. Item sections return
        /// CONTAINER_HEADER_FOOTER_HEIGHT plus the container height, minus 15 without a footer, so
        /// a 400-high container gives 475 with a footer and 460 without.
        /// </summary>
        public int Height
        {
            get
            {
                // The filigree content is static and max height...
                if (_bundleComponents.Count > 0)
                {
                    return BUNDLE_SECTION_HEIGHT;
                }
                else
                {
                    int footerHeight = HasFooter ? 0 : -15;

                    return CONTAINER_HEADER_FOOTER_HEIGHT + ItemsContainer_UIWidget.height + footerHeight;
                }
            }
        }

        /// <summary>
        /// True when the section has an expiry other than -1 and is not a gem bundle section.
        /// </summary>
        public bool HasFooter
        {
            get
            {
                return sectionData.expireUnixTime != -1 && sectionData.type != IAPShopSectionType.GemBundles;
            }
        }
    }
}
