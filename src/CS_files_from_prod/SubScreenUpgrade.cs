/*
 * Drives the upgrade pop-up for a tool or an ability. SetContent stores the incoming request in
 * static fields, and Init then calls RefreshStatus, which reads the current level and decides the
 * cost and requirement flags. RefreshStatus also rebuilds the material and description components
 * and sets the labels and the Buy button. Buy either sends the server request straight away or,
 * when only the minimum is met, opens the not-enough-gold popup. A successful response runs
 * LevelUpSequence, which animates, calls the request's level-up delegate and refreshes again. The
 * static inRequest and inAnimation flags block buying, closing and Escape while a request or an
 * animation is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{  
	public class SubScreenUpgrade : UIBase
	{
		/// <summary>
		/// Screen state is held in static fields, so it is shared by every instance. SetContent
		/// must run before Init, because RefreshStatus dereferences currentRequest and
		/// currentUpgradeData.
		/// </summary>
		public static UpgradeSubScreenRequest currentRequest;
		public static UpgradeDef currentUpgradeData;
		public static List<ItemIdCountPair> missingMaterials;
		public static List<ItemIdCountPair> currentRequirements;
		public static List<UpgradeDesc> currentUpgradeDescs;
		public static int currentLevel;

		/// <summary>
		/// These flags are recomputed by each RefreshStatus call and then read by Buy and by the
		/// label and button setup.
		/// </summary>
		public static bool meetsLevelReq;
		public static bool meetsCurrencyReq;
		public static bool meetsMaterialReq;
		public static bool meetsAllReq;
		/// <summary>
		/// True when the level requirement is met, the level is not max, and either the currency is
		/// sufficient or the currency is Gold; materials are not part of this check.
		/// </summary>
		public static bool meetsMinimumReq;
		public static bool maxLevel;

		public static int currentCost;

		public static CurrencyType currentCurrency;

		/// <summary>
		/// Loaded on the first level-up and then reused for later ones.
		/// </summary>
		public static UITinyAnimClip starBurstClip;

		/// <summary>
		/// Set by UpgradeRequest and cleared in OnUpgradeResponse; inAnimation is held by the show
		/// and level-up coroutines.
		/// </summary>
		public static bool inRequest;
		public static bool inAnimation;

		/// <summary>
		/// Duration used by the fades of the buy container, the subtitle and the flash sprite.
		/// </summary>
		public const float FLASH_TIME = 0.3f;

		/// <summary>
		/// Spawned components from the last refresh; RefreshStatus cleans these lists before it
		/// spawns new ones.
		/// </summary>
		public static List<CmpUpgradeMat> cmpUpgradeMats = new List<CmpUpgradeMat>();
		public static List<CmpUpgradeType> cmpUpgradeTypes = new List<CmpUpgradeType>();

		/// <summary>
		/// Filled in Awake by looking up components by name, not serialized by Unity.
		/// </summary>
		[NonSerialized]public BoxCollider2D Buy_BoxCollider2D;
		[NonSerialized]public BoxCollider2D Close_BoxCollider2D;
		[NonSerialized]public SubScreenUpgrade SubScreenUpgrade_SubScreenUpgrade;
		[NonSerialized]public TinyButton Buy_TinyButton;
		[NonSerialized]public TinyButton Close_TinyButton;
		[NonSerialized]public TinyLabel BuyVal_TinyLabel;
		[NonSerialized]public TinyLabel ThingName_TinyLabel;
		[NonSerialized]public TinyLabel ThingNextLevel_TinyLabel;
		[NonSerialized]public TinyLabel ThingReqTitle_TinyLabel;
		[NonSerialized]public TinyLabel ThingReqSubTitle_TinyLabel;
		[NonSerialized]public TinyLabel Title_TinyLabel;
		[NonSerialized]public TinyLabel MaxLevel_TinyLabel;
		[NonSerialized]public TinyLabel UpgradeText_TinyLabel;
		[NonSerialized]public TinyUIAnim WaitingSpinner_TinyUIAnim;
		[NonSerialized]public Transform SubScreenUpgrade_T;
		[NonSerialized]public Transform BGDim_T;
		[NonSerialized]public Transform Main_T;
		[NonSerialized]public Transform InnerBG_T;
		[NonSerialized]public Transform BG_T;
		[NonSerialized]public Transform BuyContainer_T;
		[NonSerialized]public Transform Buy_T;
		[NonSerialized]public Transform BuyVal_T;
		[NonSerialized]public Transform BuyIcon_T;
		[NonSerialized]public Transform WaitingSpinner_T;
		[NonSerialized]public Transform Close_T;
		[NonSerialized]public Transform CloseIcon_T;
		[NonSerialized]public Transform ThingName_T;
		[NonSerialized]public Transform ThingNextLevel_T;
		[NonSerialized]public Transform ThingFrame_T;
		[NonSerialized]public Transform ThingIcon_T;
		[NonSerialized]public Transform ThingFlash_T;
		[NonSerialized]public Transform ThingReqTitle_T;
		[NonSerialized]public Transform ThingReqSubTitle_T;
		[NonSerialized]public Transform UpgradesGrid_T;
		[NonSerialized]public Transform RequirementsGrid_T;
		[NonSerialized]public Transform TitleBar_T;
		[NonSerialized]public Transform Title_T;
		[NonSerialized]public Transform Filligree3_T;
		[NonSerialized]public Transform Filligree4_T;
		[NonSerialized]public Transform Filligree1_T;
		[NonSerialized]public Transform Filligree2_T;
		[NonSerialized]public Transform MaxLevel_T;
		[NonSerialized]public Transform UpgradeText_T;
		[NonSerialized]public UIGrid UpgradesGrid_UIGrid;
		[NonSerialized]public UIGrid RequirementsGrid_UIGrid;
		[NonSerialized]public UILabel BuyVal_UILabel;
		[NonSerialized]public UILabel ThingName_UILabel;
		[NonSerialized]public UILabel ThingNextLevel_UILabel;
		[NonSerialized]public UILabel ThingReqTitle_UILabel;
		[NonSerialized]public UILabel ThingReqSubTitle_UILabel;
		[NonSerialized]public UILabel Title_UILabel;
		[NonSerialized]public UILabel MaxLevel_UILabel;
		[NonSerialized]public UILabel UpgradeText_UILabel;
		[NonSerialized]public UIPanel SubScreenUpgrade_UIPanel;
		[NonSerialized]public UISprite BGDim_UISprite;
		[NonSerialized]public UISprite InnerBG_UISprite;
		[NonSerialized]public UISprite BG_UISprite;
		[NonSerialized]public UISprite Buy_UISprite;
		[NonSerialized]public UISprite BuyIcon_UISprite;
		[NonSerialized]public UISprite WaitingSpinner_UISprite;
		[NonSerialized]public UISprite Close_UISprite;
		[NonSerialized]public UISprite CloseIcon_UISprite;
		[NonSerialized]public UISprite ThingFrame_UISprite;
		[NonSerialized]public UISprite ThingIcon_UISprite;
		[NonSerialized]public UISprite ThingFlash_UISprite;
		[NonSerialized]public UISprite TitleBar_UISprite;
		[NonSerialized]public UISprite Filligree3_UISprite;
		[NonSerialized]public UISprite Filligree4_UISprite;
		[NonSerialized]public UISprite Filligree1_UISprite;
		[NonSerialized]public UISprite Filligree2_UISprite;
		[NonSerialized]public UIWidget Main_UIWidget;
		[NonSerialized]public UIWidget BuyContainer_UIWidget;
		
		/// <summary>
		/// Collects the components under this object into a dictionary, then fetches each field
		/// using the class name and a key string equal to the field's own name. Renaming a field
		/// therefore also means changing its key string. Finally it sets both transition positions
		/// and wires the two buttons.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, Component> __mycmps;
			InstaFinderUtils.DicAll(gameObject, out __mycmps);
			Buy_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenUpgrade", "Buy_BoxCollider2D", __mycmps);
			Close_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenUpgrade", "Close_BoxCollider2D", __mycmps);
			SubScreenUpgrade_SubScreenUpgrade = InstaFinderUtils.SetField<SubScreenUpgrade>("SubScreenUpgrade", "SubScreenUpgrade_SubScreenUpgrade", __mycmps);
			Buy_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenUpgrade", "Buy_TinyButton", __mycmps);
			Close_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenUpgrade", "Close_TinyButton", __mycmps);
			BuyVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "BuyVal_TinyLabel", __mycmps);
			ThingName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "ThingName_TinyLabel", __mycmps);
			ThingNextLevel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "ThingNextLevel_TinyLabel", __mycmps);
			ThingReqTitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "ThingReqTitle_TinyLabel", __mycmps);
			ThingReqSubTitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "ThingReqSubTitle_TinyLabel", __mycmps);
			Title_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "Title_TinyLabel", __mycmps);
			MaxLevel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "MaxLevel_TinyLabel", __mycmps);
			UpgradeText_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenUpgrade", "UpgradeText_TinyLabel", __mycmps);
			WaitingSpinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenUpgrade", "WaitingSpinner_TinyUIAnim", __mycmps);
			SubScreenUpgrade_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "SubScreenUpgrade_T", __mycmps);
			BGDim_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "BGDim_T", __mycmps);
			Main_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Main_T", __mycmps);
			InnerBG_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "InnerBG_T", __mycmps);
			BG_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "BG_T", __mycmps);
			BuyContainer_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "BuyContainer_T", __mycmps);
			Buy_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Buy_T", __mycmps);
			BuyVal_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "BuyVal_T", __mycmps);
			BuyIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "BuyIcon_T", __mycmps);
			WaitingSpinner_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "WaitingSpinner_T", __mycmps);
			Close_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Close_T", __mycmps);
			CloseIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "CloseIcon_T", __mycmps);
			ThingName_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingName_T", __mycmps);
			ThingNextLevel_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingNextLevel_T", __mycmps);
			ThingFrame_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingFrame_T", __mycmps);
			ThingIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingIcon_T", __mycmps);
			ThingFlash_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingFlash_T", __mycmps);
			ThingReqTitle_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingReqTitle_T", __mycmps);
			ThingReqSubTitle_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "ThingReqSubTitle_T", __mycmps);
			UpgradesGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "UpgradesGrid_T", __mycmps);
			RequirementsGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "RequirementsGrid_T", __mycmps);
			TitleBar_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "TitleBar_T", __mycmps);
			Title_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Title_T", __mycmps);
			Filligree3_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Filligree3_T", __mycmps);
			Filligree4_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Filligree4_T", __mycmps);
			Filligree1_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Filligree1_T", __mycmps);
			Filligree2_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "Filligree2_T", __mycmps);
			MaxLevel_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "MaxLevel_T", __mycmps);
			UpgradeText_T = InstaFinderUtils.SetField<Transform>("SubScreenUpgrade", "UpgradeText_T", __mycmps);
			UpgradesGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenUpgrade", "UpgradesGrid_UIGrid", __mycmps);
			RequirementsGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenUpgrade", "RequirementsGrid_UIGrid", __mycmps);
			BuyVal_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "BuyVal_UILabel", __mycmps);
			ThingName_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "ThingName_UILabel", __mycmps);
			ThingNextLevel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "ThingNextLevel_UILabel", __mycmps);
			ThingReqTitle_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "ThingReqTitle_UILabel", __mycmps);
			ThingReqSubTitle_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "ThingReqSubTitle_UILabel", __mycmps);
			Title_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "Title_UILabel", __mycmps);
			MaxLevel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "MaxLevel_UILabel", __mycmps);
			UpgradeText_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenUpgrade", "UpgradeText_UILabel", __mycmps);
			SubScreenUpgrade_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenUpgrade", "SubScreenUpgrade_UIPanel", __mycmps);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "BGDim_UISprite", __mycmps);
			InnerBG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "InnerBG_UISprite", __mycmps);
			BG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "BG_UISprite", __mycmps);
			Buy_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "Buy_UISprite", __mycmps);
			BuyIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "BuyIcon_UISprite", __mycmps);
			WaitingSpinner_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "WaitingSpinner_UISprite", __mycmps);
			Close_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "Close_UISprite", __mycmps);
			CloseIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "CloseIcon_UISprite", __mycmps);
			ThingFrame_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "ThingFrame_UISprite", __mycmps);
			ThingIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "ThingIcon_UISprite", __mycmps);
			ThingFlash_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "ThingFlash_UISprite", __mycmps);
			TitleBar_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "TitleBar_UISprite", __mycmps);
			Filligree3_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "Filligree3_UISprite", __mycmps);
			Filligree4_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "Filligree4_UISprite", __mycmps);
			Filligree1_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "Filligree1_UISprite", __mycmps);
			Filligree2_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenUpgrade", "Filligree2_UISprite", __mycmps);
			Main_UIWidget = InstaFinderUtils.SetField<UIWidget>("SubScreenUpgrade", "Main_UIWidget", __mycmps);
			BuyContainer_UIWidget = InstaFinderUtils.SetField<UIWidget>("SubScreenUpgrade", "BuyContainer_UIWidget", __mycmps);
			
			// TransInCR and TransOutCR only animate when these positions are not None.
			transInPos = UIPosition.BottomCenter;
			transOutPos = UIPosition.BottomCenter;
			Close_TinyButton.clickCallback = TryClose;

			Buy_TinyButton.clickCallback = Buy;
		}

		/// <summary>
		/// Both fields are cleared first, so any request that is not an UpgradeSubScreenRequest
		/// leaves them null.
		/// </summary>
		public override void SetContent(UIRequest request)
		{
			currentUpgradeData = null;
			currentRequest = null;

			// The as-cast yields null for other request types, which skips the whole block.
			if(request as UpgradeSubScreenRequest != null)
			{
				currentRequest = request as UpgradeSubScreenRequest;
				ThingName_UILabel.text = currentRequest.name;
				ThingIcon_UISprite.spriteName = currentRequest.spriteName;
				ThingIcon_UISprite.atlas = currentRequest.iconAtlas;
				currentUpgradeData = currentRequest.upgradeData;
			}
		}

		/// <summary>
		/// Starts with the spinner hidden, then builds all content from the stored request.
		/// </summary>
		public override void Init()
		{
			base.Init();

			UIComponents.HideSpinner(WaitingSpinner_TinyUIAnim);

			RefreshStatus();

			// Make the background cover the screen regardless of actual resolution
			UI.SetMaxDimensions(BGDim_UISprite);
		}

		/// <summary>
		/// upgraded is passed as true only from LevelUpSequence. In that case the existing
		/// description components are kept, because their bars have just been animated, and only
		/// the material components are rebuilt.
		/// </summary>
		private void RefreshStatus(bool upgraded = false)
		{
			ThingReqSubTitle_TinyLabel.gameObject.SetActive(false);
			// The level comes from the request's delegate, so it reflects the live tool or ability
			// instance.
			currentLevel = currentRequest.GetCurrentLevel();
			currentUpgradeData.GetCurrencyAndCost(currentLevel, out currentCurrency, out currentCost);

			meetsLevelReq = currentUpgradeData.CanUpgrade(currentLevel);
			meetsCurrencyReq = currentUpgradeData.HasEnoughCurrency(currentLevel);
			meetsMaterialReq = currentUpgradeData.HasEnoughMaterials(currentLevel, out missingMaterials);
			// Exact equality with DefManager.MaxLevel marks the final level, which hides Buy and
			// shows the max-level label.
			maxLevel = currentLevel == DefManager.MaxLevel;

			// Example: the level is allowed and the gold is enough, but one material is missing.
			// meetsAllReq is false, so Buy goes through the popup instead of sending directly.
			meetsAllReq = meetsLevelReq && meetsCurrencyReq && meetsMaterialReq && !maxLevel;

			// This reduces to meetsCurrencyReq or Gold. For example, a gem cost the player cannot
			// afford gives false, which shows the price in red and makes Buy do nothing.
			meetsMinimumReq = meetsLevelReq && !maxLevel && (meetsCurrencyReq || (!meetsCurrencyReq && currentCurrency == CurrencyType.Gold));

			// This call assigns missingMaterials again; the loop below and the popup use this
			// second value.
			currentUpgradeData.GetCurrentRequirements(currentLevel, out currentRequirements, out missingMaterials, out currentUpgradeDescs);

			// Only do a full cleanup if not just upgraded (or at max level), otherwise just the materials
			UIComponents.CleanupTinyCmpList(cmpUpgradeMats);

			// The description list is cleared on a fresh open, or after an upgrade that reached
			// max level, where no descriptions are rebuilt.
			if(!upgraded || maxLevel)
				UIComponents.CleanupTinyCmpList(cmpUpgradeTypes);

			// Set up requirements
			for(int i = 0; i < currentRequirements.Count; ++i)
			{
				ItemIdCountPair itemPair = currentRequirements[i];
				ItemDef itemDef = DefManager.GetItemDef(itemPair.itemDefId);

				// A requirement whose item def is not found gets no component, so cmpUpgradeMats
				// can hold fewer entries than currentRequirements.
				if(itemDef == null)
					continue;

				// Spawned under the requirements grid; RequirementsGrid_UIGrid.Reposition below
				// lays the components out.
				var mat = CmpUpgradeMat.Spawn(RequirementsGrid_T);
				bool hasEnough = true;

				// Check if missing req
				for(int j = 0; j < missingMaterials.Count; ++j)
				{
					// A material is marked short if its id appears anywhere in missingMaterials.
					if(missingMaterials[j].itemDefId == itemPair.itemDefId)
						hasEnough = false;
				}

				// Send a reference through so the item can be shown
				mat.SetContent(Game.def.uiAtlas, itemDef.IconSpriteName, itemDef.FrameSpriteName, itemPair.count, hasEnough, itemDef);

				cmpUpgradeMats.Add(mat);
			}

			// Descriptions are built only on a fresh open, because after an upgrade the kept
			// components have already been advanced.
			if(!maxLevel && !upgraded)
			{
				// Set up descriptions
				for(int i = 0; i < currentUpgradeDescs.Count; ++i)
				{
					UpgradeDesc uDesc = currentUpgradeDescs[i];
					var upgradeType = CmpUpgradeType.Spawn(UpgradesGrid_T);

					// Set up bars
					float startRatio = uDesc.GetRatio(currentLevel);
					// The bar runs from the current level's ratio to the next level's ratio; for
					// example, at level 2 it uses GetRatio(2) and GetRatio(3).
					float endRatio = uDesc.GetRatio(currentLevel + 1);

					// Set up desc and value
					bool isBonus = false;
					string currentAmountString = uDesc.GetNewAmountString(currentLevel, out isBonus);

					upgradeType.SetContent(uDesc, uDesc.GetBarSprite(), uDesc.GetGlowBarSprite(), startRatio, endRatio, currentAmountString);
					cmpUpgradeTypes.Add(upgradeType);
				}
			}
				
			// Show materials if still has some
			if(currentRequirements.Count > 0 && !maxLevel)
				StartCoroutine(ShowCurrentRequirementsCR());
			else
			{
				// With no requirements, or at max level, no material animation runs; the subtitle
				// is shown and faded in instead.
				ThingReqSubTitle_TinyLabel.gameObject.SetActive(true);
				ThingReqSubTitle_TinyLabel.Fade(0, 1, FLASH_TIME);
			}

			// Both grids are laid out after spawning so the new children are positioned.
			UpgradesGrid_UIGrid.Reposition();
			RequirementsGrid_UIGrid.Reposition();

			// At max level the max-level text is used. Otherwise {LEVEL} is replaced with
			// currentLevel, so level 3 puts "3" in the localized string.
			string nextLevelName = maxLevel ? LocalizationManager.GetText("ui_common_maxlevel") : LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", currentLevel.ToString());

			// Only Tool and Ability get a suffix; any other upgrade type keeps the bare level
			// text.
			switch(currentRequest.upgradeType)
			{
				case UpgradeType.Tool:
					nextLevelName += " " + LocalizationManager.GetText("ui_common_tool");
					break;
				case UpgradeType.Ability:
					nextLevelName += " " + LocalizationManager.GetText("ui_common_ability");
					break;
			}

			ThingNextLevel_UILabel.text = nextLevelName;

			ThingNextLevel_TinyLabel.FlashNPopText(0.2f, 0.1f);

			MaxLevel_T.SetActive(maxLevel);

			// If the level we want isn't available yet!
			UpgradeText_T.SetActive(!meetsLevelReq && !maxLevel);

			// Set up buy stuff
			BuyIcon_UISprite.spriteName = currentCurrency.GetIconName();
			BuyIcon_UISprite.MakePixelPerfect();

			BuyVal_UILabel.text = "" + currentCost;
			// The price turns red whenever Buy would do nothing, that is, when meetsMinimumReq is
			// false.
			BuyVal_TinyLabel.Color = meetsMinimumReq ? UILabelColorType.Default : UILabelColorType.Red;

			// The buy button is shown only when the level requirement is met and the level is not
			// max.
			Buy_T.gameObject.SetActive(meetsLevelReq && !maxLevel);
		}

		/// <summary>
		/// Closing is blocked only while a server request is pending.
		/// </summary>
		private void TryClose()
		{
			if(inRequest)
				return;

			Close();
		}

		/// <summary>
		/// Does nothing without upgrade data, or while a request or an animation is running. It
		/// sends directly when every requirement is met and uses the popup when only the minimum is
		/// met.
		/// </summary>
		private void Buy()
		{
			// If all requirements are met, just go and level up, otherwise call the popup for more gold
			if(currentUpgradeData == null || inRequest || inAnimation)
				return;

			if(meetsAllReq)
				UpgradeRequest();
			else if(meetsMinimumReq)
			{
				// Passes the cost, a callback that sends the upgrade, a callback that opens the
				// gem screen (whose own callback centres the game screen on the inventory), and
				// the missing materials.
				UI.ShowNotEnoughGoldPopup("UpgradeToolOrAbility",currentCost, 
					// Upgrade success
					() => UpgradeRequest(),
					// Getting more gold
					() => UI.ShowNotEnoughGems(true, 
					() =>
					{
						ScreenGame.instance.CenterTo(InnerScreenType.InnerScreenInventory);
					}),
					missingMaterials
				);
			}
		}	

		/// <summary>
		/// Locks the screen with inRequest and the spinner, fades out the buy container and sends
		/// the request; OnUpgradeResponse undoes all three.
		/// </summary>
		private void UpgradeRequest()
		{
			UIComponents.ShowSpinner(WaitingSpinner_TinyUIAnim);

			inRequest = true;
			
			var req = new UpgradeRequest()
			{
				function = "PlayerService.UpgradeRequest", 
				upgradeType = currentRequest.upgradeType, 
				defId = currentRequest.defId 	
			};

			// Fade the container to make it look unusable while the request is in progress.
			StartCoroutine(BuyContainer_UIWidget.Fade(1, 0, FLASH_TIME));
			
			// OnUpgradeResponse receives the raw JSON reply.
			ServerManager.SendRequest(req, OnUpgradeResponse);
		}

		/// <summary>
		/// On success it applies the server balances, removes this level's materials locally and
		/// starts LevelUpSequence. On failure it only fades the buy container back in. Either way
		/// the spinner is hidden and inRequest is cleared.
		/// </summary>
		private void OnUpgradeResponse(string json)
		{
			var res = JsonUtility.FromJson<UpgradeResponse>(json);

			if(res.success)
			{
				// Update player gold and gems
				PlayerManager.SetGoldAndGemsFromServer(res.goldBalance, res.gemBalance, true);
				// remove items from player (local so we can fade it out).
				currentUpgradeData.RemoveCurrentMaterials(currentLevel);
				// Unity runs the coroutine up to its first yield inside StartCoroutine, so
				// inAnimation is already true before inRequest is cleared below.
				StartCoroutine(LevelUpSequence());
			}
			else
				StartCoroutine(BuyContainer_UIWidget.Fade(0, 1, FLASH_TIME));

			UIComponents.HideSpinner(WaitingSpinner_TinyUIAnim);
			inRequest = false;
		}

		/// <summary>
		/// Waits for the screen transition to finish, then plays every material's show animation
		/// and holds inAnimation for the duration.
		/// </summary>
		private IEnumerator ShowCurrentRequirementsCR()
		{
			while(state != State.Stable)
				yield return null;

			inAnimation = true;

			// Show for each material, and wait at the end
			for(int i = 0; i < cmpUpgradeMats.Count; ++i)
			{
				var cmp = cmpUpgradeMats[i];

				// Earlier materials animate concurrently; only the last is awaited, so inAnimation
				// clears when the last one finishes.
				if(i == cmpUpgradeMats.Count - 1)
					yield return cmp.ShowContentsCR();
				else
					StartCoroutine(cmp.ShowContentsCR());
			}

			inAnimation = false;
		}

		// Play all animations then reload the upgrade UI
		private IEnumerator LevelUpSequence()
		{
			// The order matters. The bars animate and the materials hide while currentLevel is
			// still the old level, then the level-up delegate increments the level, and only then
			// does RefreshStatus read the new one.
			inAnimation = true;

			for(int i = 0; i < cmpUpgradeTypes.Count; ++i)
			{
				var cmp = cmpUpgradeTypes[i];
				cmp.Upgrade(currentLevel);
			}

			// Hide all current materials one after another
			if(currentRequirements.Count > 0)
			{
				// Each material hides one after another, waiting for the previous to finish.
				for(int i = 0; i < cmpUpgradeMats.Count; ++i)
					yield return cmpUpgradeMats[i].HideCR();
			}
			else
				ThingReqSubTitle_TinyLabel.Fade(1, 0, FLASH_TIME);

			// Short pause between the hide animations and the refresh.
			yield return new WaitForSeconds(0.4f);

			// Level up tool or ability to make sure proper server data gets updated
			if(currentRequest.LevelUpCurrentThing != null)
				currentRequest.LevelUpCurrentThing();

			// Must follow LevelUpCurrentThing, otherwise GetCurrentLevel would still return the
			// old level.
			RefreshStatus(true);
			
			// Uses Unity's object-to-bool test, so the clip is loaded only while it is not yet
			// held.
			if(!starBurstClip)
				starBurstClip = Game.LoadRes<UITinyAnimClip>("UI/UIAnimClips/ui_upgrade_icon_burst");

			// The burst is skipped if the resource failed to load.
			if(starBurstClip != null)
				CmpUIAnim.Spawn(ThingFlash_UISprite.transform, ThingFlash_UISprite.transform.position, starBurstClip, 1000);

			// Fade in one more
			yield return ThingFlash_UISprite.Fade(0, 1, FLASH_TIME, Game.Def.curves.flashCurve);

			// Restores the buy container that UpgradeRequest faded out.
			StartCoroutine(BuyContainer_UIWidget.Fade(0, 1, FLASH_TIME));

			inAnimation = false;
		}


		/// <summary>
		/// Escape closes the screen only while it has focus and no request or animation is running.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);

			if(hasFocus && Input.GetKeyDown(KeyCode.Escape) && !inRequest && !inAnimation)
				Close();
		}

		/// <summary>
		/// The dim fade runs alongside, and the coroutine finishes when the move-in does.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			if(transInPos != UIPosition.None)
			{
				StartCoroutine(FadeInDimCR(BGDim_UISprite));

				yield return StartCoroutine(MoveInCR(Main_T));
			}
		}

		/// <summary>
		/// Mirrors TransInCR: the dim fades out while the panel moves out.
		/// </summary>
		public override IEnumerator TransOutCR()
		{
			if(transOutPos != UIPosition.None)
			{
				StartCoroutine(FadeOutDimCR(BGDim_UISprite));

				yield return StartCoroutine(MoveOutCR(Main_T));
			}
		}
	}
}
