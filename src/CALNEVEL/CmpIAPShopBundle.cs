/*
 * Shows one purchasable bundle in the shop as a pooled UI component and starts its in-app
 * purchase. Spawn takes an instance from the cached prefab, runs the component lookup in Instafind
 * if that instance has not had it yet, and wires the purchase button. SetData must be called next:
 * it stores the bundle that Refresh, Tick and the click handler all read, fills the labels,
 * rebuilds the reward slots and sets the time label. A click goes through PurchaseBundle, whose
 * success and failure callbacks both ask the shop screen to refresh its bundles.
 */
using System;
using System.Collections.Generic;
using PRIDALIN;
using CALNEVEL;
using UnityEngine;

namespace CALNEVEL
{
public class CmpIAPShopBundle : TinyCmp
//------------------------------------------------------------
// INSTAFIND
//------------------------------------------------------------
{
	/// <summary>
	/// Shared by every instance and passed by ref to UIComponents.ObjFromPrefab, so that helper can
	/// fill and reuse it across spawns.
	/// </summary>
	static GameObject prefab;
	/// <summary>
	/// Set once Instafind has run on this object, so that Spawn skips the lookup when the same
	/// object comes back later.
	/// </summary>
	[NonSerialized] public bool instafound                         ;	
	/// <summary>
	/// Used in Spawn and Destroy, and as the owner name in every SetField call, so these three
	/// places stay tied to the same key.
	/// </summary>
	const string CMP_NAME 					= "CmpIAPShopBundle";

	[NonSerialized] public Transform CmpIAPShopBundle_T;
	[NonSerialized] public Transform Bg_T;
	[NonSerialized] public Transform Image_T;
	[NonSerialized] public Transform PurchaseLimitLabel_T;
	[NonSerialized] public Transform Description_T;
	[NonSerialized] public Transform TimeLimitLabel_T;
	[NonSerialized] public Transform PurchaseButton_LBL_T;
	[NonSerialized] public Transform PurchaseButton_T;
	[NonSerialized] public Transform Contents_T;
	[NonSerialized] public Transform GoldContainer_T;
	[NonSerialized] public Transform GoldContainer_LBL_T;
	[NonSerialized] public Transform GoldIcon_T;
	[NonSerialized] public Transform GemContainer_T;
	[NonSerialized] public Transform GemContainer_LBL_T;
	[NonSerialized] public Transform GemIcon_T;
	[NonSerialized] public Transform ItemGrid_T;
	[NonSerialized] public Transform Name_T;
	[NonSerialized] public Transform ValueContainer_T;
	[NonSerialized] public Transform ValueBG_T;
	[NonSerialized] public Transform ValueContainer_LBL_T;
	[NonSerialized] public Transform ValueTextContainer_LBL_T;
	[NonSerialized] public Transform Flash_T;

	[NonSerialized] public BoxCollider2D Bg_BoxCollider2D;
	[NonSerialized] public BoxCollider2D PurchaseButton_BoxCollider2D;

	[NonSerialized] public UIDragScrollView Bg_UIDragScrollView;
	[NonSerialized] public UIDragScrollView PurchaseButton_UIDragScrollView;
	
	[NonSerialized] public UILabel PurchaseLimitLabel_UILabel;
	[NonSerialized] public UILabel Description_UILabel;
	[NonSerialized] public UILabel TimeLimitLabel_UILabel;
	[NonSerialized] public UILabel PurchaseButton_LBL_UILabel;
	[NonSerialized] public UILabel GoldContainer_LBL_UILabel;
	[NonSerialized] public UILabel GemContainer_LBL_UILabel;
	[NonSerialized] public UILabel Name_UILabel;
	[NonSerialized] public UILabel ValueContainer_LBL_UILabel;
	[NonSerialized] public UILabel ValueTextContainer_LBL_UILabel;

	[NonSerialized] public UISprite Bg_UISprite;
	[NonSerialized] public UISprite Image_UISprite;
	[NonSerialized] public UISprite PurchaseButton_UISprite;
	[NonSerialized] public UISprite GoldIcon_UISprite;
	[NonSerialized] public UISprite GemIcon_UISprite;
	[NonSerialized] public UISprite ValueBG_UISprite;
	[NonSerialized] public UISprite Flash_UISprite;

	[NonSerialized] public TweenAlpha Flash_TweenAlpha;

	[NonSerialized] public UIGrid ItemGrid_UIGrid;

	[NonSerialized] public UIWidget CmpIAPShopBundle_UIWidget;
	[NonSerialized] public UIWidget Contents_UIWidget;
	[NonSerialized] public UIWidget GoldContainer_UIWidget;
	[NonSerialized] public UIWidget GemContainer_UIWidget;
	[NonSerialized] public UIWidget ValueContainer_UIWidget;


	[NonSerialized] public TinyButton PurchaseButton_TinyButton;
	[NonSerialized] public TinyLabel PurchaseLimitLabel_TinyLabel;
	[NonSerialized] public TinyLabel Description_TinyLabel;
	[NonSerialized] public TinyLabel TimeLimitLabel_TinyLabel;
	[NonSerialized] public TinyLabel PurchaseButton_LBL_TinyLabel;
	[NonSerialized] public TinyLabel GoldContainer_LBL_TinyLabel;
	[NonSerialized] public TinyLabel GemContainer_LBL_TinyLabel;
	[NonSerialized] public TinyLabel Name_TinyLabel;
	[NonSerialized] public TinyLabel ValueContainer_LBL_TinyLabel;
	[NonSerialized] public TinyLabel ValueTextContainer_LBL_TinyLabel;

	[NonSerialized] public TinyUIAnim GemIcon_TinyUIAnim;
        
//------------------------------------------------------------ END INSTAFIND
	private IAPShopBundleDef _bundle;
	/// <summary>
	/// Holds the reward slots spawned for the current bundle, so SetData can clean them up before
	/// it builds a new set.
	/// </summary>
	public List<CmpRewardSlot> cmpBundleItems = new List<CmpRewardSlot>();

	/// <summary>
	/// Gathers the components under this object into a dictionary once, then pulls each field out
	/// of it by the string given, so later code reads fields instead of searching the hierarchy.
	/// </summary>
	void Instafind()
	{
		Dictionary<string, Component> dic; 
		InstaFinderUtils.DicAll( gameObject, out dic );
		// Set before the lookups run; any later Spawn of this object skips the whole method.
		instafound = true;

		Bg_BoxCollider2D     = InstaFinderUtils.SetField<BoxCollider2D>    (CMP_NAME,"Bg_BoxCollider2D"    , dic );
		PurchaseButton_BoxCollider2D     = InstaFinderUtils.SetField<BoxCollider2D>    (CMP_NAME,"PurchaseButton_BoxCollider2D"    , dic );
		
		PurchaseButton_TinyButton     = InstaFinderUtils.SetField<TinyButton>    (CMP_NAME,"PurchaseButton_TinyButton"    , dic );
		PurchaseLimitLabel_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"PurchaseLimitLabel_TinyLabel"    , dic );
		Description_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"Description_TinyLabel"    , dic );
		TimeLimitLabel_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"TimeLimitLabel_TinyLabel"    , dic );
		PurchaseButton_LBL_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"PurchaseButton_LBL_TinyLabel"    , dic );
		GoldContainer_LBL_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"GoldContainer_LBL_TinyLabel"    , dic );
		GemContainer_LBL_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"GemContainer_LBL_TinyLabel"    , dic );
		Name_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"Name_TinyLabel"    , dic );
		ValueContainer_LBL_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"ValueContainer_LBL_TinyLabel"    , dic );
		ValueTextContainer_LBL_TinyLabel     = InstaFinderUtils.SetField<TinyLabel>    (CMP_NAME,"ValueTextContainer_LBL_TinyLabel"    , dic );
		GemIcon_TinyUIAnim     = InstaFinderUtils.SetField<TinyUIAnim>    (CMP_NAME,"GemIcon_TinyUIAnim"    , dic );
		
		CmpIAPShopBundle_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"CmpIAPShopBundle_T"    , dic );
		Bg_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"Bg_T"    , dic );
		Image_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"Image_T"    , dic );
		PurchaseLimitLabel_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"PurchaseLimitLabel_T"    , dic );
		Description_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"Description_T"    , dic );
		TimeLimitLabel_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"TimeLimitLabel_T"    , dic );
		PurchaseButton_LBL_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"PurchaseButton_LBL_T"    , dic );
		PurchaseButton_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"PurchaseButton_T"    , dic );
		Contents_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"Contents_T"    , dic );
		GoldContainer_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"GoldContainer_T"    , dic );
		GoldContainer_LBL_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"GoldContainer_LBL_T"    , dic );
		GoldIcon_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"GoldIcon_T"    , dic );
		GemContainer_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"GemContainer_T"    , dic );
		GemContainer_LBL_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"GemContainer_LBL_T"    , dic );
		GemIcon_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"GemIcon_T"    , dic );
		ItemGrid_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"ItemGrid_T"    , dic );
		Name_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"Name_T"    , dic );
		ValueContainer_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"ValueContainer_T"    , dic );
		ValueBG_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"ValueBG_T"    , dic );
		ValueContainer_LBL_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"ValueContainer_LBL_T"    , dic );
		ValueTextContainer_LBL_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"ValueTextContainer_LBL_T"    , dic );
		Flash_T     = InstaFinderUtils.SetField<Transform>    (CMP_NAME,"Flash_T"    , dic );
		Flash_TweenAlpha     = InstaFinderUtils.SetField<TweenAlpha>    (CMP_NAME,"Flash_TweenAlpha"    , dic );

		Bg_UIDragScrollView     = InstaFinderUtils.SetField<UIDragScrollView>    (CMP_NAME,"Bg_UIDragScrollView"    , dic );
		PurchaseButton_UIDragScrollView     = InstaFinderUtils.SetField<UIDragScrollView>    (CMP_NAME,"PurchaseButton_UIDragScrollView"    , dic );
		
		ItemGrid_UIGrid     = InstaFinderUtils.SetField<UIGrid>    (CMP_NAME,"ItemGrid_UIGrid"    , dic );
		
		PurchaseLimitLabel_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"PurchaseLimitLabel_UILabel"    , dic );
		Description_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"Description_UILabel"    , dic );
		TimeLimitLabel_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"TimeLimitLabel_UILabel"    , dic );
		PurchaseButton_LBL_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"PurchaseButton_LBL_UILabel"    , dic );
		GoldContainer_LBL_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"GoldContainer_LBL_UILabel"    , dic );
		GemContainer_LBL_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"GemContainer_LBL_UILabel"    , dic );
		Name_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"Name_UILabel"    , dic );
		ValueContainer_LBL_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"ValueContainer_LBL_UILabel"    , dic );
		ValueTextContainer_LBL_UILabel     = InstaFinderUtils.SetField<UILabel>    (CMP_NAME,"ValueTextContainer_LBL_UILabel"    , dic );

		Bg_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"Bg_UISprite"    , dic );
		Image_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"Image_UISprite"    , dic );
		PurchaseButton_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"PurchaseButton_UISprite"    , dic );
		GoldIcon_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"GoldIcon_UISprite"    , dic );
		GemIcon_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"GemIcon_UISprite"    , dic );
		ValueBG_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"ValueBG_UISprite"    , dic );
		Flash_UISprite     = InstaFinderUtils.SetField<UISprite>    (CMP_NAME,"Flash_UISprite"    , dic );

		CmpIAPShopBundle_UIWidget     = InstaFinderUtils.SetField<UIWidget>    (CMP_NAME,"CmpIAPShopBundle_UIWidget"    , dic );
		Contents_UIWidget     = InstaFinderUtils.SetField<UIWidget>    (CMP_NAME,"Contents_UIWidget"    , dic );
		GoldContainer_UIWidget     = InstaFinderUtils.SetField<UIWidget>    (CMP_NAME,"GoldContainer_UIWidget"    , dic );
		GemContainer_UIWidget     = InstaFinderUtils.SetField<UIWidget>    (CMP_NAME,"GemContainer_UIWidget"    , dic );
		ValueContainer_UIWidget     = InstaFinderUtils.SetField<UIWidget>    (CMP_NAME,"ValueContainer_UIWidget"    , dic );
			
	}

	//------------------------------------------------------------ Spawn
	public static CmpIAPShopBundle Spawn( Transform parent )
	{
		// ObjFromPrefab may return an object that was used before, which is why the instafound
		// check follows.
		CmpIAPShopBundle tCmpIAPShopBundle = UIComponents.ObjFromPrefab<CmpIAPShopBundle>( ref prefab, CMP_NAME, parent  );
		if (!tCmpIAPShopBundle.instafound)
		{
			tCmpIAPShopBundle.Instafind();
		}
		// Runs on every spawn, not only the first; the callback is assigned with "=", so reused
		// objects never collect more than one handler.
		tCmpIAPShopBundle.Initialize();
		return tCmpIAPShopBundle;
	}
	
	private void Initialize()
	{
		PurchaseButton_TinyButton.clickCallback = PurchaseClicked;
	}
    /// <summary>
    /// The base cleanup runs first, then the object is returned under CMP_NAME, the same key Spawn
    /// uses to get it back.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        ObjectPooling.Despawn(this, CMP_NAME);
    }

	/// <summary>
	/// Needs SetData to have been called once, because it passes the stored bundle straight back
	/// in.
	/// </summary>
	public void Refresh()
	{
		// refresh time left and amount left
		SetData(_bundle);
	}
    //------------------------------------------------------------ SetData
    public void SetData(IAPShopBundleDef specialBundle)
    {
		// The bundle must not be null, since its fields are read right away; it is kept for
		// Refresh, Tick and PurchaseClicked.
		_bundle = specialBundle;
        Name_UILabel.text = _bundle.LocalizedName;
        Description_UILabel.text = _bundle.LocalizedDesc;
        Image_UISprite.spriteName = _bundle.iconImage;
        // The price text comes from the store product that matches the bundle identifier, not from
        // the bundle itself.
        PurchaseButton_LBL_UILabel.text = UnityServices.GetProduct(_bundle.identifier).localizedPrice;

        RefreshQuantityLeft();
		
		// The highlight box is hidden when the value text is null or empty, but both labels are
		// still written either way.
		bool hasValue = !string.IsNullOrEmpty(_bundle.highlightTextVal);
		ValueContainer_T.SetActive(hasValue);
		ValueContainer_LBL_UILabel.text = _bundle.highlightTextVal;
		ValueTextContainer_LBL_UILabel.text = Game.TEXT(_bundle.highlightText);

		// With GoldAmount 0 the container is hidden even though its label still gets "0"; the gem
		// container below works the same way.
		GoldContainer_T.SetActive(_bundle.GoldAmount > 0);
		GoldContainer_LBL_UILabel.text = _bundle.GoldAmount.ToCommaString();

		GemContainer_T.SetActive(_bundle.GemAmount > 0);
		GemContainer_LBL_UILabel.text = _bundle.GemAmount.ToCommaString();

        // Clearing the old slots first keeps repeated calls, such as Refresh, from stacking a
        // second set of rewards in the grid.
        UIComponents.CleanupTinyCmpList(cmpBundleItems);
        CreateBundleRewards(_bundle, ItemGrid_T, ItemGrid_UIGrid, cmpBundleItems);
        // Fills the time label right away instead of waiting for the next tick.
        Tick(0f);
    }

    /// <summary>
    /// Static, so other screens can fill their own grid and list from a bundle; spawned slots are
    /// added to the list the caller passes in.
    /// </summary>
    public static void CreateBundleRewards(IAPShopBundleDef bundle, Transform gridTransform, UIGrid itemGrid, List<CmpRewardSlot> rewardComponents)
    {
        for (int i = 0; i < bundle.contents.Length; i++)
        {
            RewardDef rewardDef = bundle.contents[i];

            // for now don't create card rewards, hard to tell what you are getting
            if (rewardDef.rewardType == RewardType.GearDefId || rewardDef.rewardType == RewardType.KeyItem || 
                rewardDef.rewardType == RewardType.Tool || rewardDef.rewardType == RewardType.Item || rewardDef.rewardType == RewardType.Chest)
            {
                // Only the five reward types checked above get a slot; for example, a bundle with
                // three contents where one is some other type ends up with two slots.
                var rewardComponent = CmpRewardSlot.Spawn(gridTransform);
                rewardComponent.SetContent(rewardDef);
                rewardComponents.Add(rewardComponent);
            }
        }
        // Called after all slots are added so the grid lays them out once; with empty contents it
        // still runs on an empty grid.
        itemGrid.Reposition();
    }

	/// <summary>
	/// Builds the "amount left" text from the bundle's purchase limit and the player's recorded
	/// purchase count.
	/// </summary>
	private void RefreshQuantityLeft()
	{
		string quantityString = string.Empty;
        // A purchaseLimit of zero or less means no limit is shown, and the label is cleared.
        if (_bundle != null && _bundle.purchaseLimit > 0)
        {
            int purchaseCount = _bundle.purchaseLimit;
            PurchaseData purchaseData = PlayerManager.GetPurchaseDataForIdentifier(_bundle.identifier);
            if (purchaseData != null)
            {
                // If no purchase record exists the full limit is shown; the difference is shown as
                // is, with no clamp at zero.
                purchaseCount -= purchaseData.purchaseCount;
            }
            quantityString = LocalizationManager.GetText("ui_iap_bundle_amount_left");
            quantityString = quantityString.Replace("{AMOUNT}", purchaseCount.ToString());
            // For example, with a limit of 3 and a record of 1 purchase, {AMOUNT} becomes 2 and
            // {MAX_AMOUNT} becomes 3.
            quantityString = quantityString.Replace("{MAX_AMOUNT}", _bundle.purchaseLimit.ToString());
        }
		PurchaseLimitLabel_UILabel.text = quantityString;
	}

    /// <summary>
    /// Needs SetData to have stored a bundle first, since the bundle is read without a null check;
    /// the label is rewritten on every call.
    /// </summary>
    public void Tick(float dt)
    {
        // time limit string

        string timeValue = string.Empty;
        // A raid bundle takes its end time from the active rush; with no active rush the label
        // stays empty.
        if (_bundle.isRaidBundle)
        {
            // get timespan from raid
            RushDef rush = Rushes.ActiveRush();
            if (rush != null)
            {
                string timeSpan = rush.timeSpan.TimeLeft.ToHMSTimeLeftString();
                timeValue = LocalizationManager.GetText("ui_iap_bundle_ends_in").Replace("{TIMESPAN}", timeSpan);
            }
        }
        else if (_bundle.visibilityData != null && _bundle.visibilityData.visibileUntilUnixTime > 0)
        {
            // get timespan local time
            TimeSpan timeSpan = ServerManager.GetTimeSpanUntil(_bundle.visibilityData.visibileUntilUnixTime);
            // A negative span means the bundle's visibility time has passed, so the label is
            // cleared instead of showing a countdown.
            if (timeSpan.TotalSeconds >= 0)
            {
				timeValue = LocalizationManager.GetText("ui_iap_bundle_ends_in").Replace("{TIMESPAN}", timeSpan.ToHMSTimeLeftString());
            }
            else
            {
                timeValue = string.Empty;
            }
        }

		// Any bundle that is neither a raid bundle nor has a positive end time reaches here with
		// an empty string.
		TimeLimitLabel_UILabel.text = timeValue;
    }

    private void PurchaseClicked()
	{
		// No purchase starts while the shop screen reports one in progress, or before SetData has
		// stored a bundle.
		if (_bundle != null && !InnerScreenShop.instance.makingPurchase)
		{
			PurchaseBundle(_bundle, null);
		}
	}

	/// <summary>
	/// Static, so callers outside this component can buy a bundle and pass their own callback; the
	/// click handler passes null.
	/// </summary>
	public static void PurchaseBundle(IAPShopBundleDef bundle, System.Action callback)
	{
		// The first delegate handles a successful purchase and the second handles a failed one.
		TinyIAP.PurchaseIdentifier(bundle.identifier,
			delegate()
			{
				// Successful purchase callback
				var c = Game.localDataInstance.GetVisibilityDataForBundleId(bundle.id);
				// Only bundles that have local visibility data get their purchase count raised and
				// saved; the shop refresh below runs in both cases.
				if (c != null)
				{
					// if special offer, increase num purchased so that new offer can be picked
					c.numPurchased++;
					Game.SaveLocalDataToDisk();
				}
				// The refresh runs before the caller's callback, so the bundle list is already
				// updated when that callback runs.
				InnerScreenShop.instance.RefreshBundles();
                callback.SafeInvoke();
			}, 
			delegate()
			{
				// Failed purchase callback
				InnerScreenShop.instance.RefreshBundles();
			});
	}
}
}
