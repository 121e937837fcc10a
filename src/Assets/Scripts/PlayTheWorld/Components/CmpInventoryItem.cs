/*
 * A pooled UI row that shows one inventory entry (gear, ability, character class, consumable item
 * or tool) and wires its buttons to equip, upgrade, sell, buy-more and details actions. Spawn
 * takes an instance from the prefab, fills its component references once through Instafind, and
 * tells its widgets that their parent changed. SetContent then sorts the entry by runtime type
 * into typed fields with matching flags and calls Refresh. Refresh resets the shared state
 * (containers, buttons, flash overlays, click callbacks, child perk and mod rows) and hands off to
 * one SetContentFor method for the type-specific layout. Actions that reach the server set a
 * pending flag, show the spinner and hide buttons until the response arrives, and then refresh the
 * inventory or player screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
	/// <summary>
	/// Instances are despawned into a pool rather than destroyed. The instafound flag lets a reused
	/// instance skip the component lookup, and SetContent must be called again to rebind it to a
	/// new entry.
	/// </summary>
	public class CmpInventoryItem : TinyCmp
	{
		#region Prefab Stuff
		/// <summary>
		/// One name serves three purposes: the prefab to load, the pool key used in Destroy, and
		/// the owner name passed to every SetField lookup in Instafind.
		/// </summary>
		const string CMP_NAME = "CmpInventoryItem";
		/// <summary>
		/// Static cache passed by ref to ObjFromPrefab, shared by every instance of this row type.
		/// </summary>
		static GameObject prefab;
		
		/// <summary>
		/// Returns a ready row under the given parent. The caller must still call SetContent before
		/// the row shows anything meaningful.
		/// </summary>
		public static CmpInventoryItem Spawn(Transform parent)
		{
			CmpInventoryItem cmp = UIComponents.ObjFromPrefab<CmpInventoryItem>(ref prefab, CMP_NAME, parent);
			
			// Only the first spawn of a given instance builds its references and widget list.
			// Later spawns of the same pooled object reuse them.
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Passing true includes inactive children, so widgets inside hidden containers
				// such as the tool or gear panels are captured too.
				cmp.widgets = cmp.transform.GetComponentsInChildren<UIWidget>(true);
			}
			
			// Runs on every spawn, not only the first, because a pooled row can come back under a
			// different parent than last time.
			for (int i = 0; i < cmp.widgets.Length; ++i)
				cmp.widgets[i].ParentHasChanged();
				
			return cmp;
		}
		
		/// <summary>
		/// Base cleanup runs first, then the object returns to the pool under CMP_NAME so that
		/// Spawn can hand it out again.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
		#endregion

		/// <summary>
		/// Set inside Instafind before any field is assigned. Spawn reads it to decide whether the
		/// lookup still needs to run.
		/// </summary>
		[NonSerialized] public bool instafound;
		/// <summary>
		/// All NonSerialized references below stay empty until Instafind runs. Each one is fetched
		/// from the Instafind dictionary using the field's own name as a string, so renaming a
		/// field means changing its string in Instafind as well.
		/// </summary>
		[NonSerialized] public BoxCollider2D Bg_BoxCollider2D;
		[NonSerialized] public BoxCollider2D UpgradeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D EquipButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D GearSellButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ClassSwitchButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ItemBuyMoreButton_BoxCollider2D;
		[NonSerialized] public TinyButton Bg_TinyButton;
		[NonSerialized] public TinyButton UpgradeButton_TinyButton;
		[NonSerialized] public TinyButton EquipButton_TinyButton;
		[NonSerialized] public TinyButton GearSellButton_TinyButton;
		[NonSerialized] public TinyButton ClassSwitchButton_TinyButton;
		[NonSerialized] public TinyButton ItemBuyMoreButton_TinyButton;
		[NonSerialized] public TinyLabel ItemName_TinyLabel;
		[NonSerialized] public TinyLabel ItemLevel_TinyLabel;
		[NonSerialized] public TinyLabel UpgradeCost_TinyLabel;
		[NonSerialized] public TinyLabel EquipLabel_TinyLabel;
		[NonSerialized] public TinyLabel GearSellLabel_TinyLabel;
		[NonSerialized] public TinyLabel GearCantEquip_TinyLabel;
		[NonSerialized] public TinyLabel AbilityCooldown_TinyLabel;
		[NonSerialized] public TinyLabel AbilityCost_TinyLabel;
		[NonSerialized] public TinyLabel ClassSwitchLabel_TinyLabel;
		[NonSerialized] public TinyLabel ClassUnlockCondition_TinyLabel;
		[NonSerialized] public TinyLabel ItemBuyMoreCost_TinyLabel;
		[NonSerialized] public TinyLabel ItemQuantity_TinyLabel;
		[NonSerialized] public TinyLabel ToolCooldown_TinyLabel;
		[NonSerialized] public TinyUIAnim NewNotif_TinyUIAnim;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized] public Transform CmpInventoryItem_T;
		[NonSerialized] public Transform Bg_T;
		[NonSerialized] public Transform BgFlashOL_T;
		[NonSerialized] public Transform ItemFrame_T;
		[NonSerialized] public Transform FrameFlash_T;
		[NonSerialized] public Transform ItemIcon_T;
		[NonSerialized] public Transform ItemName_T;
		[NonSerialized] public Transform ItemLevel_T;
		[NonSerialized] public Transform NewNotif_T;
		[NonSerialized] public Transform Spinner_T;
		[NonSerialized] public Transform UpgradeButton_T;
		[NonSerialized] public Transform UpgradeCurrencyIcon_T;
		[NonSerialized] public Transform UpgradeCost_T;
		[NonSerialized] public Transform UpgradeArrow_T;
		[NonSerialized] public Transform EquipButton_T;
		[NonSerialized] public Transform EquipLabel_T;
		[NonSerialized] public Transform DisabledOverlay_T;
		[NonSerialized] public Transform GearContainer_T;
		[NonSerialized] public Transform GearPerkGrid_T;
		[NonSerialized] public Transform GearSellButton_T;
		[NonSerialized] public Transform GearSellLabel_T;
		[NonSerialized] public Transform GearCantEquip_T;
		[NonSerialized] public Transform AbilityContainer_T;
		[NonSerialized] public Transform AbilityCooldownIcon_T;
		[NonSerialized] public Transform AbilityCooldown_T;
		[NonSerialized] public Transform AbilityCostIcon_T;
		[NonSerialized] public Transform AbilityCost_T;
		[NonSerialized] public Transform ClassContainer_T;
		[NonSerialized] public Transform ClassSwitchButton_T;
		[NonSerialized] public Transform ClassSwitchLabel_T;
		[NonSerialized] public Transform ClassUnlockCondition_T;
		[NonSerialized] public Transform ItemContainer_T;
		[NonSerialized] public Transform ItemBuyMoreButton_T;
		[NonSerialized] public Transform ItemBuyMoreCurrencyIcon_T;
		[NonSerialized] public Transform ItemBuyMoreCost_T;
		[NonSerialized] public Transform ItemQuantity_T;
		[NonSerialized] public Transform ToolContainer_T;
		[NonSerialized] public Transform ToolCooldownIcon_T;
		[NonSerialized] public Transform ToolCooldown_T;
		[NonSerialized] public Transform ToolModGrid_T;
		[NonSerialized] public UIDragScrollView Bg_UIDragScrollView;
		[NonSerialized] public UIGrid GearPerkGrid_UIGrid;
		[NonSerialized] public UIGrid ToolModGrid_UIGrid;
		[NonSerialized] public UILabel ItemName_UILabel;
		[NonSerialized] public UILabel ItemLevel_UILabel;
		[NonSerialized] public UILabel UpgradeCost_UILabel;
		[NonSerialized] public UILabel EquipLabel_UILabel;
		[NonSerialized] public UILabel GearSellLabel_UILabel;
		[NonSerialized] public UILabel GearCantEquip_UILabel;
		[NonSerialized] public UILabel AbilityCooldown_UILabel;
		[NonSerialized] public UILabel AbilityCost_UILabel;
		[NonSerialized] public UILabel ClassSwitchLabel_UILabel;
		[NonSerialized] public UILabel ClassUnlockCondition_UILabel;
		[NonSerialized] public UILabel ItemBuyMoreCost_UILabel;
		[NonSerialized] public UILabel ItemQuantity_UILabel;
		[NonSerialized] public UILabel ToolCooldown_UILabel;
		[NonSerialized] public UISprite Bg_UISprite;
		[NonSerialized] public UISprite BgFlashOL_UISprite;
		[NonSerialized] public UISprite ItemFrame_UISprite;
		[NonSerialized] public UISprite FrameFlash_UISprite;
		[NonSerialized] public UISprite ItemIcon_UISprite;
		[NonSerialized] public UISprite NewNotif_UISprite;
		[NonSerialized] public UISprite Spinner_UISprite;
		[NonSerialized] public UISprite UpgradeButton_UISprite;
		[NonSerialized] public UISprite UpgradeCurrencyIcon_UISprite;
		[NonSerialized] public UISprite UpgradeArrow_UISprite;
		[NonSerialized] public UISprite EquipButton_UISprite;
		[NonSerialized] public UISprite DisabledOverlay_UISprite;
		[NonSerialized] public UISprite GearSellButton_UISprite;
		[NonSerialized] public UISprite AbilityCooldownIcon_UISprite;
		[NonSerialized] public UISprite AbilityCostIcon_UISprite;
		[NonSerialized] public UISprite ClassSwitchButton_UISprite;
		[NonSerialized] public UISprite ItemBuyMoreButton_UISprite;
		[NonSerialized] public UISprite ItemBuyMoreCurrencyIcon_UISprite;
		[NonSerialized] public UISprite ToolCooldownIcon_UISprite;

		/// <summary>
		/// The entry exactly as passed to SetContent. The typed fields below hold the same object
		/// cast to each type, or null when the cast fails.
		/// </summary>
		public IInventoryItem inventoryItem;
		/// <summary>
		/// Refresh's else-if chain uses the first flag that is true, in the order gear, ability,
		/// class, item, tool, to pick the layout.
		/// </summary>
		public GearInstance gear;
		public AbilityInventoryItem ability;
		public CharacterClassDef characterClassDef;
		public ItemInst itemInst;
		public ToolInst toolInst;
		/// <summary>
		/// The current character's instance of the shown ability. It stays null when the entry is
		/// not an ability or the character does not own it.
		/// </summary>
		public AbilityInst abilityInst;
		/// <summary>
		/// The last request sent by UpgradeItemRequest. OnUpgradeItemResponse reads its onSuccess
		/// when the server answers.
		/// </summary>
		public UpgradeRequest currentUpgradeRequest;
		/// <summary>
		/// One-shot flag that Refresh consumes and clears. Upgrade successes and class switches set
		/// it so the next rebuild of this row plays the full flash and fireworks.
		/// </summary>
		public bool flashOnRefresh;
		/// <summary>
		/// Only checked when flashOnRefresh is false, and also cleared by Refresh. It gives a
		/// shorter, dimmer flash with no fireworks.
		/// </summary>
		public bool quickFlashOnRefresh;
		public bool isGear;
		public bool isAbility;
		public bool isCharClass;
		public bool isItem;
		public bool isTool;
		/// <summary>
		/// Sibling position given to SetContent, which also applies it to the row's transform.
		/// </summary>
		public int index;
		/// <summary>
		/// Filled once in Spawn, including inactive widgets.
		/// </summary>
		public UIWidget[] widgets;

		/// <summary>
		/// Mini perk rows spawned under the perk grid for gear. They are cleaned up on every
		/// Refresh and respawned by SetContentForGear.
		/// </summary>
		private List<CmpMiniGearPerk> _cmpGearPerks = new List<CmpMiniGearPerk>();
		/// <summary>
		/// Mod rows spawned under the tool mod grid. EnableScrolling forwards its setting to each
		/// of them.
		/// </summary>
		private List<CmpToolMod> _cmpToolMods = new List<CmpToolMod>();
		
		//------------------------------------- PREFAB REFERENCES -------------------------------------//
		void Instafind()
		{
			// DicAll gathers the components under this object into a dictionary that every
			// SetField call below reads from.
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			instafound = true;

			Bg_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "Bg_BoxCollider2D", d);
			UpgradeButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "UpgradeButton_BoxCollider2D", d);
			EquipButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "EquipButton_BoxCollider2D", d);
			GearSellButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "GearSellButton_BoxCollider2D", d);
			ClassSwitchButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "ClassSwitchButton_BoxCollider2D", d);
			ItemBuyMoreButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "ItemBuyMoreButton_BoxCollider2D", d);
			Bg_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "Bg_TinyButton", d);
			UpgradeButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "UpgradeButton_TinyButton", d);
			EquipButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "EquipButton_TinyButton", d);
			GearSellButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "GearSellButton_TinyButton", d);
			ClassSwitchButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "ClassSwitchButton_TinyButton", d);
			ItemBuyMoreButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "ItemBuyMoreButton_TinyButton", d);
			ItemName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ItemName_TinyLabel", d);
			ItemLevel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ItemLevel_TinyLabel", d);
			UpgradeCost_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "UpgradeCost_TinyLabel", d);
			EquipLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "EquipLabel_TinyLabel", d);
			GearSellLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "GearSellLabel_TinyLabel", d);
			GearCantEquip_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "GearCantEquip_TinyLabel", d);
			AbilityCooldown_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "AbilityCooldown_TinyLabel", d);
			AbilityCost_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "AbilityCost_TinyLabel", d);
			ClassSwitchLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ClassSwitchLabel_TinyLabel", d);
			ClassUnlockCondition_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ClassUnlockCondition_TinyLabel", d);
			ItemBuyMoreCost_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ItemBuyMoreCost_TinyLabel", d);
			ItemQuantity_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ItemQuantity_TinyLabel", d);
			ToolCooldown_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ToolCooldown_TinyLabel", d);
			NewNotif_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "NewNotif_TinyUIAnim", d);
			Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "Spinner_TinyUIAnim", d);
			CmpInventoryItem_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpInventoryItem_T", d);
			Bg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Bg_T", d);
			BgFlashOL_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "BgFlashOL_T", d);
			ItemFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemFrame_T", d);
			FrameFlash_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "FrameFlash_T", d);
			ItemIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemIcon_T", d);
			ItemName_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemName_T", d);
			ItemLevel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemLevel_T", d);
			NewNotif_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NewNotif_T", d);
			Spinner_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Spinner_T", d);
			UpgradeButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "UpgradeButton_T", d);
			UpgradeCurrencyIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "UpgradeCurrencyIcon_T", d);
			UpgradeCost_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "UpgradeCost_T", d);
			UpgradeArrow_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "UpgradeArrow_T", d);
			EquipButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "EquipButton_T", d);
			EquipLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "EquipLabel_T", d);
			DisabledOverlay_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "DisabledOverlay_T", d);
			GearContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GearContainer_T", d);
			GearPerkGrid_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GearPerkGrid_T", d);
			GearSellButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GearSellButton_T", d);
			GearSellLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GearSellLabel_T", d);
			GearCantEquip_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GearCantEquip_T", d);
			AbilityContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AbilityContainer_T", d);
			AbilityCooldownIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AbilityCooldownIcon_T", d);
			AbilityCooldown_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AbilityCooldown_T", d);
			AbilityCostIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AbilityCostIcon_T", d);
			AbilityCost_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "AbilityCost_T", d);
			ClassContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ClassContainer_T", d);
			ClassSwitchButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ClassSwitchButton_T", d);
			ClassSwitchLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ClassSwitchLabel_T", d);
			ClassUnlockCondition_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ClassUnlockCondition_T", d);
			ItemContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemContainer_T", d);
			ItemBuyMoreButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemBuyMoreButton_T", d);
			ItemBuyMoreCurrencyIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemBuyMoreCurrencyIcon_T", d);
			ItemBuyMoreCost_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemBuyMoreCost_T", d);
			ItemQuantity_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemQuantity_T", d);
			ToolContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToolContainer_T", d);
			ToolCooldownIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToolCooldownIcon_T", d);
			ToolCooldown_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToolCooldown_T", d);
			ToolModGrid_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToolModGrid_T", d);
			Bg_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "Bg_UIDragScrollView", d);
			GearPerkGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "GearPerkGrid_UIGrid", d);
			ToolModGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "ToolModGrid_UIGrid", d);
			ItemName_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ItemName_UILabel", d);
			ItemLevel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ItemLevel_UILabel", d);
			UpgradeCost_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "UpgradeCost_UILabel", d);
			EquipLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "EquipLabel_UILabel", d);
			GearSellLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "GearSellLabel_UILabel", d);
			GearCantEquip_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "GearCantEquip_UILabel", d);
			AbilityCooldown_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "AbilityCooldown_UILabel", d);
			AbilityCost_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "AbilityCost_UILabel", d);
			ClassSwitchLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ClassSwitchLabel_UILabel", d);
			ClassUnlockCondition_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ClassUnlockCondition_UILabel", d);
			ItemBuyMoreCost_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ItemBuyMoreCost_UILabel", d);
			ItemQuantity_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ItemQuantity_UILabel", d);
			ToolCooldown_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ToolCooldown_UILabel", d);
			Bg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bg_UISprite", d);
			BgFlashOL_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "BgFlashOL_UISprite", d);
			ItemFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemFrame_UISprite", d);
			FrameFlash_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "FrameFlash_UISprite", d);
			ItemIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemIcon_UISprite", d);
			NewNotif_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "NewNotif_UISprite", d);
			Spinner_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Spinner_UISprite", d);
			UpgradeButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "UpgradeButton_UISprite", d);
			UpgradeCurrencyIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "UpgradeCurrencyIcon_UISprite", d);
			UpgradeArrow_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "UpgradeArrow_UISprite", d);
			EquipButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "EquipButton_UISprite", d);
			DisabledOverlay_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "DisabledOverlay_UISprite", d);
			GearSellButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "GearSellButton_UISprite", d);
			AbilityCooldownIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "AbilityCooldownIcon_UISprite", d);
			AbilityCostIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "AbilityCostIcon_UISprite", d);
			ClassSwitchButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ClassSwitchButton_UISprite", d);
			ItemBuyMoreButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemBuyMoreButton_UISprite", d);
			ItemBuyMoreCurrencyIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemBuyMoreCurrencyIcon_UISprite", d);
			ToolCooldownIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ToolCooldownIcon_UISprite", d);
		}

		/// <summary>
		/// Binds the row to a new entry. It reclassifies the entry, resolves the ability instance,
		/// reorders the row and rebuilds every visual through Refresh.
		/// </summary>
		public void SetContent(IInventoryItem item, int index)
		{
			inventoryItem = item;
			
			//Set Item as type & non-null
			SetRef<GearInstance>(ref this.gear, ref isGear, item);
			// Every SetRef call runs unconditionally, so a pooled row that showed a different type
			// before has its stale typed field and flag cleared.
			SetRef<AbilityInventoryItem>(ref this.ability, ref isAbility, item);
			SetRef<CharacterClassDef>(ref this.characterClassDef, ref isCharClass, item);
			SetRef<ItemInst>(ref this.itemInst, ref isItem, item);
			SetRef<ToolInst>(ref this.toolInst, ref isTool, item);

			// Reset first so an ability instance from a previous entry cannot outlive it. The
			// lookup by definition id returns the current character's instance, which can be null
			// if the ability is not owned.
			this.abilityInst = null;
			if (isAbility)
				this.abilityInst = PlayerManager.CurrentClassInst.GetAbilityInstance(ability.def.id);
						
			this.index = index;
			// Moves the row among its siblings, so an index of 3 places it fourth under its
			// parent.
			CmpInventoryItem_T.SetSiblingIndex(index);
			Refresh();
		}

		/// <summary>
		/// Turns drag-scrolling on or off for the background and for every current tool mod row.
		/// Gear perk rows are not affected.
		/// </summary>
		public void EnableScrolling(bool enableScrolling)
		{
			Bg_UIDragScrollView.enabled = enableScrolling;

			for (int i = 0; i < _cmpToolMods.Count; ++i)
			{
				var b = _cmpToolMods[i];
				b.EnableScrolling(enableScrolling);
			}
		}

		/// <summary>
		/// The as cast yields null for an item that is not a T, and the flag mirrors whether the
		/// cast succeeded.
		/// </summary>
		void SetRef<T>(ref T objRef, ref bool notNullBool, object item) where T : class
		{
			objRef = item as T;
			notNullBool = (objRef != null);
		}

		/// <summary>
		/// Rebuilds the row from the current fields. It resets everything shared first, then
		/// applies common fields, then dispatches to the type-specific method, which re-enables the
		/// buttons that apply.
		/// </summary>
		public void Refresh()
		{
			//Panel
			GearContainer_T.gameObject.SetActive(isGear);
			// Exactly the containers whose flags are true become visible, and all the others are
			// hidden.
			AbilityContainer_T.gameObject.SetActive(isAbility);
			ClassContainer_T.gameObject.SetActive(isCharClass);
			ItemContainer_T.gameObject.SetActive(isItem);
			ToolContainer_T.gameObject.SetActive(isTool);

			//Common
			DisabledOverlay_T.gameObject.SetActive(false);
			// Buttons and the overlay start hidden. Each SetContentFor method decides whether to
			// show them again.
			EquipButton_T.gameObject.SetActive(false);
			UpgradeButton_T.SetActive(false);
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			UIComponents.CleanupTinyCmpList<CmpMiniGearPerk>(_cmpGearPerks);
			// Child rows are released here so the gear and tool methods always rebuild them from
			// scratch.
			UIComponents.CleanupTinyCmpList<CmpToolMod>(_cmpToolMods);

			// Both flash overlays start invisible, because each fade below animates alpha upward
			// from 0.
			FrameFlash_UISprite.alpha = 0f;
			BgFlashOL_UISprite.alpha = 0f;
			
			// Full flash: the background outline fades from 0 to 1 over 0.6 s. When no popup is
			// open, fireworks follow and the frame flash fades from 0 to 1 over 1 s after a 0.1 s
			// delay.
			if (flashOnRefresh)
			{
				flashOnRefresh = false;
				Game.StartCR(Coroutines.Fade(BgFlashOL_UISprite, 0f, 1f, 0.6f, Game.def.curves.flashCurve, 0f));
				
				if (!UI.hasActivePopup)
				{
					UI.ShowFireworks(ItemIcon_UISprite, 6);
					Game.DelayedFunction
					(
						() =>
						{
							Game.StartCR(Coroutines.Fade(FrameFlash_UISprite, 0f, 1f, 1f, Game.def.curves.flashCurve, 0f));
						}, 0.1f
					);
					
					// Level text only appears for abilities the character actually owns, since
					// abilityInst is null otherwise.
					if (isAbility && abilityInst != null)
						abilityInst.ShowLevelText(ItemIcon_T);
				}
				
			}
			else if (quickFlashOnRefresh)
			{
				quickFlashOnRefresh = false;
				// Quick flash: the outline fades from 0 to 0.8 over 0.3 s, with no fireworks.
				Game.StartCR(Coroutines.Fade(BgFlashOL_UISprite, 0f, 0.8f, 0.3f, Game.def.curves.flashCurve, 0f));
			}
			
			
			CharacterClassInst currentInst = PlayerManager.CurrentClassInst;
			// Equipped rows get a different background sprite from the others.
			bool isEquipped = inventoryItem.IsEquipped(PlayerManager.CurrentClassInst);
			
			//common fields
			Bg_UISprite.spriteName = isEquipped ? "frame_blue" : "frame_achievement"; 
			// The frame sprite comes from the rarity and the icon from the entry itself.
			// MakePixelPerfect resizes the icon to its sprite's native size.
			ItemFrame_UISprite.spriteName = RarityExtensions.GetRarityFrameName(inventoryItem.GetRarity());
			ItemIcon_UISprite.spriteName = inventoryItem.GetIconSpriteName();
			ItemIcon_UISprite.MakePixelPerfect();
			ItemName_UILabel.text = inventoryItem.GetItemName();
			// Default name box is 66 by 24. SetContentForAbility shrinks it to 66 by 12, and
			// SetContentForTool replaces the text.
			ItemName_UILabel.SetDimensions(66, 24);
			ItemName_TinyLabel.Color = UILabelColorType.White;
			NewNotif_T.gameObject.SetActive(inventoryItem.IsNew(currentInst));
			
			int baseLevel = inventoryItem.GetBaseLevel(currentInst);
			int modifiedLevel = inventoryItem.GetModifiedLevel(currentInst);

			// An empty string hides the level when the modified level is 0 or less. For example, a
			// modified level of 5 fills {LEVEL} with 5.
			ItemLevel_UILabel.text = modifiedLevel > 0 ? Game.TEXT("ui_common_level").Replace ("{LEVEL}", modifiedLevel.ToString()) : string.Empty;
			// Green marks a level changed by modifiers. For example, base 3 and modified 5 gives
			// green, base 3 and modified 3 gives white, and a base of -1 always gives white.
			ItemLevel_TinyLabel.Color = (modifiedLevel != baseLevel && baseLevel != -1) ? UILabelColorType.Green : UILabelColorType.White;

			//unique, undefineds
			UpgradeButton_TinyButton.clickCallback = null;
			EquipButton_TinyButton.clickCallback = null;
			Bg_TinyButton.clickCallback = null;
			
			if (isGear)
				SetContentForGear(gear);
			else if (isAbility)
				SetContentForAbility(ability);
			else if (isCharClass)
				SetContentForClass(characterClassDef);
			else if (isItem)
				SetContentForItem(itemInst);
			else if (isTool)
				SetContentForTool(toolInst);
		}

		/// <summary>
		/// Plays the equip sound for an item's slot type. Null does nothing. Gear slots choose the
		/// sound by rarity, and any slot or rarity not listed plays nothing.
		/// </summary>
		public static void PlayEquipSound(IInventoryItem item)
		{
			if (item == null) return;

			switch (item.GetEquipSlotType())
			{
				case EquipSlotType.Ability:
					Audio.PlaySound(SoundFXType.UiEquipAbility);
					break;
				case EquipSlotType.Item:
					Audio.PlaySound(SoundFXType.UiEquipItem);
					break;
				case EquipSlotType.Weapon:
				case EquipSlotType.Armor:
				case EquipSlotType.Helmet:
				case EquipSlotType.Accessory:
					switch (item.GetRarity())
					{
						case Rarity.Basic:
							Audio.PlaySound(SoundFXType.UiEquipGearBasic);
							break;
						case Rarity.Rare:
							Audio.PlaySound(SoundFXType.UiEquipGearRare);
							break;
						case Rarity.Magical:
							Audio.PlaySound(SoundFXType.UiEquipGearMagical);
							break;
						case Rarity.Mythic:
							Audio.PlaySound(SoundFXType.UiEquipGearMythic);
							break;
						case Rarity.Legendary:
							Audio.PlaySound(SoundFXType.UiEquipGearLegendary);
							break;
					}
					break;
				case EquipSlotType.Tool:
					Audio.PlaySound(SoundFXType.UiEquipTool);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Clears the entry's new flag for the current character, rebuilds this row so the
		/// notification marker hides, then lets the game screen recount its notifications.
		/// </summary>
		public void ClearNewFlag()
		{
			inventoryItem.ClearNewFlag(PlayerManager.CurrentClassInst);
			Refresh();
			ScreenGame.instance.CheckForNewNotifications();
		}

		/// <summary>
		/// Shared upgrade path for abilities and tools. It does nothing while any upgrade request
		/// is pending, because inRequest is a static flag shared by all rows. The cost comes from
		/// the upgrade definition at the current level.
		/// </summary>
		void UpgradeItemRequest(UpgradeDef upgradeDef, int currentLevel, UpgradeType type, int defId, Action onSuccess, Action retryPurchaseCallback, Action notEnoughGemsCallback)
		{
			if (UpgradeRequest.inRequest) return;
			
			CurrencyType currencyType = CurrencyType.None;
			int cost = 0;
			
			upgradeDef.GetCurrencyAndCost(currentLevel, out currencyType, out cost);
			
			// A gem shortfall goes straight to the caller's callback. A gold shortfall opens a
			// popup that can retry the purchase. Any other currency skips both checks.
			if (currencyType == CurrencyType.Gem && PlayerManager.Gems < cost)
			{
				notEnoughGemsCallback.SafeInvoke();
				return;
			}
			else if (currencyType == CurrencyType.Gold && PlayerManager.Gold < cost)
			{
				// The popup's context string is built from the type name, so an ability upgrade
				// becomes "Upgrade" followed by Ability.
				UI.ShowNotEnoughGoldPopup("Upgrade" + type.ToString(), cost, retryPurchaseCallback, notEnoughGemsCallback);
				return;
			}
			
			// Set before sending and cleared in OnUpgradeItemResponse, which blocks a second
			// upgrade from any row until the answer arrives.
			UpgradeRequest.inRequest = true;
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);

			// While the request is pending the row shows only the spinner, and clicking the
			// background does nothing.
			UpgradeButton_T.gameObject.SetActive(false);
			EquipButton_T.gameObject.SetActive(false);
			Bg_TinyButton.clickCallback = null;

			currentUpgradeRequest = new UpgradeRequest()
			{
				function = "PlayerService.UpgradeRequest",
				upgradeType = type,
				defId = defId,
				onSuccess = onSuccess,
			};

			// The response is handled by OnUpgradeItemResponse on this same row instance.
			ServerManager.SendRequest(currentUpgradeRequest, OnUpgradeItemResponse);
		}
		/// <summary>
		/// Parses the upgrade reply. On success it applies the server's balances and runs the
		/// stored onSuccess. The spinner and the shared flag are cleared whether or not the upgrade
		/// succeeded.
		/// </summary>
		void OnUpgradeItemResponse(string json)
		{
			var response = JsonUtility.FromJson<UpgradeResponse>(json);
			
			if (response.success)
			{
				PlayerManager.SetGoldAndGemsFromServer(response.goldBalance, response.gemBalance, true);
			
				if (currentUpgradeRequest != null && currentUpgradeRequest.onSuccess != null)
			        currentUpgradeRequest.onSuccess();
			}

			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			UpgradeRequest.inRequest = false;
		}

		/// <summary>
		/// Plays the star-burst effect at the item icon's world position.
		/// </summary>
		public void ShowStarBurst()
		{
			CmpUIAnim.ShowStarBurst(ItemIcon_T.transform.position, ItemIcon_T);
		}

		//----------------------------------------------------------- GEAR -----------------------------------------------------------//

		#region Gear
		[System.Serializable]
		public class BuyMoreItemRequest : AuthenticatedServerRequest
		{
			/// <summary>
			/// The definition id of the item to buy one more of.
			/// </summary>
			public int itemDefId;
		}

		[System.Serializable]
		public class BuyMoreItemResponse : BaseServerResponse
		{
			/// <summary>
			/// Returned by PlayerService.BuyMoreItem. It carries the new balances as long values
			/// and the item instance to add to the player's inventory.
			/// </summary>
			public bool success;
			public long newGoldBalance;
			public long newGemBalance;
			public ItemInst itemInst;
		}

		/// <summary>
		/// Lays out a gear row: perk rows, sell/equip/upgrade visibility, the disabled state, a
		/// green name for upgrades over the equipped gear, and button handlers.
		/// </summary>
		void SetContentForGear(GearInstance gear)
		{
			// Stores a back-reference so the gear object can reach the row currently showing it.
			gear.cmpInventoryItem = this;
			//Gear Perks
			UIComponents.CleanupTinyCmpList<CmpMiniGearPerk>(_cmpGearPerks);
			
			// Spawns one mini perk row per perk definition, then repositions the grid to lay them
			// out.
			for (int i = 0; i < gear.perkDefs.Count; ++i)
			{
				var cmp = CmpMiniGearPerk.Spawn(GearPerkGrid_T);
				_cmpGearPerks.Add(cmp);
			}
			GearPerkGrid_UIGrid.Reposition();
			
			//State
			CharacterClassInst currentClass = PlayerManager.CurrentClassInst;
			bool isEquipped = gear.IsEquipped(currentClass);
			
			string cantEquipMessage = string.Empty;
			// The out message can carry text even when equipping is allowed. EquipGear relies on
			// that to decide between equipping and showing the message.
			bool canEquip = gear.CanEquip(currentClass, out cantEquipMessage);
			bool hasValidationError = !cantEquipMessage.IsNullOrEmpty();
			
			//Sell Package
			GearSellButton_T.gameObject.SetActive(!isEquipped);
			
			//Buttons
			EquipButton_T.gameObject.SetActive(!isEquipped && canEquip);

			bool canUpgrade = gear.CanUpgrade();
			// Upgrading is offered only on equipped gear that can still upgrade. The cost label is
			// written even when the button stays hidden.
			UpgradeButton_T.gameObject.SetActive(isEquipped && canUpgrade);
			int goldCost = gear.GetUpgradeGoldCost();
			UpgradeCost_UILabel.text = goldCost.ToString();
			
			//Disabled Overlay
			DisabledOverlay_T.gameObject.SetActive(!isEquipped && !canEquip);
			// The overlay and the can't-equip label share one condition: unequipped gear that
			// fails CanEquip.
			GearCantEquip_T.gameObject.SetActive(!isEquipped && !canEquip);
			
			// Only gear that is equippable but not yet equipped is compared against what is worn.
			// A better piece turns its name green.
			if(!isEquipped && canEquip)
			{
				var isBetter = PlayerManager.EquippableGearBetterThanEquipped(this.gear, currentClass);
				if (isBetter)
				{
					ItemName_TinyLabel.Color = UILabelColorType.Green;
				}
			}
			
			UpgradeButton_TinyButton.clickCallback = UpgradeGear;
			EquipButton_TinyButton.clickCallback = EquipGear;
			GearSellButton_TinyButton.clickCallback = SellGear;
			Bg_TinyButton.clickCallback = GearDetails;
			// The pending flag lives on the gear object, not on the row. A rebuild during a
			// pending sell or upgrade therefore still shows the spinner and hides the buttons.
			if (gear.activeServerRequest)
			{
				UIComponents.ShowSpinner(Spinner_TinyUIAnim);
				HideGearButtons();
			}
		}

		/// <summary>
		/// Opens the gear details popup unless this row's spinner is visible, which means a request
		/// for it is pending.
		/// </summary>
		void GearDetails()
		{
			if (gear != null && !this.Spinner_T.gameObject.activeInHierarchy) //No clicky on item.s Instance ACTIVE!....Litteraly
			{
				ClearNewFlag();
				UI.ShowGearDetailsPopup(gear, PlayerManager.CurrentClassInst, true, true, true);
			}
		}

		/// <summary>
		/// Hides the equip, upgrade and sell buttons while a gear request is pending. Refresh is
		/// what brings them back.
		/// </summary>
		void HideGearButtons()
		{
			EquipButton_TinyButton.gameObject.SetActive(false);
			UpgradeButton_TinyButton.gameObject.SetActive(false);
			GearSellButton_TinyButton.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Clears the new flag, then rechecks CanEquip. If equipping is allowed and there is no
		/// message, accessories open a slot-choice popup, and other gear equips into slot 0 of its
		/// own slot type with a sound and an inventory refresh. If equipping is allowed but there
		/// is a message, the message shows in red at the row. If CanEquip fails, nothing happens.
		/// </summary>
		void EquipGear()
		{
			if (gear != null)
			{
				ClearNewFlag();
				var currentClassInst = PlayerManager.CurrentClassInst;
				var cantEquipMessage = string.Empty;
				bool canEquip = gear.CanEquip(currentClassInst, out cantEquipMessage);
				bool hasValidationError = !cantEquipMessage.IsNullOrEmpty();
				if (canEquip)
				{
					if (!hasValidationError)
					{
						if (gear.GearDef.type == GearType.Accessory)
						{
							UI.ShowEquipSlotPopup(gear, EquipSlotType.Accessory, () => InnerScreenInventory.instance.RefreshUI(false));
						}
						else
						{
							gear.Equip(currentClassInst, gear.GetEquipSlotType(), 0);
							PlayEquipSound(gear);
							InnerScreenInventory.instance.RefreshUI(false);
						}
					}
					else
					{
						UI.ShowText(cantEquipMessage, this.CmpInventoryItem_T.position, UILabelColorType.Red);
					}
				}
			}
		}

		/// <summary>
		/// Ignored while a request for this gear is pending. Confirming the popup shows the spinner
		/// and hides the buttons. Completion plays coins and a poof on the icon before the
		/// inventory is rebuilt.
		/// </summary>
		void SellGear()
		{
			if (gear != null && !gear.activeServerRequest)
			{
				ClearNewFlag();

				ShowSellGearPopup(gear, GearInventoryType.Inventory, 
					onConfirmClicked: () =>
					{
						UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			            HideGearButtons();
					},
					onComplete: () =>
					{
						Game.StartCR(SellJuiceCR(ItemIcon_UISprite, gear.GetGoldSellCost()));
					});
			}
		}

		/// <summary>
		/// Static so it can be used without a row. The price shown is read once when the popup is
		/// built. Confirming marks the gear as pending before the sale starts, and the flag is
		/// cleared before onComplete runs.
		/// </summary>
		public static void ShowSellGearPopup(GearInstance gear, GearInventoryType inventoryType, Action onConfirmClicked, Action onComplete)
		{
			int sellPrice = gear.GetGoldSellCost();
			ConfirmRequest request = new ConfirmRequest()
			{
				  title = Game.TEXT("ui_sell_gear_confirm_title"),
				  body = Game.TEXT("ui_sell_gear_confirm_body").Replace("{AMOUNT}", sellPrice.ToString()),
				  confirmCallBack = () =>
				  {
					  gear.activeServerRequest = true;
					  if (onConfirmClicked != null) { onConfirmClicked(); }

					  PopupGearDetails.SellGear(gear, inventoryType, 
						  onConfirmFinish: () =>
					  	  {
						        gear.activeServerRequest = false;
						        if (onComplete != null) { onComplete(); }
					  	  });
				  }
			 };
			
			UI.ShowConfirmation(request);
		}

		/// <summary>
		/// Shows the earned coins, waits for the icon poof to finish, pauses 0.5 s, and then
		/// refreshes the inventory with true.
		/// </summary>
		IEnumerator SellJuiceCR(UISprite sprite, int goldEarn)
		{
			UI.ShowCoins(sprite, goldEarn);
			yield return UI.PoofSpriteCR(sprite);
			yield return new WaitForSeconds(0.5f);
			InnerScreenInventory.instance.RefreshUI(true);
		}

		/// <summary>
		/// Ignored while a request for this gear is pending. If the player is short of gold, a
		/// popup can rerun this method after buying gold. Otherwise the gear is marked pending
		/// behind a spinner until UpgradeGearLevel completes.
		/// </summary>
		void UpgradeGear()
		{
			if (gear != null && !gear.activeServerRequest)
			{
				ClearNewFlag();
				int goldCost = gear.GetUpgradeGoldCost();
				if (PlayerManager.Gold < goldCost)
				{
					Action retry = UpgradeGear;
					UI.ShowNotEnoughGoldPopup("UpgradeGearLevelInventoryItem", goldCost, retryPurchaseCallback: retry, 
						notEnoughGemsCallback: ()=> {UI.ShowNotEnoughGems();});
				}
				else
				{
					//display spinner
					UIComponents.ShowSpinner(Spinner_TinyUIAnim);
					HideGearButtons();
					gear.activeServerRequest = true;

					//gear, considered done
					PopupGearDetails.UpgradeGearLevel(gear,
						onComplete: () =>
						{
							// Set before the inventory refresh so that the next Refresh of this
							// row plays the full flash.
							flashOnRefresh = true;
							gear.activeServerRequest = false;
							InnerScreenInventory.instance.RefreshUI(false);
							ShowStarBurst();
							UI.ShowTextSlamFade(Game.TEXT("ui_common_level").Replace ("{LEVEL}", gear.level.ToString()), 
								this.ItemIcon_T.position, UILabelColorType.White, depth:1000);
							// The pitch scales with the new level. For example, level 4 plays at 4
							// times levelUpgradePitchMod.
							Audio.PlaySound(SoundFXType.UiAbilityUpgrade, (gear.level * Audio.data.levelUpgradePitchMod));
						});
				}
			}
		}
		#endregion

		//--------------------------------------------------------- ABILITIES ---------------------------------------------------------//

		#region Ability
		void SetContentForAbility(AbilityInventoryItem ability)
		{
			// Lays out an ability row: cooldown and point cost with modifier colouring, an overlay
			// when not owned, and equip and upgrade buttons with the next upgrade's currency and
			// cost.
			AbilityDef staticAbilityDef = ability.def;
			CharacterClassInst inst = PlayerManager.CurrentClassInst;
			AbilityInst characterAbilityInst = inst.GetAbilityInstance(staticAbilityDef.id);
			bool isEquipped = ability.IsEquipped(PlayerManager.CurrentClassInst);
			bool isOwned = characterAbilityInst != null;
			// An ability that is not owned counts as maxed, so it can never be ready for upgrade.
			// For example, with a maximum of 10, level 10 is maxed and level 9 is not.
			bool isMaxed = characterAbilityInst != null ? (characterAbilityInst.level >= DefManager.abilityDataFile.maxAbilityLevel) : true;
			bool readyForUpgrade = isEquipped && !isMaxed;
			
			// Halves the name height set in Refresh, from 24 to 12.
			ItemName_UILabel.SetDimensions(66, 12);
			int defaultCooldown = staticAbilityDef.cooldownSeconds;
			int modifiedCooldown = BattleAbility.GetModifiedCooldownTime(Game.player, staticAbilityDef);
			// Green marks a cooldown changed by the player's modifiers. For example, a default of
			// 8 and a modified value of 6 shows 6 in green.
			bool hasModifiedCooldown = defaultCooldown != modifiedCooldown;
			AbilityCooldown_UILabel.text = modifiedCooldown.ToString();
			AbilityCooldown_TinyLabel.Color = hasModifiedCooldown ? UILabelColorType.Green : UILabelColorType.White;

			int modifiedCost = BattleAbility.GetModifiedApCost(Game.player, ability.def);
			// Same rule for point cost: green whenever the modified cost differs from the
			// definition's abilityPoints.
			bool hasModifiedCost =  modifiedCost != ability.def.abilityPoints;
			AbilityCost_UILabel.text = modifiedCost.ToString();
            AbilityCost_TinyLabel.Color = hasModifiedCost ? UILabelColorType.Green : UILabelColorType.White;
			
			DisabledOverlay_T.gameObject.SetActive(!isOwned);
			EquipButton_T.gameObject.SetActive(!isEquipped && isOwned);
			UpgradeButton_T.SetActive(readyForUpgrade); 
			// Inside this branch characterAbilityInst is non-null, because readyForUpgrade implies
			// not maxed, which implies owned. The cost is for upgrading from the current level.
			if (readyForUpgrade)
			{
				UpgradeDef upgradeDef = ability.availableAbility.upgradeData;
				CurrencyType currencyType = CurrencyType.None;
				int cost = 0;
				upgradeDef.GetCurrencyAndCost(characterAbilityInst.level, out currencyType, out cost);
				UpgradeCurrencyIcon_UISprite.spriteName = currencyType.GetIconName();
				UpgradeCost_UILabel.text = cost.ToString();
			}
				
			// Handlers are assigned whether or not the buttons are visible. Visibility alone
			// decides whether they can be clicked.
			UpgradeButton_TinyButton.clickCallback = UpgradeAbility;	
			EquipButton_TinyButton.clickCallback = EquipAbility;
			Bg_TinyButton.clickCallback = AbilityDetails;
		}

		/// <summary>
		/// Clears the new flag, refreshes notifications and opens the ability details popup for
		/// this row.
		/// </summary>
		void AbilityDetails()
		{				
			ClearNewFlag();
			ScreenGame.instance.CheckForNewNotifications();
			UI.ShowAbilityDetails(this);		
		}
		
		/// <summary>
		/// Opens the ability slot picker and refreshes the player screen when it closes.
		/// </summary>
		void EquipAbility()
		{
			UI.ShowEquipSlotPopup(ability, EquipSlotType.Ability, InnerScreenPlayer.instance.Refresh);
		}
		
		/// <summary>
		/// Public so the ability details popup can trigger it. It returns without sending anything
		/// for an ability the character does not own.
		/// </summary>
		public void UpgradeAbility()
		{
			AbilityDef staticAbilityDef = ability.def;
			CharacterClassInst inst = PlayerManager.CurrentClassInst;
			AbilityInst characterAbilityInst = inst.GetAbilityInstance(staticAbilityDef.id);
			UpgradeDef upgradeDef = ability.availableAbility.upgradeData;
			
			if (characterAbilityInst == null)
				return;
			
			UpgradeItemRequest(upgradeDef, characterAbilityInst.level, UpgradeType.Ability, staticAbilityDef.id, 
				onSuccess: () =>
				{
					InnerScreenPlayer.instance.heroPodium.PlayPodiumCheerAnim();
					// onSuccess raises the level locally by one and resets its xp, mirroring the
					// upgrade the server accepted.
					characterAbilityInst.level++;
					characterAbilityInst.xp = 0;
					int maxLevel = DefManager.abilityDataFile.maxAbilityLevel;
					// Reaching the maximum plays the maxed sound, palette animation and firework
					// line. Any lower level plays the upgrade sound with a pitch scaled by level.
					if (characterAbilityInst.level == maxLevel)
					{
						Audio.PlaySound(SoundFXType.UiAbilityMaxed);
						InnerScreenPlayer.instance.PlayPaletteAnim(Game.Def.animPaletteDefs.yellowAnim);
						UI.ShowFireworkLine(Bg_UISprite, 15, 0.05f);
					
					}					
					else if (characterAbilityInst.level < maxLevel)
					{
						Audio.PlaySound(SoundFXType.UiAbilityUpgrade, (characterAbilityInst.level * Audio.data.levelUpgradePitchMod));
					}

					PlayerManager.playerAchievements.ModProgress(Achieve.NowYoureLearning, 1);
					flashOnRefresh = true;
					InnerScreenPlayer.instance.Refresh();
					// When the ability details popup is open it handles the upgrade feedback.
					// Otherwise the star burst plays on this row.
					if (UI.activePopup is PopupAbilityDetails)
						PopupAbilityDetails.instance.OnUpgraded();
					else
						ShowStarBurst();
				}, 
				retryPurchaseCallback: () =>
				{
					// Called after the player buys gold through the not-enough-gold popup, so the
					// upgrade is attempted again.
					this.UpgradeAbility();
				},
				notEnoughGemsCallback: () =>
				{
					UI.ShowNotEnoughGems();
				});
		}
		#endregion

		//--------------------------------------------------------- CLASS/CHARACTER ---------------------------------------------------------//

		#region Class
		void SetContentForClass(CharacterClassDef def)
		{
			CharacterClassInst inst = PlayerManager.GetClassInstance(def.id);
			CharacterClassInst selectedInst = PlayerManager.CurrentClassInst;
			
			bool isOwned = inst != null;
			bool isSelected = isOwned && inst.classDefId == selectedInst.classDefId;
			// Replaces the generic icon set in Refresh with the class's super-ability icon.
			ItemIcon_UISprite.spriteName = BattleSuperAbility.GetIconName(def.id);
			ItemIcon_UISprite.MakePixelPerfect();
			ClassSwitchButton_T.gameObject.SetActive(isOwned && !isSelected);
			// An unowned class subscribes null. The cast gives both branches of the conditional
			// the same Action type.
			ClassSwitchButton_TinyButton.Subscribe(isOwned ? SwitchClass : (Action) null);
			Bg_TinyButton.clickCallback = ClassDetails;
			DisabledOverlay_T.gameObject.SetActive(!isOwned);
			ClassUnlockCondition_T.gameObject.SetActive(!isOwned);
			
			if (!isOwned)
			{
				string unlockText;
				// The unlock text is shown only when CanEquip fails with a reason. Otherwise the
				// label is left blank.
				ClassUnlockCondition_UILabel.text = !def.CanEquip(selectedInst, out unlockText) ? unlockText : string.Empty;
			}
		}
		
		/// <summary>
		/// Clears the new flag, refreshes notifications and opens the class details popup for this
		/// row.
		/// </summary>
		void ClassDetails()
		{				
			ClearNewFlag();
			ScreenGame.instance.CheckForNewNotifications();
			UI.ShowClassDetails(this);		
		}
		
		/// <summary>
		/// With no ember print, the switch is sent at once. If the print's starting node exists on
		/// the current map, a confirmation naming that node's area must be accepted first. If the
		/// node is not found, the switch is sent without a prompt.
		/// </summary>
		void SwitchClass()
		{
			if (PlayerManager.emberPrint == null)
			{
				SendInSwitchRequest();
			}
			else
			{
				MapNodeDef node = Map.CurrentMap.GetMapNode(PlayerManager.emberPrint.startingNodeId);

				if (node != null)
				{
					MapAreaDef mapArea = Map.CurrentMap.GetMapArea(node.areaId);
					ConfirmRequest request = new ConfirmRequest()
					{
						title = LocalizationManager.GetText("ui_common_class_lose_emberprint_title"),
						body = LocalizationManager.GetText("ui_common_class_lose_emberprint_body").Replace("{AREA}", mapArea.Name),
						confirmCallBack = SendInSwitchRequest
					};
					
					UI.ShowConfirmation(request);
				}
				else //ember with no id, do not show prompt
				{
					SendInSwitchRequest();
				}
			}
		}
		
		/// <summary>
		/// Does nothing while the player manager is already processing a request, or when the class
		/// is already current. Otherwise it starts the switch, hides the switch button, disables
		/// the background click, shows the spinner and queues a full flash.
		/// </summary>
		void SendInSwitchRequest()
		{
			CharacterClass newClass = this.characterClassDef.id;
			
			if (!PlayerManager.processingRequest && newClass != PlayerManager.CurrentCharacterClass)
			{
				Audio.PlaySound(SoundFXType.UiClassChanged);
				PlayerManager.TrySwitchCharacter(newClass);
				ClassSwitchButton_T.gameObject.SetActive(false);
				Bg_TinyButton.clickCallback = null;
				UIComponents.ShowSpinner(Spinner_TinyUIAnim);
				flashOnRefresh = true;
			}
		}
		
		#endregion

		//--------------------------------------------------------- ITEM ---------------------------------------------------------//
		#region Item

		void SetContentForItem(ItemInst item)
		{
			ItemContainer_T.gameObject.SetActive(true);
			
			UpgradeButton_T.gameObject.SetActive(false);
			Bg_TinyButton.clickCallback = ItemDetails;

			ItemQuantity_UILabel.text = item.count.ToString();
			
			CharacterClassInst c = PlayerManager.CurrentClassInst;
			string cantEquipMessage = string.Empty;
			bool canEquip = item.CanEquip(c, out cantEquipMessage);
			// hasErrors is true only when equipping fails with a message. The equip button then
			// still appears so that clicking it shows that message.
			bool hasErrors = !canEquip && !cantEquipMessage.IsNullOrEmpty();
			
			bool isEquipped = item.IsEquipped(c);
			
			// For example, an unequipped item that fails CanEquip with no message gets no button,
			// while the same item with a message does get one.
			EquipButton_T.gameObject.SetActive(!isEquipped && (canEquip || hasErrors));
			EquipButton_TinyButton.clickCallback = EquipItem;
			
			// For example, with a maximum of 3, an equipped stack of 2 shows buy-more and a stack
			// of 3 does not. When shown, the level label is reused for the buy-more text.
			bool showBuyMore = item.count < item.Def.maxQuantity && isEquipped;
			ItemLevel_UILabel.text = showBuyMore ? Game.TEXT("ui_common_buy_more") : string.Empty;
			ItemBuyMoreButton_T.gameObject.SetActive(showBuyMore);
			ItemBuyMoreCurrencyIcon_UISprite.spriteName = item.Def.currencyType.GetIconName();
			ItemBuyMoreCost_UILabel.text = item.Def.cost.ToString();
			ItemBuyMoreButton_TinyButton.clickCallback = BuyMoreItems;
			// A pending purchase on this item survives rebuilds, so the row keeps the spinner and
			// hidden buttons until it finishes.
			if (item.activeServerRequest)
			{
				UIComponents.ShowSpinner(Spinner_TinyUIAnim);
				HideItemButtons();
			}
		}
		
		/// <summary>
		/// Hides buy-more and equip while an item request is pending.
		/// </summary>
		void HideItemButtons()
		{
			ItemBuyMoreButton_T.gameObject.SetActive(false);
			EquipButton_T.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Allowed items open the item slot picker and refresh the inventory afterward. Refused
		/// items show the refusal message in red at the row.
		/// </summary>
		void EquipItem()
		{
			if (itemInst != null)
			{
				ClearNewFlag();
				string cantEquipMessage = string.Empty;
				if (itemInst.CanEquip(PlayerManager.CurrentClassInst, out cantEquipMessage))
				{
					UI.ShowEquipSlotPopup(itemInst, EquipSlotType.Item, () => InnerScreenInventory.instance.RefreshUI(false));
				}
				else
				{
					UI.ShowText(cantEquipMessage, this.CmpInventoryItem_T.position, UILabelColorType.Red);
				}
			}
		}
		
		/// <summary>
		/// The new flag is cleared even while a purchase is pending, but the details popup opens
		/// only when none is pending.
		/// </summary>
		void ItemDetails()
		{
			if (itemInst != null)
			{
				ClearNewFlag();
				if (!itemInst.activeServerRequest)
				{
					UI.ShowItemDetailsPopup(PlayerManager.CurrentClassInst, itemInst, true, true, this);
				}
			}
		}
		
		/// <summary>
		/// Buys one more of an equipped item through the server. It is ignored while pending or at
		/// maximum quantity. Gem shortfall shows the gems popup, and gold shortfall offers a retry.
		/// </summary>
		void BuyMoreItems()
		{
			if (itemInst != null && !itemInst.activeServerRequest)
			{
				ClearNewFlag();
				if (itemInst.count >= itemInst.Def.maxQuantity)
					return;
				
				if (itemInst.Def.currencyType == CurrencyType.Gem && PlayerManager.Gems < itemInst.Def.cost)
				{
					UI.ShowNotEnoughGems();
					return;
				}
				else if (itemInst.Def.currencyType == CurrencyType.Gold && PlayerManager.Gold < itemInst.Def.cost)
				{
					UI.ShowNotEnoughGoldPopup("BuyMoreItemCmpInventoryItem", itemInst.Def.cost, retryPurchaseCallback: BuyMoreItems, notEnoughGemsCallback: ()=>
					{
						UI.ShowNotEnoughGems();
					});
					return;
				}
				UIComponents.ShowSpinner(Spinner_TinyUIAnim);
				HideItemButtons();

				// The local copy is what the callback captures. It clears the flag on the same
				// ItemInst even if this pooled row is rebound to another entry before the reply
				// arrives.
				var itemRef = itemInst;
				itemRef.activeServerRequest = true;

				var req = new BuyMoreItemRequest()
				{
					function = "PlayerService.BuyMoreItem",
					itemDefId = itemRef.itemDefId,
				};
				
				ServerManager.SendRequest(req, (string jsonData) =>
				{
					BuyMoreItemResponse response = JsonUtility.FromJson<BuyMoreItemResponse>(jsonData);
					if (response.success)
					{
						PlayerManager.SetGoldAndGemsFromServer(response.newGoldBalance, response.newGemBalance, true);
						// The returned instance is initialized before it is handed to AddItems.
						response.itemInst.Initialize();
						
						PlayerManager.AddItems(response.itemInst);
						itemRef.activeServerRequest = false;
						InnerScreenInventory.instance.RefreshUI(false);
					}
					else
					{
						// A failed purchase still clears the pending flag and rebuilds the
						// inventory, which brings back the buttons.
						itemRef.activeServerRequest = false;
						InnerScreenInventory.instance.RefreshUI(false);
					}
				});
				
				
			}
		}
		#endregion

		//--------------------------------------------------------- TOOL MODS ---------------------------------------------------------//
		#region Tool Mods
		void SetContentForTool(ToolInst tool)
		{
			Bg_TinyButton.clickCallback = ToolDetails;
			ToolModDef toolModDef = DefManager.GetToolModDef<ToolModDef>(tool.equippedModDefId);
			ItemName_UILabel.text = toolModDef.Name;
			ToolCooldown_UILabel.text = toolModDef.cooldown.ToString();

			CharacterClassInst currentInst = PlayerManager.CurrentClassInst;
			bool isEquipped = tool.IsEquipped(currentInst);
			
			EquipButton_T.gameObject.SetActive(!isEquipped);
			EquipButton_TinyButton.clickCallback = EquipTool;
			// For example, with maxToolLevel 5, level 5 is maxed. The upgrade cost is read only
			// for equipped tools below the maximum.
			bool isMaxed = tool.level >= DefManager.toolDataFile.maxToolLevel;
			bool readyForUpgrade = isEquipped && !isMaxed;
			if (readyForUpgrade)
			{
				UpgradeDef upgradeDef = tool.ToolDef.upgradeData;
				CurrencyType currencyType = CurrencyType.None;
				int cost = 0;
				upgradeDef.GetCurrencyAndCost(tool.level, out currencyType, out cost);
				UpgradeCurrencyIcon_UISprite.spriteName = currencyType.GetIconName();
				UpgradeCost_UILabel.text = cost.ToString();
			}
			// Since readyForUpgrade already requires isEquipped, this shows the button exactly
			// when readyForUpgrade is true.
			UpgradeButton_T.gameObject.SetActive(isEquipped && readyForUpgrade);
			UpgradeButton_TinyButton.clickCallback = UpgradeTool;

			//Tool Mods
			UIComponents.CleanupTinyCmpList<CmpToolMod>(_cmpToolMods);
			
			// Each mod row receives the tool, its mod definition and its position i, and the grid
			// is repositioned after all are added.
			for (int i = 0; i < tool.ToolDef.modificationDefIds.Length; ++i)
			{
				var modId = tool.ToolDef.modificationDefIds[i];
				ToolModDef modDef = DefManager.GetToolModDef<ToolModDef>(modId);
				var cmp = CmpToolMod.Spawn(this.ToolModGrid_T);
				cmp.SetContent(tool, modDef, i);
				_cmpToolMods.Add(cmp);
			}
			ToolModGrid_UIGrid.Reposition();
		}
		
		/// <summary>
		/// Sends the shared upgrade request for this tool at its current level. On success it
		/// raises the level by one, plays maxed or level-up feedback, advances the achievement,
		/// queues a full flash and rebuilds the inventory.
		/// </summary>
		void UpgradeTool()
		{
			if (toolInst != null)
			{
				ClearNewFlag();
				UpgradeItemRequest (toolInst.ToolDef.upgradeData, toolInst.level, UpgradeType.Tool, toolInst.toolDefId, 
					onSuccess: () =>
					{
						toolInst.level++;
						int maxLevel = DefManager.toolDataFile.maxToolLevel;
                        // Equal to the maximum gives the maxed text and fireworks. Below it gives
                        // a level text and a sound pitched by the new level. Above the maximum,
                        // neither branch runs.
                        if (toolInst.level == maxLevel)
                        {
                            Audio.PlaySound(SoundFXType.UiAbilityMaxed);
                            UI.ShowTextSlamFade(Game.TEXT("ui_common_maxed"), this.ItemIcon_T.position, UILabelColorType.White, depth: 1000);
                            UI.ShowFireworkLine(Bg_UISprite, 15, 0.05f);
                        }
                        else if (toolInst.level < maxLevel)
                        {
                            Audio.PlaySound(SoundFXType.UiAbilityUpgrade, (toolInst.level * Audio.data.levelUpgradePitchMod));
                            UI.ShowTextSlamFade(Game.TEXT("ui_common_level").Replace ("{LEVEL}", toolInst.level.ToString()), 
                                this.ItemIcon_T.position, UILabelColorType.White, depth:1000);
                        }
						PlayerManager.playerAchievements.ModProgress(Achieve.NowYoureLearning, 1);
						flashOnRefresh = true;
						ShowStarBurst();
						InnerScreenInventory.instance.RefreshUI(false);
					}, 
					retryPurchaseCallback: () =>
					{
						this.UpgradeTool();
					},
					notEnoughGemsCallback: () =>
					{
						UI.ShowNotEnoughGems();
					});
			}
		}
		
		/// <summary>
		/// Equips into slot 0 of the tool slot and plays the tool sound. When CanEquip fails,
		/// nothing is shown.
		/// </summary>
		void EquipTool()
		{
			if (toolInst != null)
			{
				ClearNewFlag();
				CharacterClassInst current = PlayerManager.CurrentClassInst;
				string cantEquipMessage = string.Empty;
				if (toolInst.CanEquip(current, out cantEquipMessage))
				{
					toolInst.Equip(current, EquipSlotType.Tool, 0);
					PlayEquipSound(toolInst);
					InnerScreenInventory.instance.RefreshUI(false);
				}
			}
		}
		
		/// <summary>
		/// Clears the new flag and opens the tool details popup for this row.
		/// </summary>
		void ToolDetails()
		{
			if (toolInst != null)
			{
				ClearNewFlag();
				UI.ShowToolDetailsPopup(toolInst, this);
			}
		}
		#endregion

		/// <summary>
		/// Row height for layout: 65 when the entry is a ToolInst and 40 for every other type. It
		/// checks inventoryItem directly rather than the isTool flag.
		/// </summary>
		public int Height
		{
			get { return this.inventoryItem is ToolInst ? 65 : 40; }
		}
	}
}
