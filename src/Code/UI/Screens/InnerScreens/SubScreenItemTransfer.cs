/*
 * Runs the loot transfer sub-screen, where the player moves dropped or rewarded items into their
 * gear inventory. The screen holds two paged slot grids: the found loot (one row per page) and the
 * player inventory (two rows per page). SetContent stores the request, and Init then copies its
 * loot into unclaimedLoot and builds both grids. Taking an item moves it from unclaimedLoot into
 * claimedGear or claimedChests and rebuilds both grids; selling removes it from whichever list
 * holds it. Done sends the claimed ids to the server, and on success the returned instances go
 * into player data, are saved, and the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL;

public class SubScreenItemTransfer : UIBase
{
	/// <summary>
	/// Rows per page of the inventory grid; Awake passes the same value, 2, to the inventory
	/// InvSlotsData and uses it as a background key.
	/// </summary>
	public const int ROWS_PER_PAGE = 2;

	/// <summary>
	/// Paging and selection state for the player inventory grid, created in Awake.
	/// </summary>
	public InvSlotsData invSlotData;

	/// <summary>
	/// Paging and selection state for the found loot grid, created in Awake.
	/// </summary>
	public InvSlotsData foundSlotData;

	/// <summary>
	/// Awake fills this and every other NonSerialized component reference below from one name-keyed
	/// lookup, before any other method uses them.
	/// </summary>
	[NonSerialized] public BoxCollider2D FoundPagesGrid_BoxCollider2D;

	[NonSerialized] public BoxCollider2D Take_BoxCollider2D;

	[NonSerialized] public BoxCollider2D Done_BoxCollider2D;

	[NonSerialized] public BoxCollider2D InvPagesGrid_BoxCollider2D;

	[NonSerialized] public BoxCollider2D InvSell_BoxCollider2D;

	[NonSerialized] public BoxCollider2D InvDetails_BoxCollider2D;

	[NonSerialized] public SubScreenItemTransfer SubScreenItemTransfer_SubScreenItemTransfer;

	[NonSerialized] public TinyButton Take_TinyButton;

	[NonSerialized] public TinyButton Done_TinyButton;

	[NonSerialized] public TinyButton InvSell_TinyButton;

	[NonSerialized] public TinyButton InvDetails_TinyButton;

	[NonSerialized] public TinyLabel FoundTitle_TinyLabel;

	[NonSerialized] public TinyLabel FoundSubtitle_TinyLabel;

	[NonSerialized] public TinyLabel InventoryTitle_TinyLabel;

	[NonSerialized] public TinyLabel InventorySubtitle_TinyLabel;

	[NonSerialized] public TinyLabel Done_LBL_TinyLabel;

	[NonSerialized] public TinyLabel InvPageCount_TinyLabel;

	[NonSerialized] public TinyLabel InvPageCountFound_TinyLabel;

	[NonSerialized] public TinyLabel Lbl_Sell_TinyLabel;

	[NonSerialized] public TinyLabel Lbl_Details_TinyLabel;

	[NonSerialized] public TinyUIAnim InvDetailsBacking_TinyUIAnim;

	[NonSerialized] public Transform SubScreenItemTransfer_T;

	[NonSerialized] public Transform CenterStretch_T;

	[NonSerialized] public Transform LootCollectedContainer_T;

	[NonSerialized] public Transform FoundTitleBG_T;

	[NonSerialized] public Transform FoundTitleBar_T;

	[NonSerialized] public Transform FoundTitle_T;

	[NonSerialized] public Transform FoundSubtitle_T;

	[NonSerialized] public Transform Filligree3_T;

	[NonSerialized] public Transform Filligree4_T;

	[NonSerialized] public Transform FoundScroll_T;

	[NonSerialized] public Transform FoundPagesGrid_T;

	[NonSerialized] public Transform Divider_T;

	[NonSerialized] public Transform DividerSprite_T;

	[NonSerialized] public Transform DividerSpriteFound_T;

	[NonSerialized] public Transform InventoryTitleBG_T;

	[NonSerialized] public Transform InventoryTitle_T;

	[NonSerialized] public Transform InventorySubtitle_T;

	[NonSerialized] public Transform TakeContainer_T;

	[NonSerialized] public Transform Take_T;

	[NonSerialized] public Transform Done_T;

	[NonSerialized] public Transform Done_LBL_T;

	[NonSerialized] public Transform InvBackground1Row_T;

	[NonSerialized] public Transform InvBackground2Rows_T;

	[NonSerialized] public Transform InvScroll_T;

	[NonSerialized] public Transform InvPagesGrid_T;

	[NonSerialized] public Transform InvMiniSelectionGrid_T;

	[NonSerialized] public Transform InvMiniSelectionGridFound_T;

	[NonSerialized] public Transform InvPageCount_T;

	[NonSerialized] public Transform InvPageCountFound_T;

	[NonSerialized] public Transform SellContainer_T;

	[NonSerialized] public Transform InvSell_T;

	[NonSerialized] public Transform Lbl_Sell_T;

	[NonSerialized] public Transform DetailsContainer_T;

	[NonSerialized] public Transform InvDetails_T;

	[NonSerialized] public Transform InvDetailsBacking_T;

	[NonSerialized] public Transform Lbl_Details_T;

	[NonSerialized] public UICenterOnChild FoundPagesGrid_UICenterOnChild;

	[NonSerialized] public UICenterOnChild InvPagesGrid_UICenterOnChild;

	[NonSerialized] public UIDragScrollView FoundPagesGrid_UIDragScrollView;

	[NonSerialized] public UIDragScrollView InvPagesGrid_UIDragScrollView;

	[NonSerialized] public UIGrid FoundPagesGrid_UIGrid;

	[NonSerialized] public UIGrid InvPagesGrid_UIGrid;

	[NonSerialized] public UIGrid InvMiniSelectionGrid_UIGrid;

	[NonSerialized] public UIGrid InvMiniSelectionGridFound_UIGrid;

	[NonSerialized] public UILabel FoundTitle_UILabel;

	[NonSerialized] public UILabel FoundSubtitle_UILabel;

	[NonSerialized] public UILabel InventoryTitle_UILabel;

	[NonSerialized] public UILabel InventorySubtitle_UILabel;

	[NonSerialized] public UILabel Done_LBL_UILabel;

	[NonSerialized] public UILabel InvPageCount_UILabel;

	[NonSerialized] public UILabel InvPageCountFound_UILabel;

	[NonSerialized] public UILabel Lbl_Sell_UILabel;

	[NonSerialized] public UILabel Lbl_Details_UILabel;

	[NonSerialized] public UIPanel SubScreenItemTransfer_UIPanel;

	[NonSerialized] public UIPanel FoundScroll_UIPanel;

	[NonSerialized] public UIPanel Divider_UIPanel;

	[NonSerialized] public UIPanel TakeContainer_UIPanel;

	[NonSerialized] public UIPanel InvScroll_UIPanel;

	[NonSerialized] public UIScrollView FoundScroll_UIScrollView;

	[NonSerialized] public UIScrollView InvScroll_UIScrollView;

	[NonSerialized] public UISprite FoundTitleBG_UISprite;

	[NonSerialized] public UISprite FoundTitleBar_UISprite;

	[NonSerialized] public UISprite Filligree3_UISprite;

	[NonSerialized] public UISprite Filligree4_UISprite;

	[NonSerialized] public UISprite DividerSprite_UISprite;

	[NonSerialized] public UISprite DividerSpriteFound_UISprite;

	[NonSerialized] public UISprite InventoryTitleBG_UISprite;

	[NonSerialized] public UISprite Take_UISprite;

	[NonSerialized] public UISprite Done_UISprite;

	[NonSerialized] public UISprite InvBackground1Row_UISprite;

	[NonSerialized] public UISprite InvBackground2Rows_UISprite;

	[NonSerialized] public UISprite InvSell_UISprite;

	[NonSerialized] public UISprite InvDetails_UISprite;

	[NonSerialized] public UISprite InvDetailsBacking_UISprite;

	[NonSerialized] public UITexture CenterStretch_UITexture;

	[NonSerialized] public UITextureMover CenterStretch_UITextureMover;

	[NonSerialized] public UITinyAnimator Take_UITinyAnimator;

	[NonSerialized] public UIWidget SellContainer_UIWidget;

	[NonSerialized] public UIWidget DetailsContainer_UIWidget;

	[NonSerialized]
	public List<GearInstance> claimedGear = new();

	[NonSerialized]
	public List<ChestInst> claimedChests = new();

	[NonSerialized]
	public List<ILootDrop> unclaimedLoot;

	/// <summary>
	/// Static, so the selection is shared by every instance; Init and the two selection handlers
	/// reset it, and Tick reads it each frame.
	/// </summary>
	public static CmpInventorySlot currentSelectedSlot;

	/// <summary>
	/// True when the current selection came from the found grid; Tick uses it to pick which sell
	/// and details actions apply.
	/// </summary>
	public static bool foundSlotClicked;

	/// <summary>
	/// Rows per page of the found grid, matching the 1 passed to its InvSlotsData in Awake.
	/// </summary>
	public const int FOUND_ROWS_PER_PAGE = 1;

	/// <summary>
	/// Time.time of the last found-slot click, used by OnFoundSelection to detect a double click.
	/// </summary>
	private float _lastLootClickTime;

	/// <summary>
	/// The found item the Take button acts on; null while an inventory slot or an empty found slot
	/// is selected.
	/// </summary>
	private ILootDrop _selectedLoot;

	/// <summary>
	/// Chooses the server call in SendClaimComplete and the sell inventory type in
	/// OnClickCollectedSell.
	/// </summary>
	private LootTransferMode _mode;

	/// <summary>
	/// Loot from the last transfer request; Init copies it, so SetContent must run before Init or
	/// ToList fails on null.
	/// </summary>
	private ILootDrop[] _pendingUnclaimedLoot;

	private Action _closeCallback;

	/// <summary>
	/// Maps a row count (1 or 2) to the background sprite for a page of that height; both grids
	/// receive it.
	/// </summary>
	private readonly Dictionary<int, UISprite> _pageBackgroundsByRowCount = new();

	/// <summary>
	/// Builds the component references, the two grid models and the button and centering hooks,
	/// then hides both background templates.
	/// </summary>
	public void Awake()
	{
		Dictionary<string, Component> dictionary = default(Dictionary<string, Component>);
		// Gathers this object's components into a dictionary that every SetField call below reads
		// by class name and field name.
		InstaFinderUtils.DicAll(gameObject, out dictionary);
		FoundPagesGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenItemTransfer", "FoundPagesGrid_BoxCollider2D", dictionary);
		Take_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenItemTransfer", "Take_BoxCollider2D", dictionary);
		Done_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenItemTransfer", "Done_BoxCollider2D", dictionary);
		InvPagesGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenItemTransfer", "InvPagesGrid_BoxCollider2D", dictionary);
		InvSell_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenItemTransfer", "InvSell_BoxCollider2D", dictionary);
		InvDetails_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenItemTransfer", "InvDetails_BoxCollider2D", dictionary);
		SubScreenItemTransfer_SubScreenItemTransfer = InstaFinderUtils.SetField<SubScreenItemTransfer>("SubScreenItemTransfer", "SubScreenItemTransfer_SubScreenItemTransfer", dictionary);
		Take_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenItemTransfer", "Take_TinyButton", dictionary);
		Done_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenItemTransfer", "Done_TinyButton", dictionary);
		InvSell_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenItemTransfer", "InvSell_TinyButton", dictionary);
		InvDetails_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenItemTransfer", "InvDetails_TinyButton", dictionary);
		FoundTitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "FoundTitle_TinyLabel", dictionary);
		FoundSubtitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "FoundSubtitle_TinyLabel", dictionary);
		InventoryTitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "InventoryTitle_TinyLabel", dictionary);
		InventorySubtitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "InventorySubtitle_TinyLabel", dictionary);
		Done_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "Done_LBL_TinyLabel", dictionary);
		InvPageCount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "InvPageCount_TinyLabel", dictionary);
		InvPageCountFound_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "InvPageCountFound_TinyLabel", dictionary);
		Lbl_Sell_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "Lbl_Sell_TinyLabel", dictionary);
		Lbl_Details_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenItemTransfer", "Lbl_Details_TinyLabel", dictionary);
		InvDetailsBacking_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenItemTransfer", "InvDetailsBacking_TinyUIAnim", dictionary);
		SubScreenItemTransfer_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "SubScreenItemTransfer_T", dictionary);
		CenterStretch_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "CenterStretch_T", dictionary);
		LootCollectedContainer_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "LootCollectedContainer_T", dictionary);
		FoundTitleBG_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "FoundTitleBG_T", dictionary);
		FoundTitleBar_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "FoundTitleBar_T", dictionary);
		FoundTitle_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "FoundTitle_T", dictionary);
		FoundSubtitle_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "FoundSubtitle_T", dictionary);
		Filligree3_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Filligree3_T", dictionary);
		Filligree4_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Filligree4_T", dictionary);
		FoundScroll_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "FoundScroll_T", dictionary);
		FoundPagesGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "FoundPagesGrid_T", dictionary);
		Divider_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Divider_T", dictionary);
		DividerSprite_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "DividerSprite_T", dictionary);
		DividerSpriteFound_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "DividerSpriteFound_T", dictionary);
		InventoryTitleBG_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InventoryTitleBG_T", dictionary);
		InventoryTitle_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InventoryTitle_T", dictionary);
		InventorySubtitle_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InventorySubtitle_T", dictionary);
		TakeContainer_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "TakeContainer_T", dictionary);
		Take_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Take_T", dictionary);
		Done_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Done_T", dictionary);
		Done_LBL_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Done_LBL_T", dictionary);
		InvBackground1Row_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvBackground1Row_T", dictionary);
		InvBackground2Rows_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvBackground2Rows_T", dictionary);
		InvScroll_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvScroll_T", dictionary);
		InvPagesGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvPagesGrid_T", dictionary);
		InvMiniSelectionGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvMiniSelectionGrid_T", dictionary);
		InvMiniSelectionGridFound_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvMiniSelectionGridFound_T", dictionary);
		InvPageCount_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvPageCount_T", dictionary);
		InvPageCountFound_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvPageCountFound_T", dictionary);
		SellContainer_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "SellContainer_T", dictionary);
		InvSell_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvSell_T", dictionary);
		Lbl_Sell_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Lbl_Sell_T", dictionary);
		DetailsContainer_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "DetailsContainer_T", dictionary);
		InvDetails_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvDetails_T", dictionary);
		InvDetailsBacking_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "InvDetailsBacking_T", dictionary);
		Lbl_Details_T = InstaFinderUtils.SetField<Transform>("SubScreenItemTransfer", "Lbl_Details_T", dictionary);
		FoundPagesGrid_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>("SubScreenItemTransfer", "FoundPagesGrid_UICenterOnChild", dictionary);
		InvPagesGrid_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>("SubScreenItemTransfer", "InvPagesGrid_UICenterOnChild", dictionary);
		FoundPagesGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("SubScreenItemTransfer", "FoundPagesGrid_UIDragScrollView", dictionary);
		InvPagesGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("SubScreenItemTransfer", "InvPagesGrid_UIDragScrollView", dictionary);
		FoundPagesGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenItemTransfer", "FoundPagesGrid_UIGrid", dictionary);
		InvPagesGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenItemTransfer", "InvPagesGrid_UIGrid", dictionary);
		InvMiniSelectionGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenItemTransfer", "InvMiniSelectionGrid_UIGrid", dictionary);
		InvMiniSelectionGridFound_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenItemTransfer", "InvMiniSelectionGridFound_UIGrid", dictionary);
		FoundTitle_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "FoundTitle_UILabel", dictionary);
		FoundSubtitle_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "FoundSubtitle_UILabel", dictionary);
		InventoryTitle_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "InventoryTitle_UILabel", dictionary);
		InventorySubtitle_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "InventorySubtitle_UILabel", dictionary);
		Done_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "Done_LBL_UILabel", dictionary);
		InvPageCount_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "InvPageCount_UILabel", dictionary);
		InvPageCountFound_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "InvPageCountFound_UILabel", dictionary);
		Lbl_Sell_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "Lbl_Sell_UILabel", dictionary);
		Lbl_Details_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenItemTransfer", "Lbl_Details_UILabel", dictionary);
		SubScreenItemTransfer_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenItemTransfer", "SubScreenItemTransfer_UIPanel", dictionary);
		FoundScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenItemTransfer", "FoundScroll_UIPanel", dictionary);
		Divider_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenItemTransfer", "Divider_UIPanel", dictionary);
		TakeContainer_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenItemTransfer", "TakeContainer_UIPanel", dictionary);
		InvScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenItemTransfer", "InvScroll_UIPanel", dictionary);
		FoundScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("SubScreenItemTransfer", "FoundScroll_UIScrollView", dictionary);
		InvScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("SubScreenItemTransfer", "InvScroll_UIScrollView", dictionary);
		FoundTitleBG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "FoundTitleBG_UISprite", dictionary);
		FoundTitleBar_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "FoundTitleBar_UISprite", dictionary);
		Filligree3_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "Filligree3_UISprite", dictionary);
		Filligree4_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "Filligree4_UISprite", dictionary);
		DividerSprite_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "DividerSprite_UISprite", dictionary);
		DividerSpriteFound_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "DividerSpriteFound_UISprite", dictionary);
		InventoryTitleBG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "InventoryTitleBG_UISprite", dictionary);
		Take_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "Take_UISprite", dictionary);
		Done_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "Done_UISprite", dictionary);
		InvBackground1Row_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "InvBackground1Row_UISprite", dictionary);
		InvBackground2Rows_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "InvBackground2Rows_UISprite", dictionary);
		InvSell_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "InvSell_UISprite", dictionary);
		InvDetails_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "InvDetails_UISprite", dictionary);
		InvDetailsBacking_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenItemTransfer", "InvDetailsBacking_UISprite", dictionary);
		CenterStretch_UITexture = InstaFinderUtils.SetField<UITexture>("SubScreenItemTransfer", "CenterStretch_UITexture", dictionary);
		CenterStretch_UITextureMover = InstaFinderUtils.SetField<UITextureMover>("SubScreenItemTransfer", "CenterStretch_UITextureMover", dictionary);
		Take_UITinyAnimator = InstaFinderUtils.SetField<UITinyAnimator>("SubScreenItemTransfer", "Take_UITinyAnimator", dictionary);
		SellContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>("SubScreenItemTransfer", "SellContainer_UIWidget", dictionary);
		DetailsContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>("SubScreenItemTransfer", "DetailsContainer_UIWidget", dictionary);
		// The 1 and 2 are the rows per page of each grid. The 5 matches the divisor
		// BuildLootScroll uses for its page count, so a one-row found page holds five items.
		foundSlotData = new InvSlotsData(FoundScroll_UIScrollView, InvPageCountFound_UILabel, FoundPagesGrid_UIGrid, InvMiniSelectionGridFound_UIGrid, FoundPagesGrid_UICenterOnChild, 1, 5, OnFoundSelection);
		invSlotData = new InvSlotsData(InvScroll_UIScrollView, InvPageCount_UILabel, InvPagesGrid_UIGrid, InvMiniSelectionGrid_UIGrid, InvPagesGrid_UICenterOnChild, 2, 5, OnInvSelection);
		// Take starts wired to OnTakeClick, but OnInvSelection and OnFoundSelection clear it and
		// set it again, so it only acts while found loot is selected.
		Take_TinyButton.clickCallback = OnTakeClick;
		Done_TinyButton.clickCallback = OnDoneClick;
		// Each grid's snap-to-page centering reports back to its own InvSlotsData, which keeps
		// page state in step with scrolling.
		InvPagesGrid_UICenterOnChild.onCenter = invSlotData.OnCenterPage;
		FoundPagesGrid_UICenterOnChild.onCenter = foundSlotData.OnCenterPage;
		_pageBackgroundsByRowCount.Add(2, InvBackground2Rows_UISprite);
		_pageBackgroundsByRowCount.Add(1, InvBackground1Row_UISprite);
		// The backgrounds stay hidden because SetInvSlots receives them through the dictionary
		// rather than drawing them in place.
		InvBackground2Rows_T.gameObject.SetActive(false);
		InvBackground1Row_T.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the loot transfer request fields for the next Init; any other request type is ignored
	/// and the earlier values stay.
	/// </summary>
	public override void SetContent(UIRequest request)
	{
		if (request is UILootTransferRequest)
		{
			UILootTransferRequest uILootTransferRequest = request as UILootTransferRequest;
			_mode = uILootTransferRequest.mode;
			_pendingUnclaimedLoot = uILootTransferRequest.lootToTransfer;
			_closeCallback = uILootTransferRequest.closeCallback;
		}
	}

	/// <summary>
	/// Resets all selection and claim state, hides the take, sell and details controls, and
	/// rebuilds both grids from the pending loot.
	/// </summary>
	public override void Init()
	{
		base.Init();
		// The static selection fields outlive a single showing, so they are cleared here before
		// the grids raise any selection.
		foundSlotClicked = false;
		InvSell_T.gameObject.SetActive(true);
		InvDetails_T.gameObject.SetActive(true);
		TakeContainer_UIPanel.alpha = 0f;
		SellContainer_UIWidget.alpha = 0f;
		DetailsContainer_UIWidget.alpha = 0f;
		currentSelectedSlot = null;
		claimedGear.Clear();
		claimedChests.Clear();
		// Starts the session from a copy of the request's loot, so every take or sale changes only
		// this list.
		unclaimedLoot = _pendingUnclaimedLoot.ToList();
		BuildLootScroll();
		SetPlayerGearSlots();
		// Selecting the last inventory item is put off 0.2 seconds instead of being done right
		// after the slots are built.
		Game.DelayedFunction(SelectLastInventoryItem, 0.2f);
	}

	/// <summary>
	/// Fills the found grid with the unclaimed loot that are inventory items, in list order, and
	/// lays it out either in full or as a refresh.
	/// </summary>
	public void BuildLootScroll(bool refresh = false)
	{
		foundSlotData.currentItems = new List<IInventoryItem>();
		for (int i = 0; i < unclaimedLoot.Count; i++)
		{
			// Loot entries that are not IInventoryItem are left out of the grid but stay in
			// unclaimedLoot, so they still count toward the Done confirmation.
			if (unclaimedLoot[i] is IInventoryItem item)
			{
				foundSlotData.currentItems.Add(item);
			}
		}
		// A refresh reuses the existing slot layout and only rebinds data and callbacks; this path
		// is used after takes and sales.
		if (refresh)
		{
			Game.RefreshInvSlotData(foundSlotData, foundSlotData.OnSelection, foundSlotData.OnClickInvDetails);
			return;
		}
		// Page count rounds up at five items per page: 7 items give CeilToInt(1.4) = 2 pages, and
		// 0 items give 0 pages.
		int pages = Mathf.CeilToInt((float)foundSlotData.currentItems.Count / 5f);
		Game.SetInvSlots(foundSlotData, pages, 1, InvSlotsType.Other, null, foundSlotData.OnSelection, _pageBackgroundsByRowCount, foundSlotData.OnClickInvDetails);
	}

	/// <summary>
	/// Shows the player's current gear followed by the claimed gear and then the claimed chests, so
	/// taken items appear in the inventory before the server confirms them.
	/// </summary>
	public void SetPlayerGearSlots(bool refresh = false)
	{
		invSlotData.currentItems = PlayerManager.GetCurrentInventoryGear();
		for (int i = 0; i < claimedGear.Count; i++)
		{
			invSlotData.currentItems.Add(claimedGear[i]);
		}
		for (int j = 0; j < claimedChests.Count; j++)
		{
			invSlotData.currentItems.Add(claimedChests[j]);
		}
		if (refresh)
		{
			Game.RefreshInvSlotData(invSlotData, invSlotData.OnSelection, invSlotData.OnClickInvDetails);
			return;
		}
		// The inventory page count comes from the definitions for two-row pages, not from the item
		// count, and the grid gets a handler for buying more rows.
		int numPages = DefManager.GetNumGearInventoryPages(2);
		Game.SetInvSlots(invSlotData, numPages, 2, InvSlotsType.Gear, PurchaseGearInventoryRowClicked, invSlotData.OnSelection, _pageBackgroundsByRowCount, invSlotData.OnClickInvDetails);
	}

	/// <summary>
	/// Handles a click on a locked inventory row: checks the row's price against the matching
	/// currency and either reports the shortage or buys the row.
	/// </summary>
	private void PurchaseGearInventoryRowClicked(int rowIndex)
	{
		GearInventoryRowDef gearInventoryRowDef = DefManager.GetGearInventoryRowDef(rowIndex);
		if (gearInventoryRowDef.currencyType == CurrencyType.Gem && PlayerManager.Gems < gearInventoryRowDef.cost)
		{
			UI.ShowNotEnoughGems();
		}
		else if (gearInventoryRowDef.currencyType == CurrencyType.Gold && PlayerManager.Gold < gearInventoryRowDef.cost)
		{
			// A gold shortage opens a popup that is given a callback to retry this same purchase
			// and one that shows the not-enough-gems message.
			UI.ShowNotEnoughGoldPopup("PurchaseGearRowInnerItemTransfer", gearInventoryRowDef.cost, delegate
			{
				PurchaseGearInventoryRowClicked(rowIndex);
			}, delegate
			{
				UI.ShowNotEnoughGems();
			});
		}
		else
		{
			// Currencies other than a short Gem or Gold balance fall through to here; the current
			// page list goes along with the row index.
			Game.PurchaseGearInventoryRow(rowIndex, invSlotData.currentPages);
		}
	}

	/// <summary>
	/// Each focused frame: fades the sell and details controls in or out to match the selected
	/// slot, rebinds their buttons, and ticks every inventory slot.
	/// </summary>
	public override void Tick(float dt)
	{
		base.Tick(dt);
		if (!hasFocus)
		{
			return;
		}
		// flag is true when a selected slot holds data; num and flag2 say whether that item offers
		// the trash and details actions.
		bool flag = currentSelectedSlot != null && currentSelectedSlot.data != null;
		bool num = flag && currentSelectedSlot.data.ShowTrashIcon();
		bool flag2 = flag && currentSelectedSlot.data.ShowDetailsIcon();
		// Comparing alpha with exactly 1 or 0 means no new fade starts while one is already under
		// way, because alpha sits between the two during a fade.
		if (!num && SellContainer_UIWidget.alpha == 1f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(SellContainer_UIWidget, 1f, 0f, 0.3f));
		}
		else if (num && SellContainer_UIWidget.alpha == 0f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(SellContainer_UIWidget, 0f, 1f, 0.3f));
		}
		if (!flag2 && DetailsContainer_UIWidget.alpha == 1f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(DetailsContainer_UIWidget, 1f, 0f, 0.3f));
		}
		else if (flag2 && DetailsContainer_UIWidget.alpha == 0f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(DetailsContainer_UIWidget, 0f, 1f, 0.3f));
		}
		// The sell and details buttons are reassigned every frame, so they always match the grid
		// the current selection came from.
		if (flag)
		{
			if (foundSlotClicked)
			{
				InvDetails_TinyButton.clickCallback = foundSlotData.OnClickInvDetails;
				InvSell_TinyButton.clickCallback = OnClickCollectedSell;
				// Keeps the Take panel lined up horizontally with the selected found slot while
				// that slot moves with scrolling.
				TakeContainer_UIPanel.transform.position = TakeContainer_UIPanel.transform.position.SetX(currentSelectedSlot.transform.position.x);
			}
			else
			{
				InvDetails_TinyButton.clickCallback = invSlotData.OnClickInvDetails;
				InvSell_TinyButton.clickCallback = OnClickInvSell;
			}
		}
		else
		{
			InvDetails_TinyButton.clickCallback = null;
			InvSell_TinyButton.clickCallback = null;
		}
		// Only inventory slots are ticked here; found slots get no per-frame tick from this
		// screen.
		for (int i = 0; i < invSlotData.totalInvSlots.Count; i++)
		{
			CmpInventorySlot cmpInventorySlot = invSlotData.totalInvSlots[i];
			cmpInventorySlot.Tick(dt);
		}
	}

	/// <summary>
	/// Moves the selected found item into the claimed lists, after checking that one more item fits
	/// in gear space.
	/// </summary>
	public void OnTakeClick()
	{
		int num = 1;
		int gearCount = PlayerManager.GetGearCount();
		int chestCount = PlayerManager.GetChestCount();
		// Space counts owned gear and chests plus everything claimed this session. With 30 max, 25
		// gear, 2 chests and 2 claimed gear, 25+2+2+0+1 = 30 passes; one more claim gives 31 and
		// is refused.
		int takenSpace = gearCount + chestCount + claimedGear.Count + claimedChests.Count;
		int num2 = takenSpace + num;
		// The space check comes before the selection check, so the space message can appear even
		// when nothing is selected.
		if (num2 > PlayerManager.MaxGearInventorySpace())
		{
			UI.ShowNotEnoughGearSpace(num);
			return;
		}
		if (_selectedLoot == null)
		{
			return;
		}
		// Looked up by reference; -1 means the item is no longer offered, and then nothing
		// changes.
		int num3 = unclaimedLoot.IndexOf(_selectedLoot);
		if (num3 != -1)
		{
			UI.ShowAnimationAt(currentSelectedSlot.transform, currentSelectedSlot.transform.position, UIAnimationType.TrashPoof);
			unclaimedLoot.RemoveAt(num3);
			if (_selectedLoot is GearInstance item)
			{
				claimedGear.Add(item);
			}
			else if (_selectedLoot is ChestInst item2)
			{
				claimedChests.Add(item2);
			}
			// Subscribed before SelectAndCenterOnLast so the handler is attached when the
			// page-centered event comes; the handler removes itself so it runs once per take.
			invSlotData.OnPageCentered += PlayEffectOnLastInvSlot;
			BuildLootScroll(refresh: true);
			SetPlayerGearSlots(refresh: true);
			invSlotData.SelectAndCenterOnLast();
			// Runs after both grids are rebuilt, so the check for emptiness sees the list with
			// this item already removed.
			RefreshCollectedSelection(num3);
		}
	}

	/// <summary>
	/// One-shot handler for a take: unsubscribes first, then plays the poof on the last inventory
	/// slot that holds data.
	/// </summary>
	public void PlayEffectOnLastInvSlot()
	{
		invSlotData.OnPageCentered -= PlayEffectOnLastInvSlot;
		CmpInventorySlot lastSlotWithData = invSlotData.GetLastSlotWithData();
		if (lastSlotWithData != null)
		{
			UI.ShowAnimationAt(lastSlotWithData.transform, lastSlotWithData.transform.position, UIAnimationType.TrashPoof);
		}
	}

	/// <summary>
	/// Reselects a valid found slot after a removal; when no loot is left it finishes the screen
	/// through OnDoneClick.
	/// </summary>
	public void RefreshCollectedSelection(int previousVisualIndex)
	{
		if (unclaimedLoot.Count > 0)
		{
			foundSlotData.ReselectViableData();
		}
		else
		{
			OnDoneClick();
		}
	}

	/// <summary>
	/// Asks for confirmation only when loot is still unclaimed, since anything unclaimed is left
	/// behind when the claim is sent.
	/// </summary>
	public void OnDoneClick()
	{
		if (unclaimedLoot.Count > 0)
		{
			UI.ShowConfirmation(new ConfirmRequest
			{
				title = LocalizationManager.GetText("ui_gear_unclaimed_title"),
				body = LocalizationManager.GetText("ui_gear_unclaimed_body"),
				confirmCallBack = SendClaimComplete
			});
		}
		else
		{
			SendClaimComplete();
		}
	}

	/// <summary>
	/// Sends the claimed ids to the server call for the current mode. Rewards mode sends only gear
	/// ids, and any other mode sends nothing, so the screen stays open.
	/// </summary>
	private void SendClaimComplete()
	{
		long[] claimedGearIds = claimedGear.Select((GearInstance gearInst) => gearInst.id).ToArray();
		long[] claimedChestIds = claimedChests.Select((ChestInst chestInst) => chestInst.id).ToArray();
		if (_mode == LootTransferMode.Battle)
		{
			ServerManager.SendRequest(new SaveClaimedLootRequest
			{
				function = "BattleService.SaveClaimedLoot",
				claimedGearIds = claimedGearIds,
				claimedChestIds = claimedChestIds
			}, OnClaimComplete);
		}
		else if (_mode == LootTransferMode.Rewards)
		{
			ServerManager.SendRequest(new SaveRewardGearRequest
			{
				function = "RewardsService.SaveRewardGear",
				rewardGearIds = claimedGearIds
			}, OnSaveRewardGearCallback);
		}
	}

	/// <summary>
	/// Parses the battle claim response; only on success are the server-returned items added and
	/// the screen closed, otherwise it stays open.
	/// </summary>
	public void OnClaimComplete(string json)
	{
		SaveClaimedLootResponse saveClaimedLootResponse = JsonUtility.FromJson<SaveClaimedLootResponse>(json);
		if (saveClaimedLootResponse.success)
		{
			AddNewGearAndChests(saveClaimedLootResponse.newGear, saveClaimedLootResponse.newChests);
			Close();
		}
	}

	/// <summary>
	/// Parses the rewards response; like the battle path, it closes only on success and has no
	/// chests to add.
	/// </summary>
	private void OnSaveRewardGearCallback(string jsonData)
	{
		SaveRewardGearResponse saveRewardGearResponse = JsonUtility.FromJson<SaveRewardGearResponse>(jsonData);
		if (saveRewardGearResponse.success)
		{
			AddNewGearAndChests(saveRewardGearResponse.newGear, null);
			Close();
		}
	}

	/// <summary>
	/// Initializes each server-returned gear and chest instance, marks it new and adds it to player
	/// data. Null arrays are skipped.
	/// </summary>
	private void AddNewGearAndChests(GearInstance[] newGear, ChestInst[] newChests)
	{
		bool flag = false;
		if (newGear != null)
		{
			for (int i = 0; i < newGear.Length; i++)
			{
				GearInstance gearInstance = newGear[i];
				gearInstance.Initialize();
				gearInstance.isNew = true;
				PlayerManager.AddGearInstance(gearInstance);
				flag = true;
			}
		}
		if (newChests != null)
		{
			for (int j = 0; j < newChests.Length; j++)
			{
				ChestInst chestInst = newChests[j];
				chestInst.Initialize();
				chestInst.isNew = true;
				PlayerManager.AddChestInstance(chestInst);
				flag = true;
			}
		}
		// Saving and the inventory and notification refresh run only if at least one item was
		// added; null or empty arrays skip them.
		if (flag)
		{
			Game.SaveLocalDataToDisk();
			InnerScreenInventory.instance.RefreshUI(recreateItemList: true);
			ScreenGame.instance.CheckForNewNotifications();
		}
	}

	/// <summary>
	/// An inventory selection cancels any found selection: Take is unbound, the found grid is
	/// deselected, and the Take panel fades out.
	/// </summary>
	public void OnInvSelection(CmpInventorySlot slot)
	{
		Take_TinyButton.clickCallback = null;
		_selectedLoot = null;
		foundSlotClicked = false;
		currentSelectedSlot = slot;
		foundSlotData.ResetSlotSelections();
		if (TakeContainer_UIPanel.alpha > 0f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(TakeContainer_UIPanel, TakeContainer_UIPanel.alpha, 0f, 0.3f));
		}
	}

	/// <summary>
	/// Selects a found slot, binds Take when it holds loot, and treats a second click on the same
	/// filled slot within the double-click time as a take.
	/// </summary>
	public void OnFoundSelection(CmpInventorySlot slot)
	{
		Take_TinyButton.clickCallback = null;
		_selectedLoot = null;
		// The previous selection is captured before it is replaced, so the double-click test can
		// compare old and new slots.
		CmpInventorySlot cmpInventorySlot = currentSelectedSlot;
		foundSlotClicked = true;
		currentSelectedSlot = slot;
		bool flag = slot.data != null;
		invSlotData.ResetSlotSelections();
		if (flag)
		{
			_selectedLoot = slot.data as ILootDrop;
			Take_TinyButton.clickCallback = OnTakeClick;
		}
		float time = Time.time;
		// With a double-click time of 0.3, clicks on one slot at 10.0 and 10.25 differ by 0.25 and
		// trigger a take; a click on a different or empty slot never does.
		if (cmpInventorySlot == currentSelectedSlot && flag && time - _lastLootClickTime <= UI.CurrentSettings.doubleClickTime)
		{
			OnTakeClick();
		}
		// Updated on every found click, so each double click is measured from the click just
		// before it.
		_lastLootClickTime = Time.time;
		TakeContainer_UIPanel.transform.position = TakeContainer_UIPanel.transform.position.SetX(currentSelectedSlot.transform.position.x);
		// The Take panel fades in for a filled slot and out for an empty one, starting from its
		// current alpha so a running fade continues smoothly.
		if (flag && TakeContainer_UIPanel.alpha < 1f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(TakeContainer_UIPanel, TakeContainer_UIPanel.alpha, 1f, 0.3f));
		}
		else if (!flag && TakeContainer_UIPanel.alpha > 0f)
		{
			StartCoroutine(CALNEVEL.Utils.Coroutines.Fade(TakeContainer_UIPanel, TakeContainer_UIPanel.alpha, 0f, 0.3f));
		}
	}

	/// <summary>
	/// Sells the selected found gear; the inventory type reflects whether this session's loot came
	/// from rewards or from battle.
	/// </summary>
	public void OnClickCollectedSell()
	{
		if (_selectedLoot != null && _selectedLoot is GearInstance)
		{
			GearInstance gear = _selectedLoot as GearInstance;
			GearInventoryType inventoryType = ((_mode == LootTransferMode.Rewards) ? GearInventoryType.RewardsUnclaimed : GearInventoryType.BattleUnclaimed);
			SellGear(gear, currentSelectedSlot.transform, currentSelectedSlot.transform.position, inventoryType);
		}
	}

	/// <summary>
	/// Sells the selected inventory gear, marking it Claimed if it was taken this session and
	/// Inventory if the player already owned it.
	/// </summary>
	public void OnClickInvSell()
	{
		if (invSlotData.selectedSlot != null && invSlotData.selectedSlot.data is GearInstance)
		{
			GearInstance gear = invSlotData.selectedSlot.data as GearInstance;
			if (claimedGear.Contains(gear))
			{
				SellGear(gear, invSlotData.selectedSlot.transform, invSlotData.selectedSlot.transform.position, GearInventoryType.Claimed);
			}
			else
			{
				SellGear(gear, invSlotData.selectedSlot.transform, invSlotData.selectedSlot.transform.position, GearInventoryType.Inventory);
			}
		}
	}

	/// <summary>
	/// Opens the sell popup; the second callback updates the local lists and grids to match the
	/// sold item.
	/// </summary>
	private void SellGear(GearInstance gear, Transform slotT, Vector3 slotPos, GearInventoryType inventoryType)
	{
		CmpInventoryItem.ShowSellGearPopup(gear, inventoryType, delegate
		{
		}, delegate
		{
			Audio.PlaySound(SoundFXType.UiItemTrashed);
			UI.ShowAnimationAt(slotT, slotPos, UIAnimationType.TrashPoof);
			// Owned inventory gear only needs the inventory grid rebuilt; the claimedGear check
			// also covers gear taken this session.
			if (inventoryType == GearInventoryType.Inventory)
			{
				if (claimedGear.Contains(gear))
				{
					claimedGear.Remove(gear);
				}
				SetPlayerGearSlots(refresh: true);
				invSlotData.ReselectViableData();
			}
			else
			{
				// Claimed or unclaimed loot: found loot is removed and its grid rebuilt, claimed
				// gear leaves claimedGear, and the inventory is rebuilt in either case. A claimed
				// item is not in unclaimedLoot, so its index is -1.
				int num = unclaimedLoot.IndexOf(gear);
				if (num != -1)
				{
					unclaimedLoot.RemoveAt(num);
					BuildLootScroll(refresh: true);
					RefreshCollectedSelection(num);
				}
				if (claimedGear.Contains(gear))
				{
					claimedGear.Remove(gear);
				}
				SetPlayerGearSlots(refresh: true);
				invSlotData.ReselectViableData();
			}
		});
	}

	/// <summary>
	/// Target of the delayed call in Init; selects and scrolls to the last inventory slot.
	/// </summary>
	public void SelectLastInventoryItem()
	{
		invSlotData.SelectAndCenterOnLast();
	}

	public override IEnumerator TransInCR()
	{
		yield return null;
	}

	/// <summary>
	/// Runs the close callback from the request once and clears it, so a later transition out
	/// cannot run it again.
	/// </summary>
	public override IEnumerator TransOutCR()
	{
		if (_closeCallback != null)
		{
			_closeCallback();
			_closeCallback = null;
		}
		yield return null;
	}
}
