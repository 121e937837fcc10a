using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The player inner screen of ScreenGame with three tabs: the abilities of the player (listed as CmpInventoryItems),
	/// its skills and its classes. Prefab Resources/UI/InnerScreens/InnerScreenPlayer: a UIWidget on the root;
	/// tab buttons "AbilityTab", "SkillsTab", "ClassesTab" (TinyButton); contents "AbilitiesContent", "SkillsContent",
	/// "ClassesContent"; "ItemGrid" (UIGrid) in "ItemScroll" (UIScrollView) with "ItemScrollBar" (UIScrollBar); "HeroPodium".
	/// </summary>
	public class InnerScreenPlayer : UIInnerScreen
	{
		public enum TabType
		{
			Abilities,
			Skills,
			Classes
		}

		// the stand the hero is shown on
		public class HeroPodium
		{
			public const float CHEER_TIME = 1f;

			public void PlayPodiumCheerAnim()
			{
				Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "Cheer", 1f, false, true);
				Game.DelayedFunction(() => Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "FrontIdle", 1f, false, true), CHEER_TIME);
			}
		}

		public static InnerScreenPlayer instance;

		[NonSerialized] public TabType currentTab;
		[NonSerialized] public List<CmpInventoryItem> cmpInventoryItems = new List<CmpInventoryItem>();
		[NonSerialized] public HeroPodium heroPodium = new HeroPodium();

		[NonSerialized] public Transform AbilityTab_T;
		[NonSerialized] public Transform SkillsTab_T;
		[NonSerialized] public Transform ClassesTab_T;
		[NonSerialized] public Transform AbilitiesContent_T;
		[NonSerialized] public Transform SkillsContent_T;
		[NonSerialized] public Transform ClassesContent_T;
		[NonSerialized] public Transform ItemGrid_T;
		[NonSerialized] public UIGrid ItemGrid_UIGrid;
		[NonSerialized] public UIScrollView ItemScroll_UIScrollView;
		[NonSerialized] public UIScrollBar ItemScrollBar_UIScrollBar;

		void Awake()
		{
			instance = this;
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			AbilityTab_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "AbilityTab_T", d);
			SkillsTab_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "SkillsTab_T", d);
			ClassesTab_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "ClassesTab_T", d);
			AbilitiesContent_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "AbilitiesContent_T", d);
			SkillsContent_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "SkillsContent_T", d);
			ClassesContent_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "ClassesContent_T", d);
			ItemGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenPlayer", "ItemGrid_T", d);
			ItemGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenPlayer", "ItemGrid_UIGrid", d);
			ItemScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenPlayer", "ItemScroll_UIScrollView", d);
			ItemScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("InnerScreenPlayer", "ItemScrollBar_UIScrollBar", d);
			AbilityTab_T.GetComponent<TinyButton>().Subscribe(() => SelectTab(TabType.Abilities), SoundFXType.UiTabSwitch);
			SkillsTab_T.GetComponent<TinyButton>().Subscribe(() => SelectTab(TabType.Skills), SoundFXType.UiTabSwitch);
			ClassesTab_T.GetComponent<TinyButton>().Subscribe(() => SelectTab(TabType.Classes), SoundFXType.UiTabSwitch);
		}

		public override void Init()
		{
			base.Init();
			SelectTab(currentTab);
			initialized = true;
		}

		public void SelectTab(TabType tab)
		{
			currentTab = tab;
			AbilitiesContent_T.gameObject.SetActive(tab == TabType.Abilities);
			SkillsContent_T.gameObject.SetActive(tab == TabType.Skills);
			ClassesContent_T.gameObject.SetActive(tab == TabType.Classes);
			Refresh();
		}

		// lists the abilities of the player's class on the abilities tab (the other tabs show their own content)
		public void Refresh()
		{
			List<IInventoryItem> items = currentTab == TabType.Abilities
				? PlayerManager.CurrentClassInst.GetAllAbilityInventoryIItems()
				: new List<IInventoryItem>();
			cmpInventoryItems.Fill(items, ItemGrid_T, ItemGrid_UIGrid, ItemScroll_UIScrollView, ItemScrollBar_UIScrollBar);
		}

		// flashes the hero's weapon and armor in the palette animation
		public void PlayPaletteAnim(AnimPaletteData data)
		{
			Game.displayPlayer.PlayWeaponPaletteAnim(data);
			Game.displayPlayer.PlayArmorPaletteAnim(data, 1);
		}

		public override bool CheckForNewNotifications()
		{
			List<AbilityInventoryItem> abilities = PlayerManager.CurrentClassInst.GetAllAbilityInventoryItems();
			for (int i = 0; i < abilities.Count; i++)
			{
				if (abilities[i].IsNew(PlayerManager.CurrentClassInst))
				{
					return true;
				}
			}
			return false;
		}
	}
}
