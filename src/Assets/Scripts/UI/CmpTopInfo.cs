/*
 * Drives the top bar of the game UI, which shows the hero level, the XP bar, gold, gems, the quest
 * and status notifications, the network spinner, two timed banners and a row of shop shortcut
 * buttons. Awake binds every child component to its field by string key and wires the button
 * callbacks. Spawn then takes an instance from the object pool, subscribes it to the static
 * RefreshEvent, parents and anchors it, and builds the banner state. After that, RefreshAll pushes
 * player data into the labels and bars, and an outside caller's Tick advances the banners, the XP
 * blessing and the shortcut tint each frame. The banner settings, start times and XP blessing
 * flags are static, so they outlive any single spawned instance and are shared by all of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace CALNEVEL
{
public class CmpTopInfo : MonoBehaviour 
{
	/// <summary>
	/// These component references are marked NonSerialized, so Unity neither saves them in the
	/// prefab nor shows them in the Inspector; they stay null until Awake fills them from the
	/// lookup dictionary.
	/// </summary>
	[System.NonSerialized]
	public BoxCollider2D 	IAPButton_BoxCollider2D;  		//Container.Gems.IAPButton(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonChestsBacking_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsBacking(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonChestsIcon_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsIcon(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonItemsBacking_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsBacking(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonItemsIcon_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsIcon(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonGemBacking_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemBacking(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonGemIcon_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemIcon(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonCoinIcon_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonCoin.ButtonCoinIcon(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonExpansionsBacking_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsBacking(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	ButtonExpansionsIcon_BoxCollider2D;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsIcon(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	Options_BoxCollider2D;  		//Container.OptionsAndStatus.Options(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	Status_BoxCollider2D;  		//Container.OptionsAndStatus.Status(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	QuestCheckNotifBG_BoxCollider2D;  		//QuestCheckNotif.QuestCheckNotifBG(BoxCollider2D)
	[System.NonSerialized]
	public BoxCollider2D 	HeroLv_BoxCollider2D;  		//Container.TL.HeroLv(BoxCollider2D)
	
	

	[System.NonSerialized]
	public CmpTopInfo 	CmpTopInfo_CmpTopInfo;  		//CmpTopInfo(CmpTopInfo)
	
	

	/// <summary>
	/// Buttons whose clickCallback is assigned at the end of Awake. A button left null by the
	/// lookup would throw on that assignment.
	/// </summary>
	[System.NonSerialized]
	public TinyButton 	IAPButton_TinyButton;  		//Container.Gems.IAPButton(TinyButton)
	[System.NonSerialized]
	public TinyButton 	ButtonChestsIcon_TinyButton;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsIcon(TinyButton)
	[System.NonSerialized]
	public TinyButton 	ButtonItemsIcon_TinyButton;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsIcon(TinyButton)
	[System.NonSerialized]
	public TinyButton 	ButtonGemIcon_TinyButton;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemIcon(TinyButton)
	[System.NonSerialized]
	public TinyButton 	ButtonCoinIcon_TinyButton;  		//Container.IAPShortcuts.Backing.ButtonCoin.ButtonCoinIcon(TinyButton)
	[System.NonSerialized]
	public TinyButton 	ButtonExpansionsIcon_TinyButton;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsIcon(TinyButton)
	[System.NonSerialized]
	public TinyButton 	Options_TinyButton;  		//Container.OptionsAndStatus.Options(TinyButton)
	[System.NonSerialized]
	public TinyButton 	Status_TinyButton;  		//Container.OptionsAndStatus.Status(TinyButton)
	[System.NonSerialized]
	public TinyButton 	QuestCheckNotifBG_TinyButton;  		//QuestCheckNotif.QuestCheckNotifBG(TinyButton)
	[System.NonSerialized]
	public TinyButton 	HeroLv_TinyButton;  		//Container.TL.HeroLv(TinyButton)
	
	

	/// <summary>
	/// Only GoldVal_TinyLabel is read by the shown methods, where Refresh uses it to recolour the
	/// gold amount when gold is maxed.
	/// </summary>
	[System.NonSerialized]
	public TinyLabel 	GoldVal_TinyLabel;  		//Container.TC.Gold.GoldVal(TinyLabel)
	[System.NonSerialized]
	public TinyLabel 	GemsVal_TinyLabel;  		//Container.Gems.GemsVal(TinyLabel)
	[System.NonSerialized]
	public TinyLabel 	MaintenanceModeLabel_TinyLabel;  		//Container.TC.MaintenanceModeContainer.MaintenanceModeLabel(TinyLabel)
	[System.NonSerialized]
	public TinyLabel 	NewVersionLabel_TinyLabel;  		//Container.TC.NewVersionContainer.NewVersionLabel(TinyLabel)
	[System.NonSerialized]
	public TinyLabel 	HeroLv_L_TinyLabel;  		//Container.TL.HeroLv.HeroLv_L(TinyLabel)
	
	

	/// <summary>
	/// NetworkSpinner_TinyUIAnim is the one passed to UIComponents to show or hide the spinner;
	/// Init hides it on every spawn.
	/// </summary>
	[System.NonSerialized]
	public TinyUIAnim 	Gold_TinyUIAnim;  		//Container.TC.Gold(TinyUIAnim)
	[System.NonSerialized]
	public TinyUIAnim 	Gems_TinyUIAnim;  		//Container.Gems(TinyUIAnim)
	[System.NonSerialized]
	public TinyUIAnim 	StatusNotification_TinyUIAnim;  		//Container.OptionsAndStatus.Status.StatusNotification(TinyUIAnim)
	[System.NonSerialized]
	public TinyUIAnim 	NetworkSpinner_TinyUIAnim;  		//Container.Right.NetworkSpinner(TinyUIAnim)
	
	

	/// <summary>
	/// CmpTopInfo_T is reparented in Init, IAPShortcuts_T is slid up and down, QuestCheckNotif_T is
	/// toggled for the quest popup, and the XP bar bonus and flash transforms are switched on and
	/// off by the blessing coroutines.
	/// </summary>
	[System.NonSerialized]
	public Transform 	CmpTopInfo_T;  		//CmpTopInfo(Transform)
	[System.NonSerialized]
	public Transform 	TopBg_T;  		//TopBg(Transform)
	[System.NonSerialized]
	public Transform 	WoodBottom_T;  		//WoodBottom(Transform)
	[System.NonSerialized]
	public Transform 	WoodTop_T;  		//WoodTop(Transform)
	[System.NonSerialized]
	public Transform 	WoodDetail001_T;  		//WoodDetail001(Transform)
	[System.NonSerialized]
	public Transform 	WoodDetail002_T;  		//WoodDetail002(Transform)
	[System.NonSerialized]
	public Transform 	WoodDetail003_T;  		//WoodDetail003(Transform)
	[System.NonSerialized]
	public Transform 	Leaf001_T;  		//Leaf001(Transform)
	[System.NonSerialized]
	public Transform 	Leaf002_T;  		//Leaf002(Transform)
	[System.NonSerialized]
	public Transform 	Decoration_T;  		//Container.TC.TR.Decoration(Transform)
	[System.NonSerialized]
	public Transform 	Decoration2_T;  		//Container.TC.TR.Decoration2(Transform)
	[System.NonSerialized]
	public Transform 	TC_T;  		//Container.TC(Transform)
	[System.NonSerialized]
	public Transform 	Gold_T;  		//Container.TC.Gold(Transform)
	[System.NonSerialized]
	public Transform 	GoldVal_T;  		//Container.TC.Gold.GoldVal(Transform)
	[System.NonSerialized]
	public Transform 	Gems_T;  		//Container.Gems(Transform)
	[System.NonSerialized]
	public Transform 	GemsVal_T;  		//Container.Gems.GemsVal(Transform)
	[System.NonSerialized]
	public Transform 	IAPButton_T;  		//Container.Gems.IAPButton(Transform)
	[System.NonSerialized]
	public Transform 	MaintenanceModeContainer_T;  		//Container.TC.MaintenanceModeContainer(Transform)
	[System.NonSerialized]
	public Transform 	MaintenanceModeBg_T;  		//Container.TC.MaintenanceModeContainer.MaintenanceModeBg(Transform)
	[System.NonSerialized]
	public Transform 	MaintenanceModeLabel_T;  		//Container.TC.MaintenanceModeContainer.MaintenanceModeLabel(Transform)
	[System.NonSerialized]
	public Transform 	NewVersionContainer_T;  		//Container.TC.NewVersionContainer(Transform)
	[System.NonSerialized]
	public Transform 	NewVersionBg_T;  		//Container.TC.NewVersionContainer.NewVersionBg(Transform)
	[System.NonSerialized]
	public Transform 	NewVersionLabel_T;  		//Container.TC.NewVersionContainer.NewVersionLabel(Transform)
	[System.NonSerialized]
	public Transform 	IAPShortcuts_T;  		//Container.IAPShortcuts(Transform)
	[System.NonSerialized]
	public Transform 	Backing_T;  		//Container.IAPShortcuts.Backing(Transform)
	[System.NonSerialized]
	public Transform 	ButtonChests_T;  		//Container.IAPShortcuts.Backing.ButtonChests(Transform)
	[System.NonSerialized]
	public Transform 	ButtonChestsBacking_T;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsBacking(Transform)
	[System.NonSerialized]
	public Transform 	ButtonChestsIcon_T;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsIcon(Transform)
	[System.NonSerialized]
	public Transform 	ButtonItems_T;  		//Container.IAPShortcuts.Backing.ButtonItems(Transform)
	[System.NonSerialized]
	public Transform 	ButtonItemsBacking_T;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsBacking(Transform)
	[System.NonSerialized]
	public Transform 	ButtonItemsIcon_T;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsIcon(Transform)
	[System.NonSerialized]
	public Transform 	ButtonGem_T;  		//Container.IAPShortcuts.Backing.ButtonGem(Transform)
	[System.NonSerialized]
	public Transform 	ButtonGemBacking_T;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemBacking(Transform)
	[System.NonSerialized]
	public Transform 	ButtonGemIcon_T;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemIcon(Transform)
	[System.NonSerialized]
	public Transform 	ButtonCoin_T;  		//Container.IAPShortcuts.Backing.ButtonCoin(Transform)
	[System.NonSerialized]
	public Transform 	ButtonCoinBacking_T;  		//Container.IAPShortcuts.Backing.ButtonCoin.ButtonCoinBacking(Transform)
	[System.NonSerialized]
	public Transform 	ButtonCoinIcon_T;  		//Container.IAPShortcuts.Backing.ButtonCoin.ButtonCoinIcon(Transform)
	[System.NonSerialized]
	public Transform 	ButtonExpansions_T;  		//Container.IAPShortcuts.Backing.ButtonExpansions(Transform)
	[System.NonSerialized]
	public Transform 	ButtonExpansionsBacking_T;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsBacking(Transform)
	[System.NonSerialized]
	public Transform 	ButtonExpansionsIcon_T;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsIcon(Transform)
	[System.NonSerialized]
	public Transform 	DecorationRight_T;  		//Container.IAPShortcuts.Backing.DecorationRight(Transform)
	[System.NonSerialized]
	public Transform 	DecorationLeft_T;  		//Container.IAPShortcuts.Backing.DecorationLeft(Transform)
	[System.NonSerialized]
	public Transform 	TR_T;  		//Container.TC.TR(Transform)
	[System.NonSerialized]
	public Transform 	Options_T;  		//Container.OptionsAndStatus.Options(Transform)
	[System.NonSerialized]
	public Transform 	Status_T;  		//Container.OptionsAndStatus.Status(Transform)
	[System.NonSerialized]
	public Transform 	StatusNotification_T;  		//Container.OptionsAndStatus.Status.StatusNotification(Transform)
	[System.NonSerialized]
	public Transform 	QuestCheckNotif_T;  		//QuestCheckNotif(Transform)
	[System.NonSerialized]
	public Transform 	QuestCheckNotifBG_T;  		//QuestCheckNotif.QuestCheckNotifBG(Transform)
	[System.NonSerialized]
	public Transform 	QuestCheckNotifAnimP_T;  		//QuestCheckNotif.QuestCheckNotifAnimP(Transform)
	[System.NonSerialized]
	public Transform 	QuestCheckNotifAnim_T;  		//QuestCheckNotif.QuestCheckNotifAnim(Transform)
	[System.NonSerialized]
	public Transform 	TL_T;  		//Container.TL(Transform)
	[System.NonSerialized]
	public Transform 	HeroLv_T;  		//Container.TL.HeroLv(Transform)
	[System.NonSerialized]
	public Transform 	HeroLv_L_T;  		//Container.TL.HeroLv.HeroLv_L(Transform)
	[System.NonSerialized]
	public Transform 	HeroXpBarBG_T;  		//Container.Bottom.HeroXpBarBG(Transform)
	[System.NonSerialized]
	public Transform 	HeroXpBarFill_T;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill(Transform)
	[System.NonSerialized]
	public Transform 	BoostContainer_T;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer(Transform)
	[System.NonSerialized]
	public Transform 	HeroXpBarBonus_T;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer.HeroXpBarBonus(Transform)
	[System.NonSerialized]
	public Transform 	HeroXpBarFlash_T;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer.HeroXpBarFlash(Transform)
	[System.NonSerialized]
	public Transform 	NetworkSpinner_T;  		//Container.Right.NetworkSpinner(Transform)
	
	

	/// <summary>
	/// Refresh reads the gold and gems label texts before overwriting them, so it can tell whether
	/// the displayed amount changed. The maintenance and new-version labels are handed to the
	/// banner state objects instead of being written here.
	/// </summary>
	[System.NonSerialized]
	public UILabel 	GoldVal_UILabel;  		//Container.TC.Gold.GoldVal(UILabel)
	[System.NonSerialized]
	public UILabel 	GemsVal_UILabel;  		//Container.Gems.GemsVal(UILabel)
	[System.NonSerialized]
	public UILabel 	MaintenanceModeLabel_UILabel;  		//Container.TC.MaintenanceModeContainer.MaintenanceModeLabel(UILabel)
	[System.NonSerialized]
	public UILabel 	NewVersionLabel_UILabel;  		//Container.TC.NewVersionContainer.NewVersionLabel(UILabel)
	[System.NonSerialized]
	public UILabel 	HeroLv_L_UILabel;  		//Container.TL.HeroLv.HeroLv_L(UILabel)
	
	

	/// <summary>
	/// The XP fill sprite gets its fillAmount and sprite name from Refresh. The expansion shortcut
	/// icon and backing are tinted by Tick. The bonus sprite's alpha is faded out by StopXPBonusCR
	/// and reset to white by StartXPBonusCR.
	/// </summary>
	[System.NonSerialized]
	public UISprite 	TopBg_UISprite;  		//TopBg(UISprite)
	[System.NonSerialized]
	public UISprite 	WoodBottom_UISprite;  		//WoodBottom(UISprite)
	[System.NonSerialized]
	public UISprite 	WoodTop_UISprite;  		//WoodTop(UISprite)
	[System.NonSerialized]
	public UISprite 	WoodDetail001_UISprite;  		//WoodDetail001(UISprite)
	[System.NonSerialized]
	public UISprite 	WoodDetail002_UISprite;  		//WoodDetail002(UISprite)
	[System.NonSerialized]
	public UISprite 	WoodDetail003_UISprite;  		//WoodDetail003(UISprite)
	[System.NonSerialized]
	public UISprite 	Leaf001_UISprite;  		//Leaf001(UISprite)
	[System.NonSerialized]
	public UISprite 	Leaf002_UISprite;  		//Leaf002(UISprite)
	[System.NonSerialized]
	public UISprite 	Decoration_UISprite;  		//Container.TC.TR.Decoration(UISprite)
	[System.NonSerialized]
	public UISprite 	Decoration2_UISprite;  		//Container.TC.TR.Decoration2(UISprite)
	[System.NonSerialized]
	public UISprite 	Gold_UISprite;  		//Container.TC.Gold(UISprite)
	[System.NonSerialized]
	public UISprite 	Gems_UISprite;  		//Container.Gems(UISprite)
	[System.NonSerialized]
	public UISprite 	IAPButton_UISprite;  		//Container.Gems.IAPButton(UISprite)
	[System.NonSerialized]
	public UISprite 	MaintenanceModeBg_UISprite;  		//Container.TC.MaintenanceModeContainer.MaintenanceModeBg(UISprite)
	[System.NonSerialized]
	public UISprite 	NewVersionBg_UISprite;  		//Container.TC.NewVersionContainer.NewVersionBg(UISprite)
	[System.NonSerialized]
	public UISprite 	Backing_UISprite;  		//Container.IAPShortcuts.Backing(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonChestsBacking_UISprite;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsBacking(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonChestsIcon_UISprite;  		//Container.IAPShortcuts.Backing.ButtonChests.ButtonChestsIcon(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonItemsBacking_UISprite;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsBacking(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonItemsIcon_UISprite;  		//Container.IAPShortcuts.Backing.ButtonItems.ButtonItemsIcon(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonGemBacking_UISprite;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemBacking(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonGemIcon_UISprite;  		//Container.IAPShortcuts.Backing.ButtonGem.ButtonGemIcon(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonCoinBacking_UISprite;  		//Container.IAPShortcuts.Backing.ButtonCoin.ButtonCoinBacking(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonCoinIcon_UISprite;  		//Container.IAPShortcuts.Backing.ButtonCoin.ButtonCoinIcon(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonExpansionsBacking_UISprite;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsBacking(UISprite)
	[System.NonSerialized]
	public UISprite 	ButtonExpansionsIcon_UISprite;  		//Container.IAPShortcuts.Backing.ButtonExpansions.ButtonExpansionsIcon(UISprite)
	[System.NonSerialized]
	public UISprite 	DecorationRight_UISprite;  		//Container.IAPShortcuts.Backing.DecorationRight(UISprite)
	[System.NonSerialized]
	public UISprite 	DecorationLeft_UISprite;  		//Container.IAPShortcuts.Backing.DecorationLeft(UISprite)
	[System.NonSerialized]
	public UISprite 	Options_UISprite;  		//Container.OptionsAndStatus.Options(UISprite)
	[System.NonSerialized]
	public UISprite 	Status_UISprite;  		//Container.OptionsAndStatus.Status(UISprite)
	[System.NonSerialized]
	public UISprite 	StatusNotification_UISprite;  		//Container.OptionsAndStatus.Status.StatusNotification(UISprite)
	[System.NonSerialized]
	public UISprite 	QuestCheckNotifBG_UISprite;  		//QuestCheckNotif.QuestCheckNotifBG(UISprite)
	[System.NonSerialized]
	public UISprite 	QuestCheckNotifAnim_UISprite;  		//QuestCheckNotif.QuestCheckNotifAnim(UISprite)
	[System.NonSerialized]
	public UISprite 	HeroLv_UISprite;  		//Container.TL.HeroLv(UISprite)
	[System.NonSerialized]
	public UISprite 	HeroXpBarBG_UISprite;  		//Container.Bottom.HeroXpBarBG(UISprite)
	[System.NonSerialized]
	public UISprite 	HeroXpBarFill_UISprite;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill(UISprite)
	[System.NonSerialized]
	public UISprite 	HeroXpBarBonus_UISprite;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer.HeroXpBarBonus(UISprite)
	[System.NonSerialized]
	public UISprite 	HeroXpBarFlash_UISprite;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer.HeroXpBarFlash(UISprite)
	[System.NonSerialized]
	public UISprite 	NetworkSpinner_UISprite;  		//Container.Right.NetworkSpinner(UISprite)
	
	

	/// <summary>
	/// The flash animator's clip TotalTime sets how long StartXPBonusCR waits before it swaps the
	/// flash for the bonus overlay.
	/// </summary>
	[System.NonSerialized]
	public UITinyAnimator 	QuestCheckNotifAnim_UITinyAnimator;  		//QuestCheckNotif.QuestCheckNotifAnim(UITinyAnimator)
	[System.NonSerialized]
	public UITinyAnimator 	HeroXpBarBonus_UITinyAnimator;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer.HeroXpBarBonus(UITinyAnimator)
	[System.NonSerialized]
	public UITinyAnimator 	HeroXpBarFlash_UITinyAnimator;  		//Container.Bottom.HeroXpBarBG.HeroXpBarFill.BoostContainer.HeroXpBarFlash(UITinyAnimator)
	
	

	/// <summary>
	/// CmpTopInfo_UIWidget carries the whole bar's alpha and anchoring. QuestCheckNotif_UIWidget's
	/// alpha doubles as the visibility state that the quest notification methods test.
	/// </summary>
	[System.NonSerialized]
	public UIWidget 	CmpTopInfo_UIWidget;  		//CmpTopInfo(UIWidget)
	[System.NonSerialized]
	public UIWidget 	TC_UIWidget;  		//Container.TC(UIWidget)
	[System.NonSerialized]
	public UIWidget 	TR_UIWidget;  		//Container.TC.TR(UIWidget)
	[System.NonSerialized]
	public UIWidget 	QuestCheckNotif_UIWidget;  		//QuestCheckNotif(UIWidget)
	[System.NonSerialized]
	public UIWidget 	TL_UIWidget;  		//Container.TL(UIWidget)
	
	/// <summary>
	/// Seconds taken by StopXPBonusCR to fade the bonus overlay from alpha 1 to 0 before it is
	/// deactivated.
	/// </summary>
	private const float XP_BLESSING_FADE_TIME = 0.5f;

	/// <summary>
	/// Static flag checked by CanShowStatusOrOptions; while it is true, the options and status
	/// popups are blocked. Nothing in this class sets it.
	/// </summary>
	public static bool itemRetrieveInProcess;

	/// <summary>
	/// Local Y of the shortcut bar when it is shown; it slides between this and the hiding Y of 50,
	/// a 35-unit move that always takes IAP_SHORTCUTS_SLIDE_TIME.
	/// </summary>
	private const float IAP_SHORTCUTS_SHOWING_Y = 15f;
	/// <summary>
	/// Local Y at which Awake parks the shortcut bar and to which HideIAPShortcutsCR returns it.
	/// </summary>
	private const float IAP_SHORTCUTS_HIDING_Y = 50f;
	/// <summary>
	/// Duration in seconds of each shortcut bar slide, fixed whatever distance is left to travel.
	/// </summary>
	private const float IAP_SHORTCUTS_SLIDE_TIME = 0.25f;
	/// <summary>
	/// Handle of the slide currently running, kept so a new show or hide can stop the old one
	/// before starting; null when no slide is running.
	/// </summary>
	private Coroutine _moveIAPShortcutsBarCR;
	
  	/// <summary>
  	/// Set by Spawn to the most recently spawned bar. Kill clears only the caller's reference, not
  	/// this field.
  	/// </summary>
  	public static CmpTopInfo instance;

	/// <summary>
	/// True from the end of the flash in StartXPBonusCR until StopXPBonusCR begins. Refresh and
	/// Tick use it to decide whether to start or stop the bonus.
	/// </summary>
	private static bool _xpBlessingActive;
	/// <summary>
	/// The XP blessing last fetched from PlayerManager; null or expired means the bonus should be
	/// stopped.
	/// </summary>
	private static BlessingInst _xpBlessing;
	
	/// <summary>
	/// Pending maintenance start time; -1 means none received. It holds a value only when
	/// SetMaintenanceModeStartTime runs before InitializeSlideouts has created _maintenanceInfo.
	/// </summary>
	private static int _maintenanceStartUnixTime = -1;
	/// <summary>
	/// Banner state for the maintenance warning. It is created once by InitializeSlideouts and then
	/// kept in this static field for later spawns.
	/// </summary>
	private static BannerShowInfo _maintenanceInfo;
	/// <summary>
	/// Pending new-version start time, kept with the same -1 convention as the maintenance time.
	/// </summary>
	private static int _newVersionStartUnixTime = -1;
	/// <summary>
	/// Banner state for the new-version notice, created once in InitializeSlideouts alongside
	/// _maintenanceInfo.
	/// </summary>
	private static BannerShowInfo _newVersionInfo;

	private void Awake()
	{
		// Filled by DicAll with components found under this GameObject, keyed by the same strings
		// the SetField calls below look up.
		Dictionary<string, Component> DICtoUse;
		//bind all objects to their variable names if they are null, using the key:value pair Dictionary
		InstaFinderUtils.DicAll(gameObject, out DICtoUse);
		               // The second argument of each SetField call is a hand-written key that
		               // matches the field being assigned, so adding or renaming a field means
		               // updating its key string in step.
		               IAPButton_BoxCollider2D =                          InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "IAPButton_BoxCollider2D", DICtoUse);
		ButtonChestsBacking_BoxCollider2D =                               InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonChestsBacking_BoxCollider2D", DICtoUse);
		 ButtonChestsIcon_BoxCollider2D =                                 InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonChestsIcon_BoxCollider2D", DICtoUse);
		 ButtonItemsBacking_BoxCollider2D =                               InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonItemsBacking_BoxCollider2D", DICtoUse);
		  ButtonItemsIcon_BoxCollider2D =                                   InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonItemsIcon_BoxCollider2D", DICtoUse);
		   ButtonGemBacking_BoxCollider2D =                                  InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonGemBacking_BoxCollider2D", DICtoUse);
		    ButtonGemIcon_BoxCollider2D =                                     InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonGemIcon_BoxCollider2D", DICtoUse);
		     ButtonCoinIcon_BoxCollider2D =                                    InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonCoinIcon_BoxCollider2D", DICtoUse);
		      ButtonExpansionsBacking_BoxCollider2D =                           InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonExpansionsBacking_BoxCollider2D", DICtoUse);
		       ButtonExpansionsIcon_BoxCollider2D =                              InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "ButtonExpansionsIcon_BoxCollider2D", DICtoUse);
		        Options_BoxCollider2D =                                           InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "Options_BoxCollider2D", DICtoUse);
		         Status_BoxCollider2D =                                            InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "Status_BoxCollider2D", DICtoUse);
		          QuestCheckNotifBG_BoxCollider2D =                                 InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "QuestCheckNotifBG_BoxCollider2D", DICtoUse);
		           HeroLv_BoxCollider2D =                                            InstaFinderUtils.SetField<BoxCollider2D>("CmpTopInfo", "HeroLv_BoxCollider2D", DICtoUse);
		           
		            CmpTopInfo_CmpTopInfo =                                        InstaFinderUtils.SetField<CmpTopInfo>("CmpTopInfo", "CmpTopInfo_CmpTopInfo", DICtoUse);
		            
		IAPButton_TinyButton =                        InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "IAPButton_TinyButton", DICtoUse);
		 ButtonChestsIcon_TinyButton =                  InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "ButtonChestsIcon_TinyButton", DICtoUse);
		  ButtonItemsIcon_TinyButton =                   InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "ButtonItemsIcon_TinyButton", DICtoUse);
		   ButtonGemIcon_TinyButton =                     InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "ButtonGemIcon_TinyButton", DICtoUse);
		    ButtonCoinIcon_TinyButton =                    InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "ButtonCoinIcon_TinyButton", DICtoUse);
		     ButtonExpansionsIcon_TinyButton =              InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "ButtonExpansionsIcon_TinyButton", DICtoUse);
		      Options_TinyButton =                           InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "Options_TinyButton", DICtoUse);
		       Status_TinyButton =                            InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "Status_TinyButton", DICtoUse);
		        QuestCheckNotifBG_TinyButton =                 InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "QuestCheckNotifBG_TinyButton", DICtoUse);
		         HeroLv_TinyButton =                            InstaFinderUtils.SetField<TinyButton>("CmpTopInfo", "HeroLv_TinyButton", DICtoUse);

		          GoldVal_TinyLabel =                            InstaFinderUtils.SetField<TinyLabel>("CmpTopInfo", "GoldVal_TinyLabel", DICtoUse);
		           GemsVal_TinyLabel =                            InstaFinderUtils.SetField<TinyLabel>("CmpTopInfo", "GemsVal_TinyLabel", DICtoUse);
		            MaintenanceModeLabel_TinyLabel =               InstaFinderUtils.SetField<TinyLabel>("CmpTopInfo", "MaintenanceModeLabel_TinyLabel", DICtoUse);
		             NewVersionLabel_TinyLabel =                    InstaFinderUtils.SetField<TinyLabel>("CmpTopInfo", "NewVersionLabel_TinyLabel", DICtoUse);
		              HeroLv_L_TinyLabel =                           InstaFinderUtils.SetField<TinyLabel>("CmpTopInfo", "HeroLv_L_TinyLabel", DICtoUse);
		              
		               Gold_TinyUIAnim =                              InstaFinderUtils.SetField<TinyUIAnim>("CmpTopInfo", "Gold_TinyUIAnim", DICtoUse);
		                Gems_TinyUIAnim =                              InstaFinderUtils.SetField<TinyUIAnim>("CmpTopInfo", "Gems_TinyUIAnim", DICtoUse);
		                 StatusNotification_TinyUIAnim =                InstaFinderUtils.SetField<TinyUIAnim>("CmpTopInfo", "StatusNotification_TinyUIAnim", DICtoUse);
		                  NetworkSpinner_TinyUIAnim =                    InstaFinderUtils.SetField<TinyUIAnim>("CmpTopInfo", "NetworkSpinner_TinyUIAnim", DICtoUse);

		                   CmpTopInfo_T =                                   InstaFinderUtils.SetField<Transform>("CmpTopInfo", "CmpTopInfo_T", DICtoUse);
		                   TopBg_T =                                        InstaFinderUtils.SetField<Transform>("CmpTopInfo", "TopBg_T", DICtoUse);
		                   WoodBottom_T =                                   InstaFinderUtils.SetField<Transform>("CmpTopInfo", "WoodBottom_T", DICtoUse);
		                   WoodTop_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "WoodTop_T", DICtoUse);
		                   WoodDetail001_T =                                InstaFinderUtils.SetField<Transform>("CmpTopInfo", "WoodDetail001_T", DICtoUse);
		                   WoodDetail002_T =                                InstaFinderUtils.SetField<Transform>("CmpTopInfo", "WoodDetail002_T", DICtoUse);
		                   WoodDetail003_T =                                InstaFinderUtils.SetField<Transform>("CmpTopInfo", "WoodDetail003_T", DICtoUse);
		                   Leaf001_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Leaf001_T", DICtoUse);
		                   Leaf002_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Leaf002_T", DICtoUse);
		                   Decoration_T =                                   InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Decoration_T", DICtoUse);
		                   Decoration2_T =                                  InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Decoration2_T", DICtoUse);
		                   TC_T =                                           InstaFinderUtils.SetField<Transform>("CmpTopInfo", "TC_T", DICtoUse);
		                   Gold_T =                                         InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Gold_T", DICtoUse);
		                   GoldVal_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "GoldVal_T", DICtoUse);
		                   Gems_T =                                         InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Gems_T", DICtoUse);
		                   GemsVal_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "GemsVal_T", DICtoUse);
		                   IAPButton_T =                                    InstaFinderUtils.SetField<Transform>("CmpTopInfo", "IAPButton_T", DICtoUse);
		                   MaintenanceModeContainer_T =                     InstaFinderUtils.SetField<Transform>("CmpTopInfo", "MaintenanceModeContainer_T", DICtoUse);
		                   MaintenanceModeBg_T =                            InstaFinderUtils.SetField<Transform>("CmpTopInfo", "MaintenanceModeBg_T", DICtoUse);
		                   MaintenanceModeLabel_T =                         InstaFinderUtils.SetField<Transform>("CmpTopInfo", "MaintenanceModeLabel_T", DICtoUse);
		                   NewVersionContainer_T =                          InstaFinderUtils.SetField<Transform>("CmpTopInfo", "NewVersionContainer_T", DICtoUse);
		                   NewVersionBg_T =                                 InstaFinderUtils.SetField<Transform>("CmpTopInfo", "NewVersionBg_T", DICtoUse);
		                   NewVersionLabel_T =                              InstaFinderUtils.SetField<Transform>("CmpTopInfo", "NewVersionLabel_T", DICtoUse);
		                   IAPShortcuts_T =                                 InstaFinderUtils.SetField<Transform>("CmpTopInfo", "IAPShortcuts_T", DICtoUse);
		                   Backing_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Backing_T", DICtoUse);
		                   ButtonChests_T =                                 InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonChests_T", DICtoUse);
		                   ButtonChestsBacking_T =                          InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonChestsBacking_T", DICtoUse);
		                   ButtonChestsIcon_T =                             InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonChestsIcon_T", DICtoUse);
		                   ButtonItems_T =                                  InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonItems_T", DICtoUse);
		                   ButtonItemsBacking_T =                           InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonItemsBacking_T", DICtoUse);
		                   ButtonItemsIcon_T =                              InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonItemsIcon_T", DICtoUse);
		                   ButtonGem_T =                                    InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonGem_T", DICtoUse);
		                   ButtonGemBacking_T =                             InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonGemBacking_T", DICtoUse);
		                   ButtonGemIcon_T =                                InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonGemIcon_T", DICtoUse);
		                   ButtonCoin_T =                                   InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonCoin_T", DICtoUse);
		                   ButtonCoinBacking_T =                            InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonCoinBacking_T", DICtoUse);
		                   ButtonCoinIcon_T =                               InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonCoinIcon_T", DICtoUse);
		                   ButtonExpansions_T =                             InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonExpansions_T", DICtoUse);
		                   ButtonExpansionsBacking_T =                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonExpansionsBacking_T", DICtoUse);
		                   ButtonExpansionsIcon_T =                         InstaFinderUtils.SetField<Transform>("CmpTopInfo", "ButtonExpansionsIcon_T", DICtoUse);
		                   DecorationRight_T =                              InstaFinderUtils.SetField<Transform>("CmpTopInfo", "DecorationRight_T", DICtoUse);
		                   DecorationLeft_T =                               InstaFinderUtils.SetField<Transform>("CmpTopInfo", "DecorationLeft_T", DICtoUse);
		                   TR_T =                                           InstaFinderUtils.SetField<Transform>("CmpTopInfo", "TR_T", DICtoUse);
		                   Options_T =                                      InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Options_T", DICtoUse);
		                   Status_T =                                       InstaFinderUtils.SetField<Transform>("CmpTopInfo", "Status_T", DICtoUse);
		                   StatusNotification_T =                           InstaFinderUtils.SetField<Transform>("CmpTopInfo", "StatusNotification_T", DICtoUse);
		                   QuestCheckNotif_T =                              InstaFinderUtils.SetField<Transform>("CmpTopInfo", "QuestCheckNotif_T", DICtoUse);
		                   QuestCheckNotifBG_T =                            InstaFinderUtils.SetField<Transform>("CmpTopInfo", "QuestCheckNotifBG_T", DICtoUse);
		                   QuestCheckNotifAnimP_T =                         InstaFinderUtils.SetField<Transform>("CmpTopInfo", "QuestCheckNotifAnimP_T", DICtoUse);
		                   QuestCheckNotifAnim_T =                          InstaFinderUtils.SetField<Transform>("CmpTopInfo", "QuestCheckNotifAnim_T", DICtoUse);
		                   TL_T =                                           InstaFinderUtils.SetField<Transform>("CmpTopInfo", "TL_T", DICtoUse);
		                   HeroLv_T =                                       InstaFinderUtils.SetField<Transform>("CmpTopInfo", "HeroLv_T", DICtoUse);
		                   HeroLv_L_T =                                     InstaFinderUtils.SetField<Transform>("CmpTopInfo", "HeroLv_L_T", DICtoUse);
		                   HeroXpBarBG_T =                                  InstaFinderUtils.SetField<Transform>("CmpTopInfo", "HeroXpBarBG_T", DICtoUse);
		                   HeroXpBarFill_T =                                InstaFinderUtils.SetField<Transform>("CmpTopInfo", "HeroXpBarFill_T", DICtoUse);
		                   BoostContainer_T =                               InstaFinderUtils.SetField<Transform>("CmpTopInfo", "BoostContainer_T", DICtoUse);
		                   HeroXpBarBonus_T =                               InstaFinderUtils.SetField<Transform>("CmpTopInfo", "HeroXpBarBonus_T", DICtoUse);
		                   HeroXpBarFlash_T =                               InstaFinderUtils.SetField<Transform>("CmpTopInfo", "HeroXpBarFlash_T", DICtoUse);
		                   NetworkSpinner_T =                               InstaFinderUtils.SetField<Transform>("CmpTopInfo", "NetworkSpinner_T", DICtoUse);
		                   
		                    GoldVal_UILabel =                                InstaFinderUtils.SetField<UILabel>("CmpTopInfo", "GoldVal_UILabel", DICtoUse);
		                     GemsVal_UILabel =                                InstaFinderUtils.SetField<UILabel>("CmpTopInfo", "GemsVal_UILabel", DICtoUse);
		                      MaintenanceModeLabel_UILabel =                   InstaFinderUtils.SetField<UILabel>("CmpTopInfo", "MaintenanceModeLabel_UILabel", DICtoUse);
		                       NewVersionLabel_UILabel =                        InstaFinderUtils.SetField<UILabel>("CmpTopInfo", "NewVersionLabel_UILabel", DICtoUse);
		                        HeroLv_L_UILabel =                               InstaFinderUtils.SetField<UILabel>("CmpTopInfo", "HeroLv_L_UILabel", DICtoUse);
		                        
		                          TopBg_UISprite =                                 InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "TopBg_UISprite", DICtoUse);
		                           WoodBottom_UISprite =                            InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "WoodBottom_UISprite", DICtoUse);
		                            WoodTop_UISprite =                               InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "WoodTop_UISprite", DICtoUse);
		                             WoodDetail001_UISprite =                         InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "WoodDetail001_UISprite", DICtoUse);
		                              WoodDetail002_UISprite =                         InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "WoodDetail002_UISprite", DICtoUse);
		                               WoodDetail003_UISprite =                         InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "WoodDetail003_UISprite", DICtoUse);
		                                Leaf001_UISprite =                               InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Leaf001_UISprite", DICtoUse);
		                                 Leaf002_UISprite =                               InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Leaf002_UISprite", DICtoUse);
		                                  Decoration_UISprite =                            InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Decoration_UISprite", DICtoUse);
		                                   Decoration2_UISprite =                           InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Decoration2_UISprite", DICtoUse);
		                                    Gold_UISprite =                                  InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Gold_UISprite", DICtoUse);
		                                     Gems_UISprite =                                  InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Gems_UISprite", DICtoUse);
		                                      IAPButton_UISprite =                             InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "IAPButton_UISprite", DICtoUse);
		                                       MaintenanceModeBg_UISprite =                     InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "MaintenanceModeBg_UISprite", DICtoUse);
		                                        NewVersionBg_UISprite =                          InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "NewVersionBg_UISprite", DICtoUse);
		                                         Backing_UISprite =                               InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Backing_UISprite", DICtoUse);
		                                          ButtonChestsBacking_UISprite =                   InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonChestsBacking_UISprite", DICtoUse);
		                                           ButtonChestsIcon_UISprite =                      InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonChestsIcon_UISprite", DICtoUse);
		                                            ButtonItemsBacking_UISprite =                    InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonItemsBacking_UISprite", DICtoUse);
		                                             ButtonItemsIcon_UISprite =                       InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonItemsIcon_UISprite", DICtoUse);
		                                              ButtonGemBacking_UISprite =                      InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonGemBacking_UISprite", DICtoUse);
		                                               ButtonGemIcon_UISprite =                         InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonGemIcon_UISprite", DICtoUse);
		                                                ButtonCoinBacking_UISprite =                     InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonCoinBacking_UISprite", DICtoUse);
		                                                 ButtonCoinIcon_UISprite =                        InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonCoinIcon_UISprite", DICtoUse);
		                                                  ButtonExpansionsBacking_UISprite =               InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonExpansionsBacking_UISprite", DICtoUse);
		                                                   ButtonExpansionsIcon_UISprite =                  InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "ButtonExpansionsIcon_UISprite", DICtoUse);
		                                                    DecorationRight_UISprite =                       InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "DecorationRight_UISprite", DICtoUse);
		                                                     DecorationLeft_UISprite =                        InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "DecorationLeft_UISprite", DICtoUse);
		                                                      Options_UISprite =                               InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Options_UISprite", DICtoUse);
		                                                       Status_UISprite =                                InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "Status_UISprite", DICtoUse);
		                                                        StatusNotification_UISprite =                    InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "StatusNotification_UISprite", DICtoUse);
		                                                         QuestCheckNotifBG_UISprite =                     InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "QuestCheckNotifBG_UISprite", DICtoUse);
		                                                          QuestCheckNotifAnim_UISprite =                   InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "QuestCheckNotifAnim_UISprite", DICtoUse);
		                                                           HeroLv_UISprite =                                InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "HeroLv_UISprite", DICtoUse);
		                                                            HeroXpBarBG_UISprite =                           InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "HeroXpBarBG_UISprite", DICtoUse);
		                                                             HeroXpBarFill_UISprite =                         InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "HeroXpBarFill_UISprite", DICtoUse);
		                                                              HeroXpBarBonus_UISprite =                        InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "HeroXpBarBonus_UISprite", DICtoUse);
		                                                               HeroXpBarFlash_UISprite =                        InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "HeroXpBarFlash_UISprite", DICtoUse);
		                                                                NetworkSpinner_UISprite =                        InstaFinderUtils.SetField<UISprite>("CmpTopInfo", "NetworkSpinner_UISprite", DICtoUse);
		                                                                
		QuestCheckNotifAnim_UITinyAnimator =                        InstaFinderUtils.SetField<UITinyAnimator>("CmpTopInfo", "QuestCheckNotifAnim_UITinyAnimator", DICtoUse);
		 HeroXpBarBonus_UITinyAnimator =                                InstaFinderUtils.SetField<UITinyAnimator>("CmpTopInfo", "HeroXpBarBonus_UITinyAnimator", DICtoUse);
		  HeroXpBarFlash_UITinyAnimator =                                InstaFinderUtils.SetField<UITinyAnimator>("CmpTopInfo", "HeroXpBarFlash_UITinyAnimator", DICtoUse);
		   
		   CmpTopInfo_UIWidget =                            InstaFinderUtils.SetField<UIWidget>("CmpTopInfo", "CmpTopInfo_UIWidget", DICtoUse);
		    TC_UIWidget =                                    InstaFinderUtils.SetField<UIWidget>("CmpTopInfo", "TC_UIWidget", DICtoUse);
		     TR_UIWidget =                                    InstaFinderUtils.SetField<UIWidget>("CmpTopInfo", "TR_UIWidget", DICtoUse);
		      QuestCheckNotif_UIWidget =                       InstaFinderUtils.SetField<UIWidget>("CmpTopInfo", "QuestCheckNotif_UIWidget", DICtoUse);
		       TL_UIWidget =                                    InstaFinderUtils.SetField<UIWidget>("CmpTopInfo", "TL_UIWidget", DICtoUse);

	
		// Callbacks are wired only after the bindings above, because every assignment dereferences
		// a bound button.
		Options_TinyButton.clickCallback = ShowOptionsClicked;
		Status_TinyButton.clickCallback = ShowStatusClicked;
		// The gems button only centres the shop screen when the game focus is AdventureMode; in
		// any other focus the click does nothing.
		IAPButton_TinyButton.clickCallback = delegate()
		{
			if (Game.focus == GameFocus.AdventureMode)
			{
				ScreenGame.instance.CenterTo(InnerScreenType.InnerScreenShop);
			}
		};
		// The quest notification acts only if it is visible; ClickedQuestNotif checks this itself.
		QuestCheckNotifBG_TinyButton.clickCallback = ClickedQuestNotif;
		
		
		// The shortcut bar is activated and placed at the hidden Y, so the first
		// ShowIAPShortcutBanner slides it in from off its shown spot rather than popping in place.
		IAPShortcuts_T.gameObject.SetActive(true);
		IAPShortcuts_T.SetLocalY(IAP_SHORTCUTS_HIDING_Y);
		
		// For example, with two unopened mystery chests the first one in the list gets the popup
		// and the shop does not scroll; with none, the shop scrolls to its chests.
		ButtonChestsIcon_TinyButton.clickCallback = delegate() {
			// a mystery chest the player found opens first
			List<MysteryChestInst> mysteryChests = PlayerManager.GetAllMysteryChests();
			if (mysteryChests.Count > 0) {
				UI.ShowMysteryChestPopup(mysteryChests[0], null);
				return;
			}
			InnerScreenShop.instance.ScrollToChests();
		};
		// This and the other shortcut callbacks go through InnerScreenShop.instance without a null
		// check, so they rely on the shop screen existing when the buttons are pressed.
		ButtonItemsIcon_TinyButton.clickCallback = delegate() {
			InnerScreenShop.instance.ScrollToItemsSection();
		};
		ButtonGemIcon_TinyButton.clickCallback = delegate() {
			InnerScreenShop.instance.ScrollToGemBundles();
		};
		ButtonCoinIcon_TinyButton.clickCallback = delegate() {
			InnerScreenShop.instance.ScrollToGoldSection();
		};
		ButtonExpansionsIcon_TinyButton.clickCallback = delegate() {
			InnerScreenShop.instance.ScrollToExpansionsSection();
		};
		
	}
  	    
     	/// <summary>
     	/// Static multicast event. Spawn adds each new bar's Refresh, Kill removes it, and
     	/// RefreshAll raises it so every live bar updates together.
     	/// </summary>
     	public static event Action RefreshEvent;
     
     	/// <summary>
     	/// When Unity disables this object, it is handed back to the pool.
     	/// </summary>
     	void OnDisable()
     	{
	     	ObjectPooling.Despawn(this);
     	}
     
     	/// <summary>
     	/// The order matters. Spawning triggers Awake, which binds the fields that Init and Refresh
     	/// use. Subscribing before Init means later RefreshAll calls reach this bar.
     	/// InitializeSlideouts runs last and reads the already-bound banner containers.
     	/// </summary>
     	public static CmpTopInfo Spawn(GameObject targetParent)
     	{
     		// The pool spawns the prefab at the origin with no rotation; Init then reparents it
     		// without keeping world position.
     		CmpTopInfo cmp = ObjectPooling.Spawn<CmpTopInfo>(Game.Def.uiCmpPrefabs.cmpTopInfo, Vector3.zero, Quaternion.identity);
     		RefreshEvent += cmp.Refresh;
     		cmp.Init(targetParent);
     		instance = cmp;

			cmp.InitializeSlideouts();

     		return cmp;
     	}
     	/// <summary>
     	/// Takes the reference by ref so the caller's variable is set to null after the bar is
     	/// pooled and unsubscribed from RefreshEvent.
     	/// </summary>
     	public static void Kill(ref CmpTopInfo cmp)
     	{
     		ObjectPooling.Despawn(cmp);
     		RefreshEvent -= cmp.Refresh;
     		cmp = null;
     	}

		/// <summary>
		/// Both banner states are built only when their static field is still null, so only the
		/// first spawn in a run creates them and records its own container and label. Each one is
		/// given a start time that was stashed in the static int fields if a setter ran before any
		/// bar existed.
		/// </summary>
		private void InitializeSlideouts()
		{
			if (_maintenanceInfo == null)
			{
				_maintenanceInfo = new BannerShowInfo();

				// Warning intervals written as multiples of 60: 60, 120, 300 and 600. Each is
				// tracked in shownTimeWarnings so the banner can record which ones it has already
				// shown.
				_maintenanceInfo.warningIntervals = new List<int>()
			    {
			        60,
			        2 * 60,
			        5 * 60,
			        10 * 60
			    };
				// The banner slides between Y 20 when hidden and Y -20 when showing, a 40-unit
				// move.
				_maintenanceInfo.hiddenY = 20f;
				_maintenanceInfo.showingY = -20f;
				_maintenanceInfo.shownInitial = false;
				_maintenanceInfo.shownTimeWarnings = new Dictionary<int, bool>();
				_maintenanceInfo.coroutine = null;
				_maintenanceInfo.containerTransform = this.MaintenanceModeContainer_T;
				_maintenanceInfo.label = this.MaintenanceModeLabel_UILabel;
				// Token for the banner's text; the banner uses it together with the label above.
				_maintenanceInfo.localizationToken = "ui_server_maintenance_mode_time";
				
				// Passes -1 unless SetMaintenanceModeStartTime stored a real time before this
				// state existed.
				_maintenanceInfo.SetStartTime(_maintenanceStartUnixTime);
			}
			
			if (_newVersionInfo == null)
			{
				_newVersionInfo = new BannerShowInfo();

				// Same intervals as the maintenance banner plus a fifth at 15 × 60 = 900.
				_newVersionInfo.warningIntervals = new List<int>()
			    {
			        1 * 60,
			        2 * 60,
			        5 * 60,
			        10 * 60,
					15 * 60
			    };
				_newVersionInfo.hiddenY = 20f;
				_newVersionInfo.showingY = -20f;
				_newVersionInfo.shownInitial = false;
				_newVersionInfo.shownTimeWarnings = new Dictionary<int, bool>();
				_newVersionInfo.coroutine = null;
				_newVersionInfo.containerTransform = this.NewVersionContainer_T;
				_newVersionInfo.label = this.NewVersionLabel_UILabel;
				_newVersionInfo.localizationToken = "ui_server_new_version";
				
				// Passes -1 unless SetNewVersionStartTime stored a real time before this state
				// existed.
				_newVersionInfo.SetStartTime(_newVersionStartUnixTime);
			}
		}
		
		
		/// <summary>
		/// The options popup opens only when CanShowStatusOrOptions allows it; otherwise the click
		/// is ignored.
		/// </summary>
		public void ShowOptionsClicked()
		{
			if (CanShowStatusOrOptions())
			{
				UI.ShowPopup(UISubType.PopupOptions);
			}
		}
		
		/// <summary>
		/// Opens the player status popup on its Status tab under the same gate as options.
		/// ClickedQuestNotif also routes through here.
		/// </summary>
		public void ShowStatusClicked()
		{
			if (CanShowStatusOrOptions())
			{
				UI.ShowPlayerStatusPopup(PlayerStatusTab.Status);
			}
		}
		
		/// <summary>
		/// The conditions are checked in turn and the first that applies blocks the popup: a dead
		/// or dying player in AdventureMode, an active or suspended cutscene, the tutorial, an
		/// active dialogue, a fishing event, or an item retrieval in progress. It is static so
		/// other code can ask without holding a bar.
		/// </summary>
		public static bool CanShowStatusOrOptions()
		{
			bool result = true;

			if (Game.focus == GameFocus.AdventureMode && Game.player.IsDeadOrDying())
				result = false;
			else if (CutSceneManager.cutSceneActiveOrSuspended)
				result = false;
			else if (Game.inTutorial)
				result = false;
			else if (DialogueTreeManager.dialogueActive)
				result = false;
			else if (FishingManager.fishGodCometh || PopupCaughtAFish.admiringCatch)
				result = false;
			else if(itemRetrieveInProcess)
				result = false;

			return result;
		}

     	//sets parent, anchors correctly
     	void Init(GameObject targetParent)
     	{
     		// The spinner starts hidden on every spawn; only ShowNetworkSpinner(true) brings it
     		// back.
     		UIComponents.HideSpinner(NetworkSpinner_TinyUIAnim);
     		// Alpha is reset to 1 so a pooled instance reused after Fade(…, 0, …) is visible
     		// again.
     		CmpTopInfo_UIWidget.alpha = 1f;
     		// Passing false keeps the local position, rotation and scale, so the bar sits relative
     		// to the new parent instead of keeping its world placement.
     		CmpTopInfo_T.SetParent(targetParent.transform, false);
     		CmpTopInfo_UIWidget.SetAnchor(targetParent);
			// After anchoring to the parent, the top edge is offset by UI.TOP_BAR_OFFSET.
			CmpTopInfo_UIWidget.topAnchor.absolute = UI.TOP_BAR_OFFSET;

     		// The quest notification starts transparent and inactive. QuestStepOrTaskComplete only
     		// shows it when both hold, so this reset is what lets the first one appear.
     		QuestCheckNotif_UIWidget.alpha = 0f;
			QuestCheckNotif_T.gameObject.SetActive(false);
     		
     		// Fills the labels and bars right away, so the bar doesn't show prefab values until
     		// the next RefreshAll.
     		Refresh();
     	}
     	/// <summary>
     	/// Fades the whole bar's alpha from one value to another over the given time, run through
     	/// Game.StartCR rather than this component's StartCoroutine.
     	/// </summary>
     	public void Fade(float from, float to, float time)
     	{
     		Game.StartCR(CALNEVEL.Utils.Coroutines.Fade(CmpTopInfo_UIWidget, from, to, time));
     	}
     	/// <summary>
     	/// The null check covers the case where no bar is spawned, since the event has no
     	/// subscribers then.
     	/// </summary>
     	public static void RefreshAll()
     	{
     		if (RefreshEvent != null)
     			RefreshEvent();
     	}
     	/// <summary>
     	/// Rebuilds the bar from PlayerManager data: level text, XP fill, gold and gems, then the
     	/// XP blessing state and the status notification dot.
     	/// </summary>
     	void Refresh()
     	{
     		CharacterClassInst characterClassInst = PlayerManager.CurrentClassInst;
     		
     		// The level label shows the level taken from the level def looked up for the current
     		// class's level, not the class level directly.
     		CharacterLevelDef characterLevelDef = DefManager.GetLevelDef(characterClassInst.level);
     		HeroLv_L_UILabel.text = characterLevelDef.level.ToString();
     		
     		// For example, with XpProgress 0.4 below the max level, the bar is 40% full with the
     		// class fill sprite. At DefManager.MaxLevel, progress is ignored and the bar is drawn
     		// full with the plain sprite.
     		float fill = characterClassInst.XpProgress;
     		string fillSprite = "exp_bar_fill_class";
     		if (characterClassInst.level == DefManager.MaxLevel)
     		{
	     		fill = 1f;
	     		fillSprite = "exp_bar";
     		}
     		HeroXpBarFill_UISprite.fillAmount = fill;
     		HeroXpBarFill_UISprite.spriteName = fillSprite;
     		
     		
     		// The old texts are read before they are overwritten, so the comparisons below can
     		// tell whether the shown amount changed.
     		string goldStr = GoldVal_UILabel.text;
     		string gemsStr = GemsVal_UILabel.text;

     		GoldVal_UILabel.text = PlayerManager.Gold.ToString();
     		GemsVal_UILabel.text = PlayerManager.Gems.ToString();

			// Maxed gold is drawn in the rare-rarity colour, and gold below the cap in white. The
			// colour is reassigned on every Refresh, so leaving the cap restores white.
			if (PlayerManager.IsGoldMaxed())
			{
				GoldVal_TinyLabel.Color = UILabelColorType.RarityRare;
			}
			else
			{
				GoldVal_TinyLabel.Color = UILabelColorType.White;
			}

     		// The label pops only when its text changes. For example, gold going from 150 to 175
     		// pops the gold label, while a Refresh with the same gold and gems pops neither.
     		if (goldStr != GoldVal_UILabel.text)
				CALNEVEL.Utils.Coroutines.Pop(GoldVal_UILabel.transform, 0.1f, 0.1f);

     		if (gemsStr != GemsVal_UILabel.text)
				CALNEVEL.Utils.Coroutines.Pop(GemsVal_UILabel.transform, 0.1f, 0.1f);

     		// The blessing is fetched again on every Refresh so that one gained or lost since the
     		// last call is noticed.
     		_xpBlessing = PlayerManager.GetBlessingInst(DefIDs.XP_Bup);

     		// A live blessing while the bonus is off starts the flash-then-bonus sequence. If the
     		// bonus is on and the blessing is gone or expired, the fade-out starts instead.
     		if (!_xpBlessingActive && _xpBlessing != null && !_xpBlessing.Expired)
     		{
     			StartXPBonus();
     		}
     		else if(_xpBlessingActive)
			{
     			if (_xpBlessing == null || _xpBlessing.Expired)
				{
     				StartCoroutine(StopXPBonusCR());
				}
     		}
			// Visibility follows the flag. While the flash is still playing the flag is false, so
			// the overlay stays hidden until StartXPBonusCR turns it on.
			HeroXpBarBonus_T.SetActive(_xpBlessingActive);

     		CheckForStatusNotifications();
     	}

     	/// <summary>
     	/// Shows the status dot when any quest has new steps and hides it otherwise. Refresh calls
     	/// it each time, and it is public so others can call it directly.
     	/// </summary>
     	public void CheckForStatusNotifications()
     	{
	     	bool _questWantsUpdate = QuestManager.IsOneQuestWithNewSteps();

	     	StatusNotification_T.gameObject.SetActive(_questWantsUpdate);

     	}

     	/// <summary>
     	/// Runs only when the notification is both inactive and fully transparent. A call that
     	/// comes while it is showing, or while HideQuestNotifCR is still fading it out (the object
     	/// stays active until the fade ends), is ignored rather than restarting it.
     	/// </summary>
     	public void QuestStepOrTaskComplete()
     	{
     		if (!QuestCheckNotif_T.gameObject.activeInHierarchy && QuestCheckNotif_UIWidget.alpha <= 0f)
        	{
				QuestCheckNotif_T.gameObject.SetActive(true);
				StartCoroutine(ShowQuestNotifCR());
        	}
     	}

     	/// <summary>
     	/// Acts only when the notification is active and not fully faded. It starts the fade-out
     	/// and opens the status popup, which may still be blocked by CanShowStatusOrOptions even
     	/// though the fade goes ahead.
     	/// </summary>
     	public void ClickedQuestNotif()
     	{
     		if (QuestCheckNotif_T.gameObject.activeInHierarchy && QuestCheckNotif_UIWidget.alpha > 0.0f)
			{
				StartCoroutine(HideQuestNotifCR());
                ShowStatusClicked();
			}
     	}

     	/// <summary>
     	/// Fades the quest notification in from alpha 0 to 1 over 0.3 seconds; the object must
     	/// already be active for the coroutine to run.
     	/// </summary>
     	public IEnumerator ShowQuestNotifCR()
     	{
     		yield return CALNEVEL.Utils.Coroutines.Fade(QuestCheckNotif_UIWidget, 0f, 1f, 0.3f);
     	}

     	/// <summary>
     	/// Fades out over 0.3 seconds, then deactivates. This leaves both conditions of
     	/// QuestStepOrTaskComplete true again, so the next completed step can show it.
     	/// </summary>
     	public IEnumerator HideQuestNotifCR()
     	{
     		yield return CALNEVEL.Utils.Coroutines.Fade(QuestCheckNotif_UIWidget, 1f, 0f, 0.3f);
     		QuestCheckNotif_T.gameObject.SetActive(false);
     	}

     	/// <summary>
     	/// Passes the bound spinner to UIComponents to show it when show is true and hide it
     	/// otherwise.
     	/// </summary>
     	public void ShowNetworkSpinner(bool show)
     	{
     		if (show)
     			UIComponents.ShowSpinner(NetworkSpinner_TinyUIAnim);
     		else
     			UIComponents.HideSpinner(NetworkSpinner_TinyUIAnim);
     	}
     	
     	/// <summary>
     	/// Advanced by an outside caller with the frame's delta time. The banners are ticked only
     	/// once InitializeSlideouts has created them.
     	/// </summary>
     	public void Tick(float dt)
     	{
			if(_newVersionInfo != null)
	     		_newVersionInfo.Tick(dt);
			
			if(_maintenanceInfo != null)
     			_maintenanceInfo.Tick(dt);

			// Checked every tick as well as in Refresh, because a blessing can expire without
			// anything raising RefreshEvent. StopXPBonusCR clears the flag at once, so later ticks
			// do not start a second stop.
			if (_xpBlessingActive)
			{
				if (_xpBlessing == null || _xpBlessing.Expired)
				{
					StartCoroutine(StopXPBonusCR());
				}
			}
			
			// Only while the shop is the selected inner screen, the expansion shortcut is drawn
			// normally when the shop's expansion section has items and in the disabled colour when
			// it is empty. The colour is left as it was while another screen is selected.
			if (InnerScreenShop.instance != null && ScreenGame.selectedInnerScreen == InnerScreenShop.instance)
				{
					bool hasExpansions = (InnerScreenShop.instance.expansionSection.sectionData.shopItems.Count > 0);
					Color expansionColor = hasExpansions ? Color.white : Colors.DISABLED_COLOR;
					
					ButtonExpansionsIcon_UISprite.color = expansionColor;
					ButtonExpansionsBacking_UISprite.color = expansionColor;
				}
     	}

		/// <summary>
		/// -1 is ignored. Otherwise the time goes straight to the banner if it exists, or is stored
		/// for InitializeSlideouts. For example, a call with 500 before any bar has spawned leaves
		/// _newVersionStartUnixTime at 500, which the first spawn then passes to SetStartTime.
		/// </summary>
		public static void SetNewVersionStartTime(int startTime)
		{
			if (startTime != -1)
			{
				if (_newVersionInfo != null)
					_newVersionInfo.SetStartTime(startTime);
				else
					_newVersionStartUnixTime = startTime;
			}
		}
		
		/// <summary>
		/// Same rules as SetNewVersionStartTime, applied to the maintenance banner and its pending
		/// start time.
		/// </summary>
		public static void SetMaintenanceModeStartTime(int startTime)
		{
			if (startTime != -1)
			{
				if (_maintenanceInfo != null)
					_maintenanceInfo.SetStartTime(startTime);
				else
					_maintenanceStartUnixTime = startTime;
			}
		}

	     /// <summary>
	     /// Does nothing while the bonus is already active. Otherwise it refetches the blessing if
	     /// the cached one is missing or expired, then starts the flash sequence whatever that
	     /// lookup returned. If the blessing is still missing, the next Tick or Refresh sees the
	     /// active flag without a live blessing and starts the fade-out.
	     /// </summary>
	     public void StartXPBonus()
	     {
	     	if (!_xpBlessingActive)
	     	{
	     		if (_xpBlessing == null || _xpBlessing.Expired)
		     		_xpBlessing = PlayerManager.GetBlessingInst(DefIDs.XP_Bup);

				StartCoroutine(StartXPBonusCR());
			}
		 }

		/// <summary>
		/// The flash plays for exactly its clip's TotalTime before the bonus overlay replaces it,
		/// and the active flag is set only at the end, once the overlay is showing.
		/// </summary>
		private IEnumerator StartXPBonusCR()
		{
			this.HeroXpBarFlash_T.SetActive(true);
			HeroXpBarFlash_UITinyAnimator.Play();
			yield return new WaitForSeconds(HeroXpBarFlash_UITinyAnimator.clip.TotalTime);

			HeroXpBarFlash_T.SetActive(false);
			//sprite
			HeroXpBarBonus_UISprite.color = Color.white;
			HeroXpBarBonus_T.SetActive(true);
			HeroXpBarBonus_UITinyAnimator.Play();
			_xpBlessingActive = true;
		}

		/// <summary>
		/// State is cleared before the fade, so during the 0.5-second fade Refresh and Tick see the
		/// bonus as off and start no second stop.
		/// </summary>
		private IEnumerator StopXPBonusCR()
		{
			_xpBlessing = null;
			_xpBlessingActive = false;

			yield return CALNEVEL.Utils.Coroutines.Fade(HeroXpBarBonus_UISprite, 1f, 0f, XP_BLESSING_FADE_TIME);
			HeroXpBarBonus_T.SetActive(false);
			HeroXpBarBonus_UITinyAnimator.Play();
		}
		
		/// <summary>
		/// Stops any slide still running, so a show and a hide never move the bar at the same time;
		/// otherwise the older slide could keep pulling it the other way.
		/// </summary>
		private void StopIAPShortcutsCoroutine()
		{
			if (_moveIAPShortcutsBarCR != null)
			{
				StopCoroutine(_moveIAPShortcutsBarCR);
				_moveIAPShortcutsBarCR = null;
			}
		}
		
		/// <summary>
		/// Cancels a running slide and starts sliding the bar to its shown Y, keeping the handle
		/// for the next cancel.
		/// </summary>
		public void ShowIAPShortcutBanner()
		{
			StopIAPShortcutsCoroutine();
			_moveIAPShortcutsBarCR = StartCoroutine(ShowIAPShortcutsCR());
		}

		/// <summary>
		/// Moves from wherever the bar is now, so reversing a hide halfway starts from that
		/// midpoint. It still takes the full 0.25 seconds and forces local X and Z to 0.
		/// </summary>
		private IEnumerator ShowIAPShortcutsCR()
		{
			yield return CALNEVEL.Utils.Coroutines.Move(IAPShortcuts_T, IAPShortcuts_T.localPosition, new Vector3(0f, IAP_SHORTCUTS_SHOWING_Y, 0f), IAP_SHORTCUTS_SLIDE_TIME);
		}
		
		/// <summary>
		/// Cancels a running slide and starts sliding the bar back to its hidden Y, keeping the
		/// handle for the next cancel.
		/// </summary>
		public void HideIAPShortcutBanner()
		{
			StopIAPShortcutsCoroutine();
			_moveIAPShortcutsBarCR = StartCoroutine(HideIAPShortcutsCR());
		}
		
		/// <summary>
		/// Moves from the current local position to Y 50 over 0.25 seconds, with X and Z set to 0
		/// as in the show slide.
		/// </summary>
		private IEnumerator HideIAPShortcutsCR()
		{
			yield return CALNEVEL.Utils.Coroutines.Move(IAPShortcuts_T, IAPShortcuts_T.localPosition, new Vector3(0f, IAP_SHORTCUTS_HIDING_Y, 0f), IAP_SHORTCUTS_SLIDE_TIME);
		}
}
}
