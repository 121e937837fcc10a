/*
 * Drives the inventory screen: it binds its widgets, switches between six gear tabs, lists the
 * current tab's items and equip slots, and keeps the stats panel and the gear count up to date.
 * Awake finds every widget reference by name in the object's own hierarchy, subscribes the six tab
 * buttons to ShowInvOfType, builds an icon tween per tab, hides the "new" badges, spawns the stats
 * panel and publishes itself in the static instance. Init runs after Awake, picks the Weapons tab
 * the first time only, then calls RefreshUI(true), which rebuilds the list for whichever tab is
 * selected. ShowInvOfType is the one path that changes selectedInventoryType and rebuilds
 * cmpInventoryItems and _cmpMiniEquipSlots; RefreshUI, FlashCurrentItems and
 * GetComponentForInventoryItem all read those lists. Tick rewrites the used/max gear label on
 * every tick and refreshes stats when a blessing expires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace CALNEVEL {
	public class InnerScreenInventory : UIInnerScreen {
		/// <summary>
		/// Every [NonSerialized] reference below starts null and is filled in Awake by a name
		/// lookup, so none of them can be used before Awake has run; each field name has the form
		/// ObjectName_ComponentType and is itself the lookup key passed through nameof, so renaming
		/// a field changes what Awake looks for.
		/// </summary>
		[NonSerialized] public BoxCollider2D WeaponTab_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ArmorTab_BoxCollider2D;
		[NonSerialized] public BoxCollider2D HelmetTab_BoxCollider2D;
		[NonSerialized] public BoxCollider2D AccessoryTab_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ToolTab_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ItemTab_BoxCollider2D;
		[NonSerialized] public BoxCollider2D InventoryScrollBar_FG_BoxCollider2D;
		[NonSerialized] public InnerScreenInventory InnerScreenInventory_InnerScreenInventory;
		[NonSerialized] public TinyButton WeaponTab_TinyButton;
		[NonSerialized] public TinyButton ArmorTab_TinyButton;
		[NonSerialized] public TinyButton HelmetTab_TinyButton;
		[NonSerialized] public TinyButton AccessoryTab_TinyButton;
		[NonSerialized] public TinyButton ToolTab_TinyButton;
		[NonSerialized] public TinyButton ItemTab_TinyButton;
		[NonSerialized] public TinyLabel InvSpaceVal_TinyLabel;
		[NonSerialized] public TinyUIAnim WeaponTabNewIcon_TinyUIAnim;
		[NonSerialized] public TinyUIAnim ArmorTabNewIcon_TinyUIAnim;
		[NonSerialized] public TinyUIAnim HelmetTabNewIcon_TinyUIAnim;
		[NonSerialized] public TinyUIAnim AccessoryTabNewIcon_TinyUIAnim;
		[NonSerialized] public TinyUIAnim ToolTabNewIcon_TinyUIAnim;
		[NonSerialized] public TinyUIAnim ItemTabNewIcon_TinyUIAnim;
		[NonSerialized] public Transform InnerScreenInventory_T;
		[NonSerialized] public Transform CharacterInfoContainer_T;
		[NonSerialized] public Transform PaperBG_T;
		[NonSerialized] public Transform Paper_spots_1_T;
		[NonSerialized] public Transform Paper_spots_2_T;
		[NonSerialized] public Transform Paper_detail_0_T;
		[NonSerialized] public Transform Paper_detail_1_T;
		[NonSerialized] public Transform StatContainer_T;
		[NonSerialized] public Transform InventoryTabGrid_T;
		[NonSerialized] public Transform WeaponTab_T;
		[NonSerialized] public Transform WeaponTabIcon_T;
		[NonSerialized] public Transform WeaponTabNewIcon_T;
		[NonSerialized] public Transform ArmorTab_T;
		[NonSerialized] public Transform ArmorTabIcon_T;
		[NonSerialized] public Transform ArmorTabNewIcon_T;
		[NonSerialized] public Transform HelmetTab_T;
		[NonSerialized] public Transform HelmetTabIcon_T;
		[NonSerialized] public Transform HelmetTabNewIcon_T;
		[NonSerialized] public Transform AccessoryTab_T;
		[NonSerialized] public Transform AccessoryTabIcon_T;
		[NonSerialized] public Transform AccessoryTabNewIcon_T;
		[NonSerialized] public Transform ToolTab_T;
		[NonSerialized] public Transform ToolTabIcon_T;
		[NonSerialized] public Transform ToolTabNewIcon_T;
		[NonSerialized] public Transform ItemTab_T;
		[NonSerialized] public Transform ItemTabIcon_T;
		[NonSerialized] public Transform ItemTabNewIcon_T;
		[NonSerialized] public Transform InventorySection_T;
		[NonSerialized] public Transform InvSpaceVal_T;
		[NonSerialized] public Transform InventoryBg_T;
		[NonSerialized] public Transform Backing_T;
		[NonSerialized] public Transform ShadowTop_T;
		[NonSerialized] public Transform MiniEquipSlotGrid_T;
		[NonSerialized] public Transform InventoryScrollBar_T;
		[NonSerialized] public Transform FiligreeLeft_T;
		[NonSerialized] public Transform FiligreeRight_T;
		[NonSerialized] public Transform InventoryScrollBar_BG_T;
		[NonSerialized] public Transform InventoryScrollBar_FG_T;
		[NonSerialized] public Transform InventoryScroll_T;
		[NonSerialized] public Transform InventoryGrid_T;
		[NonSerialized] public UIDragScrollView WeaponTab_UIDragScrollView;
		[NonSerialized] public UIDragScrollView ArmorTab_UIDragScrollView;
		[NonSerialized] public UIDragScrollView HelmetTab_UIDragScrollView;
		[NonSerialized] public UIDragScrollView AccessoryTab_UIDragScrollView;
		[NonSerialized] public UIDragScrollView ToolTab_UIDragScrollView;
		[NonSerialized] public UIDragScrollView ItemTab_UIDragScrollView;
		[NonSerialized] public UIGrid InventoryTabGrid_UIGrid;
		[NonSerialized] public UIGrid MiniEquipSlotGrid_UIGrid;
		[NonSerialized] public UIGrid InventoryGrid_UIGrid;
		[NonSerialized] public UILabel InvSpaceVal_UILabel;
		[NonSerialized] public UIPanel InventoryScrollBar_UIPanel;
		[NonSerialized] public UIPanel InventoryScroll_UIPanel;
		[NonSerialized] public UIScrollBar InventoryScrollBar_UIScrollBar;
		[NonSerialized] public UIScrollView InventoryScroll_UIScrollView;
		[NonSerialized] public UISprite PaperBG_UISprite;
		[NonSerialized] public UISprite Paper_spots_1_UISprite;
		[NonSerialized] public UISprite Paper_spots_2_UISprite;
		[NonSerialized] public UISprite Paper_detail_0_UISprite;
		[NonSerialized] public UISprite Paper_detail_1_UISprite;
		[NonSerialized] public UISprite WeaponTab_UISprite;
		[NonSerialized] public UISprite WeaponTabIcon_UISprite;
		[NonSerialized] public UISprite WeaponTabNewIcon_UISprite;
		[NonSerialized] public UISprite ArmorTab_UISprite;
		[NonSerialized] public UISprite ArmorTabIcon_UISprite;
		[NonSerialized] public UISprite ArmorTabNewIcon_UISprite;
		[NonSerialized] public UISprite HelmetTab_UISprite;
		[NonSerialized] public UISprite HelmetTabIcon_UISprite;
		[NonSerialized] public UISprite HelmetTabNewIcon_UISprite;
		[NonSerialized] public UISprite AccessoryTab_UISprite;
		[NonSerialized] public UISprite AccessoryTabIcon_UISprite;
		[NonSerialized] public UISprite AccessoryTabNewIcon_UISprite;
		[NonSerialized] public UISprite ToolTab_UISprite;
		[NonSerialized] public UISprite ToolTabIcon_UISprite;
		[NonSerialized] public UISprite ToolTabNewIcon_UISprite;
		[NonSerialized] public UISprite ItemTab_UISprite;
		[NonSerialized] public UISprite ItemTabIcon_UISprite;
		[NonSerialized] public UISprite ItemTabNewIcon_UISprite;
		[NonSerialized] public UISprite InventoryBg_UISprite;
		[NonSerialized] public UISprite Backing_UISprite;
		[NonSerialized] public UISprite ShadowTop_UISprite;
		[NonSerialized] public UISprite FiligreeLeft_UISprite;
		[NonSerialized] public UISprite FiligreeRight_UISprite;
		[NonSerialized] public UISprite InventoryScrollBar_BG_UISprite;
		[NonSerialized] public UISprite InventoryScrollBar_FG_UISprite;
		[NonSerialized] public UIWidget InnerScreenInventory_UIWidget;

		/// <summary>
		/// Spawned in Awake under StatContainer_T; RefreshUI and Tick call into it, so it must
		/// exist before Init or Tick runs.
		/// </summary>
		public CmpCharacterStats characterStats;
		/// <summary>
		/// One tween per tab icon, created in Awake and handed to UI.SetTabSelected each time the
		/// selected tab changes.
		/// </summary>
		private TweenPosition _weaponIconTween;
		private TweenPosition _armorIconTween;
		private TweenPosition _helmetIconTween;
		private TweenPosition _accessoryIconTween;
		private TweenPosition _toolIconTween;
		private TweenPosition _itemIconTween;
		/// <summary>
		/// None means no tab has been shown yet; ShowInvOfType compares incoming clicks against
		/// this value to tell a re-click from a tab switch.
		/// </summary>
		public InventoryType selectedInventoryType = InventoryType.None;
		/// <summary>
		/// Makes the Weapons default apply on the first Init only, so reopening the screen keeps
		/// whatever tab was last selected.
		/// </summary>
		private bool _defaultedToWeapons;
		/// <summary>
		/// Components for the items of the selected tab only; replaced by Fill in ShowInvOfType and
		/// read by FlashCurrentItems, RefreshUI and GetComponentForInventoryItem.
		/// </summary>
		public List<CmpInventoryItem> cmpInventoryItems = new List<CmpInventoryItem>();
		/// <summary>
		/// Mini equip slots filtered to the EquipSlotType of the selected tab; rebuilt alongside
		/// cmpInventoryItems.
		/// </summary>
		private List<CmpMiniEquipSlot> _cmpMiniEquipSlots = new List<CmpMiniEquipSlot>();
		
#region STATIC
		/// <summary>
		/// None is a -1 sentinel for "no tab"; the six real tabs run 0 to 5.
		/// </summary>
		public enum InventoryType {
			None = -1,
			Weapons = 0,
			Armor = 1,
			Helmets = 2,
			Accessories = 3,
			Tools = 4,
			Items = 5,
		}

		/// <summary>
		/// Only the six real tabs have entries; the indexer in ShowInvOfType throws
		/// KeyNotFoundException for None, so ShowInvOfType, and RefreshUI(true) through it, must
		/// only run once a real tab has been chosen, which Init ensures by picking Weapons first.
		/// </summary>
		Dictionary<InventoryType, EquipSlotType> _inventoryTypeToEquipSlotType = new Dictionary<InventoryType, EquipSlotType>() {
			{ InventoryType.Weapons, EquipSlotType.Weapon },
			{ InventoryType.Armor, EquipSlotType.Armor },
			{ InventoryType.Helmets, EquipSlotType.Helmet },
			{ InventoryType.Accessories, EquipSlotType.Accessory },
			{ InventoryType.Tools, EquipSlotType.Tool },
			{ InventoryType.Items, EquipSlotType.Item },
		};

		/// <summary>
		/// Maps a gear's GearDef.type onto a tab; only Accessory, Armor, Helmet and Weapon are
		/// mapped, so any other gear type, and so never Tools or Items, comes back as None. Static,
		/// so it reads no screen state.
		/// </summary>
		public static InventoryType GetInventoryTypeForGear(GearInstance gear) {
			var type = InventoryType.None;
			switch(gear.GearDef.type) {
				case GearType.Accessory: type = InventoryType.Accessories; break;
				case GearType.Armor: type = InventoryType.Armor; break;
				case GearType.Helmet: type = InventoryType.Helmets; break;
				case GearType.Weapon: type = InventoryType.Weapons; break;
			}
			return type;
		}
#endregion


		void Awake() {
			// Builds one dictionary of the whole hierarchy under this object; every SetField call
			// below looks its name up in this same dictionary instead of searching the scene
			// again.
			InstaFinderUtils.DicAll(gameObject, out var allDic);
			WeaponTab_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(WeaponTab_BoxCollider2D)}", allDic);
			ArmorTab_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(ArmorTab_BoxCollider2D)}", allDic);
			HelmetTab_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(HelmetTab_BoxCollider2D)}", allDic);
			AccessoryTab_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(AccessoryTab_BoxCollider2D)}", allDic);
			ToolTab_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(ToolTab_BoxCollider2D)}", allDic);
			ItemTab_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(ItemTab_BoxCollider2D)}", allDic);
			InventoryScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_FG_BoxCollider2D)}", allDic);
			InnerScreenInventory_InnerScreenInventory = InstaFinderUtils.SetField<InnerScreenInventory>(nameof(InnerScreenInventory), $"{nameof(InnerScreenInventory_InnerScreenInventory)}", allDic);
			WeaponTab_TinyButton = InstaFinderUtils.SetField<TinyButton>(nameof(InnerScreenInventory), $"{nameof(WeaponTab_TinyButton)}", allDic);
			ArmorTab_TinyButton = InstaFinderUtils.SetField<TinyButton>(nameof(InnerScreenInventory), $"{nameof(ArmorTab_TinyButton)}", allDic);
			HelmetTab_TinyButton = InstaFinderUtils.SetField<TinyButton>(nameof(InnerScreenInventory), $"{nameof(HelmetTab_TinyButton)}", allDic);
			AccessoryTab_TinyButton = InstaFinderUtils.SetField<TinyButton>(nameof(InnerScreenInventory), $"{nameof(AccessoryTab_TinyButton)}", allDic);
			ToolTab_TinyButton = InstaFinderUtils.SetField<TinyButton>(nameof(InnerScreenInventory), $"{nameof(ToolTab_TinyButton)}", allDic);
			ItemTab_TinyButton = InstaFinderUtils.SetField<TinyButton>(nameof(InnerScreenInventory), $"{nameof(ItemTab_TinyButton)}", allDic);
			InvSpaceVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(nameof(InnerScreenInventory), $"{nameof(InvSpaceVal_TinyLabel)}", allDic);
			WeaponTabNewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(nameof(InnerScreenInventory), $"{nameof(WeaponTabNewIcon_TinyUIAnim)}", allDic);
			ArmorTabNewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(nameof(InnerScreenInventory), $"{nameof(ArmorTabNewIcon_TinyUIAnim)}", allDic);
			HelmetTabNewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(nameof(InnerScreenInventory), $"{nameof(HelmetTabNewIcon_TinyUIAnim)}", allDic);
			AccessoryTabNewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(nameof(InnerScreenInventory), $"{nameof(AccessoryTabNewIcon_TinyUIAnim)}", allDic);
			ToolTabNewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(nameof(InnerScreenInventory), $"{nameof(ToolTabNewIcon_TinyUIAnim)}", allDic);
			ItemTabNewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(nameof(InnerScreenInventory), $"{nameof(ItemTabNewIcon_TinyUIAnim)}", allDic);
			InnerScreenInventory_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InnerScreenInventory_T)}", allDic);
			CharacterInfoContainer_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(CharacterInfoContainer_T)}", allDic);
			PaperBG_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(PaperBG_T)}", allDic);
			Paper_spots_1_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(Paper_spots_1_T)}", allDic);
			Paper_spots_2_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(Paper_spots_2_T)}", allDic);
			Paper_detail_0_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(Paper_detail_0_T)}", allDic);
			Paper_detail_1_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(Paper_detail_1_T)}", allDic);
			StatContainer_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(StatContainer_T)}", allDic);
			InventoryTabGrid_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryTabGrid_T)}", allDic);
			WeaponTab_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(WeaponTab_T)}", allDic);
			WeaponTabIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(WeaponTabIcon_T)}", allDic);
			WeaponTabNewIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(WeaponTabNewIcon_T)}", allDic);
			ArmorTab_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ArmorTab_T)}", allDic);
			ArmorTabIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ArmorTabIcon_T)}", allDic);
			ArmorTabNewIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ArmorTabNewIcon_T)}", allDic);
			HelmetTab_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(HelmetTab_T)}", allDic);
			HelmetTabIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(HelmetTabIcon_T)}", allDic);
			HelmetTabNewIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(HelmetTabNewIcon_T)}", allDic);
			AccessoryTab_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(AccessoryTab_T)}", allDic);
			AccessoryTabIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(AccessoryTabIcon_T)}", allDic);
			AccessoryTabNewIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(AccessoryTabNewIcon_T)}", allDic);
			ToolTab_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ToolTab_T)}", allDic);
			ToolTabIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ToolTabIcon_T)}", allDic);
			ToolTabNewIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ToolTabNewIcon_T)}", allDic);
			ItemTab_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ItemTab_T)}", allDic);
			ItemTabIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ItemTabIcon_T)}", allDic);
			ItemTabNewIcon_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ItemTabNewIcon_T)}", allDic);
			InventorySection_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventorySection_T)}", allDic);
			InvSpaceVal_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InvSpaceVal_T)}", allDic);
			InventoryBg_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryBg_T)}", allDic);
			Backing_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(Backing_T)}", allDic);
			ShadowTop_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(ShadowTop_T)}", allDic);
			MiniEquipSlotGrid_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(MiniEquipSlotGrid_T)}", allDic);
			InventoryScrollBar_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_T)}", allDic);
			FiligreeLeft_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(FiligreeLeft_T)}", allDic);
			FiligreeRight_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(FiligreeRight_T)}", allDic);
			InventoryScrollBar_BG_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_BG_T)}", allDic);
			InventoryScrollBar_FG_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_FG_T)}", allDic);
			InventoryScroll_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryScroll_T)}", allDic);
			InventoryGrid_T = InstaFinderUtils.SetField<Transform>(nameof(InnerScreenInventory), $"{nameof(InventoryGrid_T)}", allDic);
			WeaponTab_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(nameof(InnerScreenInventory), $"{nameof(WeaponTab_UIDragScrollView)}", allDic);
			ArmorTab_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(nameof(InnerScreenInventory), $"{nameof(ArmorTab_UIDragScrollView)}", allDic);
			HelmetTab_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(nameof(InnerScreenInventory), $"{nameof(HelmetTab_UIDragScrollView)}", allDic);
			AccessoryTab_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(nameof(InnerScreenInventory), $"{nameof(AccessoryTab_UIDragScrollView)}", allDic);
			ToolTab_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(nameof(InnerScreenInventory), $"{nameof(ToolTab_UIDragScrollView)}", allDic);
			ItemTab_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(nameof(InnerScreenInventory), $"{nameof(ItemTab_UIDragScrollView)}", allDic);
			InventoryTabGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(nameof(InnerScreenInventory), $"{nameof(InventoryTabGrid_UIGrid)}", allDic);
			MiniEquipSlotGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(nameof(InnerScreenInventory), $"{nameof(MiniEquipSlotGrid_UIGrid)}", allDic);
			InventoryGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>(nameof(InnerScreenInventory), $"{nameof(InventoryGrid_UIGrid)}", allDic);
			InvSpaceVal_UILabel = InstaFinderUtils.SetField<UILabel>(nameof(InnerScreenInventory), $"{nameof(InvSpaceVal_UILabel)}", allDic);
			InventoryScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_UIPanel)}", allDic);
			InventoryScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>(nameof(InnerScreenInventory), $"{nameof(InventoryScroll_UIPanel)}", allDic);
			InventoryScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_UIScrollBar)}", allDic);
			InventoryScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>(nameof(InnerScreenInventory), $"{nameof(InventoryScroll_UIScrollView)}", allDic);
			PaperBG_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(PaperBG_UISprite)}", allDic);
			Paper_spots_1_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(Paper_spots_1_UISprite)}", allDic);
			Paper_spots_2_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(Paper_spots_2_UISprite)}", allDic);
			Paper_detail_0_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(Paper_detail_0_UISprite)}", allDic);
			Paper_detail_1_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(Paper_detail_1_UISprite)}", allDic);
			WeaponTab_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(WeaponTab_UISprite)}", allDic);
			WeaponTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(WeaponTabIcon_UISprite)}", allDic);
			WeaponTabNewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(WeaponTabNewIcon_UISprite)}", allDic);
			ArmorTab_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ArmorTab_UISprite)}", allDic);
			ArmorTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ArmorTabIcon_UISprite)}", allDic);
			ArmorTabNewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ArmorTabNewIcon_UISprite)}", allDic);
			HelmetTab_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(HelmetTab_UISprite)}", allDic);
			HelmetTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(HelmetTabIcon_UISprite)}", allDic);
			HelmetTabNewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(HelmetTabNewIcon_UISprite)}", allDic);
			AccessoryTab_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(AccessoryTab_UISprite)}", allDic);
			AccessoryTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(AccessoryTabIcon_UISprite)}", allDic);
			AccessoryTabNewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(AccessoryTabNewIcon_UISprite)}", allDic);
			ToolTab_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ToolTab_UISprite)}", allDic);
			ToolTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ToolTabIcon_UISprite)}", allDic);
			ToolTabNewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ToolTabNewIcon_UISprite)}", allDic);
			ItemTab_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ItemTab_UISprite)}", allDic);
			ItemTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ItemTabIcon_UISprite)}", allDic);
			ItemTabNewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ItemTabNewIcon_UISprite)}", allDic);
			InventoryBg_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(InventoryBg_UISprite)}", allDic);
			Backing_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(Backing_UISprite)}", allDic);
			ShadowTop_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(ShadowTop_UISprite)}", allDic);
			FiligreeLeft_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(FiligreeLeft_UISprite)}", allDic);
			FiligreeRight_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(FiligreeRight_UISprite)}", allDic);
			InventoryScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_BG_UISprite)}", allDic);
			InventoryScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>(nameof(InnerScreenInventory), $"{nameof(InventoryScrollBar_FG_UISprite)}", allDic);
			InnerScreenInventory_UIWidget = InstaFinderUtils.SetField<UIWidget>(nameof(InnerScreenInventory), $"{nameof(InnerScreenInventory_UIWidget)}", allDic);
			
			// TABBING BUTTONS
			WeaponTab_TinyButton.Subscribe(() =>ShowInvOfType(InventoryType.Weapons), SoundFXType.UiTabSwitch);
			ArmorTab_TinyButton.Subscribe(() => ShowInvOfType(InventoryType.Armor), SoundFXType.UiTabSwitch);
			HelmetTab_TinyButton.Subscribe(() => ShowInvOfType(InventoryType.Helmets), SoundFXType.UiTabSwitch);
			AccessoryTab_TinyButton.Subscribe(() => ShowInvOfType(InventoryType.Accessories), SoundFXType.UiTabSwitch);
			ToolTab_TinyButton.Subscribe(() => ShowInvOfType(InventoryType.Tools), SoundFXType.UiTabSwitch);
			ItemTab_TinyButton.Subscribe(() => ShowInvOfType(InventoryType.Items), SoundFXType.UiTabSwitch);

			// Each icon tweens between local heights 10 and 12, a two-unit bob, using the curve
			// settings stored under playerStatArrow; the tween is kept per tab so SetTabSelected
			// can drive it.
			Vector3 posA = new Vector3(0,10);
			Vector3 posB = new Vector3(0,12);
			var settings = Game.Def.curves.playerStatArrow;
			UI.AddTweenFromTo(WeaponTabIcon_UISprite.gameObject, posA, posB, settings, out _weaponIconTween);
			UI.AddTweenFromTo(ArmorTabIcon_UISprite.gameObject, posA, posB, settings, out _armorIconTween);
			UI.AddTweenFromTo(HelmetTabIcon_UISprite.gameObject, posA, posB, settings, out _helmetIconTween);
			UI.AddTweenFromTo(AccessoryTabIcon_UISprite.gameObject, posA, posB, settings, out _accessoryIconTween);
			UI.AddTweenFromTo(ToolTabIcon_UISprite.gameObject, posA, posB, settings, out _toolIconTween);
			UI.AddTweenFromTo(ItemTabIcon_UISprite.gameObject, posA, posB, settings, out _itemIconTween);


			// All six badges start hidden; CheckForNewNotifications shows or hides each one later.
			WeaponTabNewIcon_TinyUIAnim.gameObject.SetActive(false);
			ArmorTabNewIcon_TinyUIAnim.gameObject.SetActive(false);
			HelmetTabNewIcon_TinyUIAnim.gameObject.SetActive(false);
			AccessoryTabNewIcon_TinyUIAnim.gameObject.SetActive(false);
			ToolTabNewIcon_TinyUIAnim.gameObject.SetActive(false);
			ItemTabNewIcon_TinyUIAnim.gameObject.SetActive(false);

			// The stats panel hides character selection and enables the stat popup.
			characterStats = CmpCharacterStats.Spawn(StatContainer_T, showCharacterSelect: false, showStatPopup: true);
			
			// Set last, after all references are bound, so code reaching the screen through
			// instance finds it fully wired; before the first Awake it is null.
			instance = this;
		}
		/// <summary>
		/// Shows the display player in the current class's front idle pose, applies the one-time
		/// Weapons default, then rebuilds the list and marks the screen initialized.
		/// </summary>
		public override void Init() {
			base.Init();
			Game.ToggleDisplayPlayer(true);
			
			// Display data must be derived from the current class first, because the next line
			// passes PlayerManager.displayData to the display player.
			PlayerManager.SetDisplayDataFromClass(PlayerManager.CurrentCharacterClass);
			Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "FrontIdle", 1, false);
			
			// On the first Init ShowInvOfType(Weapons) moves selectedInventoryType off None, which
			// the forced rebuild in RefreshUI needs, since None has no entry in
			// _inventoryTypeToEquipSlotType.
			if(_defaultedToWeapons == false) {
				_defaultedToWeapons = true;
				ShowInvOfType(InventoryType.Weapons);
			}

			// Rebuilds the selected tab even on the first Init, right after ShowInvOfType; on
			// later Inits this is what picks up inventory changes made while the screen was
			// closed.
			RefreshUI(true);
			initialized = true;
		}
		/// <summary>
		/// Runs on every tick while the screen is active, so the label below stays current without
		/// any event telling it the gear count changed.
		/// </summary>
		public override void Tick(float dt) {
			base.Tick(dt);
			// Stats only need a refresh when PlayerManager reports a blessing has just expired,
			// which avoids rebuilding them on every tick.
			if(PlayerManager.CheckBlessingExpired()) {
				characterStats.RefreshStats();
			}
			// Shows used over maximum gear space, e.g. 12 pieces of gear with room for 40 gives
			// "12/40".
			int maxGearInv = PlayerManager.MaxGearInventorySpace();
			int currentGearInvCount = PlayerManager.GetGearCount();
			InvSpaceVal_UILabel.text = currentGearInvCount.ToString() + "/" + maxGearInv.ToString();
		}
		public static InnerScreenInventory instance;
		/// <summary>
		/// With recreateItemList the current tab's components are rebuilt through a forced
		/// ShowInvOfType; without it the existing components are only refreshed in place.
		/// </summary>
		public void RefreshUI(bool recreateItemList = false) {
			if(recreateItemList) {
				// Fill is handed the scroll bar during the rebuild, so the scroll value is saved
				// first and written back afterwards to keep the player's place in the list.
				var scrollSpot = InventoryScrollBar_UIScrollBar.value;
				ShowInvOfType(selectedInventoryType, forced: true);
				InventoryScrollBar_UIScrollBar.value = scrollSpot;
			}
			// Both calls are made, Refresh for the panel itself and RefreshStats for the stat
			// values.
			characterStats.Refresh();
			characterStats.RefreshStats();
			
			// Refreshes the existing slot and item components without creating new ones, so new or
			// removed items only show up after a rebuild.
			CmpMiniEquipExtentions.Refresh(_cmpMiniEquipSlots);
			CmpInventoryItemExtentions.Refresh(cmpInventoryItems);
		}
	
		/// <summary>
		/// Each tab is checked into its own variable before the results are combined, so all six
		/// checks run and every badge is updated; combining the calls directly with || would stop
		/// at the first true and leave later badges unchanged.
		/// </summary>
		public override bool CheckForNewNotifications() {
			var weaponsHasNew = CheckForNewItemsInInventoryType(InventoryType.Weapons, WeaponTabNewIcon_TinyUIAnim);
			var armorHasNew = CheckForNewItemsInInventoryType(InventoryType.Armor, ArmorTabNewIcon_TinyUIAnim);
			var helmetsHasNew = CheckForNewItemsInInventoryType(InventoryType.Helmets, HelmetTabNewIcon_TinyUIAnim);
			var accessoriesHasNew = CheckForNewItemsInInventoryType(InventoryType.Accessories, AccessoryTabNewIcon_TinyUIAnim);
			var toolsHasNew = CheckForNewItemsInInventoryType(InventoryType.Tools, ToolTabNewIcon_TinyUIAnim);
			var itemsHasNew = CheckForNewItemsInInventoryType(InventoryType.Items, ItemTabNewIcon_TinyUIAnim);
			var hasNew = weaponsHasNew || armorHasNew || helmetsHasNew || accessoriesHasNew || toolsHasNew || itemsHasNew;
			return hasNew;
		}

		/// <summary>
		/// Keeps the first two Item equip slots (indices 0 and 1) and unequips anything in the
		/// slots from index 2 on; with four Item slots only indices 2 and 3 are checked. An
		/// instanceId above -1 marks an occupied slot, so empty slots are skipped.
		/// </summary>
		public void UnequipExtraItems() {
			var classInst = PlayerManager.CurrentClassInst;
			var slots = classInst.GetEquipSlotsOfType(EquipSlotType.Item);
			for(int k = 2; k < slots.Length; k++) {
				var slot = slots[k];
				if(slot.instanceId > -1) {
					classInst.Unequip(slot.slotType, slot.slotIndex);
				}
			}
			// A plain refresh without rebuilding the list is enough here, because only equip state
			// changed.
			RefreshUI();
		}
		
		/// <summary>
		/// Stops at the first item that IsNew reports for the current class, plays the badge's
		/// NewNotification animation and returns true; if no item is new, or the list is empty, the
		/// badge is hidden and false is returned.
		/// </summary>
		private bool CheckForNewItemsInInventoryType(InventoryType inventoryType, TinyUIAnim newIcon) {
			var classInst = PlayerManager.CurrentClassInst;
			var list = PlayerManager.GetInventoryForType(inventoryType, classInst);
			for(int k = 0; k < list.Count; k++) {
				var item = list[k];
				if(item.IsNew(classInst)) {
					newIcon.PlayAnimation(UIAnimationType.NewNotification);
					return true;
				}
			}
			newIcon.gameObject.SetActive(false);
			return false;
		}
		
		/// <summary>
		/// Flashes at most the first five components, each 0.05 seconds after the one before it: k
		/// = 0 starts at once and k = 4 starts after 0.2 seconds. item is declared inside the loop
		/// body, so each delayed call captures its own component rather than the last one.
		/// </summary>
		public void FlashCurrentItems() {
			for(int k = 0; k < cmpInventoryItems.Count && k < 5; k++) {
				var item = cmpInventoryItems[k];
				Game.DelayedFunction(()=> {
					item.quickFlashOnRefresh = true;
					item.Refresh();
				}, 0.05f * k);
			}
		}
		
		/// <summary>
		/// Central path for tab changes. Without forced, a click on the selected tab just flashes
		/// the current items and returns; forced skips that check so RefreshUI can rebuild the same
		/// tab.
		/// </summary>
		private void ShowInvOfType(InventoryType inventoryType, bool forced = false) {
			if(inventoryType == selectedInventoryType && forced == false) {
				FlashCurrentItems();
				return;
			}
			// Set before the lookups below, which all read selectedInventoryType rather than the
			// parameter.
			selectedInventoryType = inventoryType;

			// Exactly one of these six calls gets true, so the tab sprites, icons and tweens
			// always show a single selected tab.
			UI.SetTabSelected(inventoryType == InventoryType.Weapons, WeaponTab_UISprite, WeaponTabIcon_UISprite, _weaponIconTween);
			UI.SetTabSelected(inventoryType == InventoryType.Armor, ArmorTab_UISprite, ArmorTabIcon_UISprite, _armorIconTween);
			UI.SetTabSelected(inventoryType == InventoryType.Helmets, HelmetTab_UISprite, HelmetTabIcon_UISprite, _helmetIconTween);
			UI.SetTabSelected(inventoryType == InventoryType.Accessories, AccessoryTab_UISprite, AccessoryTabIcon_UISprite, _accessoryIconTween);
			UI.SetTabSelected(inventoryType == InventoryType.Tools, ToolTab_UISprite, ToolTabIcon_UISprite, _toolIconTween);
			UI.SetTabSelected(inventoryType == InventoryType.Items, ItemTab_UISprite, ItemTabIcon_UISprite, _itemIconTween);
			// Throws for None, because the table holds only the six real tabs.
			EquipSlotType slotType = _inventoryTypeToEquipSlotType[selectedInventoryType];
			// The slot list is filled under MiniEquipSlotGrid and filtered to the slot type of the
			// tab, e.g. the Helmets tab shows only Helmet slots.
			_cmpMiniEquipSlots.Fill(parent: MiniEquipSlotGrid_UIGrid, parentT: MiniEquipSlotGrid_T, filterType: slotType);
			// The item list depends on both the tab and the current class instance, so switching
			// class needs a rebuild to show the right items.
			var items = PlayerManager.GetInventoryForType(selectedInventoryType, PlayerManager.CurrentClassInst);


			// Fill receives the grid, scroll view and scroll bar so the list lays out and scrolls
			// within this screen's inventory panel.
			cmpInventoryItems.Fill(items, p: InventoryGrid_T, grid: InventoryGrid_UIGrid, sv: InventoryScroll_UIScrollView, sb: InventoryScrollBar_UIScrollBar);
			// Flashes the new items after the rebuild, the same effect as re-clicking a tab.
			FlashCurrentItems();
		}
		
		/// <summary>
		/// Linear search matching by reference, since an interface type cannot overload ==; returns
		/// null when the item belongs to another tab or is not listed.
		/// </summary>
		public CmpInventoryItem GetComponentForInventoryItem(IInventoryItem item) {
			for(int k = 0; k < cmpInventoryItems.Count; k++) {
				var _cmp = cmpInventoryItems[k];
				if(_cmp.inventoryItem == item) return _cmp;
			}
			return null;
		}


		/// <summary>
		/// Both out values get the same tab transform; None or any other value gives null for both,
		/// so callers must check before using them.
		/// </summary>
		public void GetTabToPointTo(InventoryType type, out Transform pointTarget, out Transform passTarget) {
			switch(type) {
				case InventoryType.Weapons: pointTarget = WeaponTab_T; passTarget = WeaponTab_T;break;
				case InventoryType.Armor: pointTarget = ArmorTab_T; passTarget = ArmorTab_T;break;
				case InventoryType.Helmets: pointTarget = HelmetTab_T; passTarget = HelmetTab_T;break;
				case InventoryType.Accessories: pointTarget = AccessoryTab_T; passTarget = AccessoryTab_T;break;
				case InventoryType.Tools: pointTarget = ToolTab_T; passTarget = ToolTab_T;break;
				case InventoryType.Items: pointTarget = ItemTab_T; passTarget = ItemTab_T;break;
				default: pointTarget = null; passTarget = null;break;
			}
		}
	}
}
