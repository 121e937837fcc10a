using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	// ScreenHUD: its elements shown by mask, the screen transitions and circle wipes, its buttons, and its set up and tick
	public partial class ScreenHUD : UIBase
	{
		[Flags]
		public enum HUDElementType
		{
			None = 0,
			AbilityButtons = 1 << 0,
			ItemButtons = 1 << 1,
			HpContainer = 1 << 2,
			ApContainer = 1 << 3,
			SuperContainer = 1 << 4,
			ToolContainer = 1 << 5,
			MainTopElements = 1 << 6,
			MainTimeContainer = 1 << 7,
			ChestDistanceBarContainer = 1 << 8,
			CollectablesContainer = 1 << 9,
			DungeonTimer = 1 << 10,
			FishingRodControls = 1 << 11,
			FishingNookInfo = 1 << 12,
			FishingControl = 1 << 13,
			FishingHUDButtons = 1 << 14,
			OutpostContainer = 1 << 15,
			MinecartMadness = 1 << 16,
			ContinueContainer = 1 << 17,
			Archery = 1 << 18
		}

		public enum HUDScreenTransitions
		{
			NONE,
			LevelBegin,
			AreaSplitEnter,
			AreaSplitExit,
			WarpZoneEnter,
			WarpZoneExit,
			OutpostEnter,
			OutpostExit,
			SuperActive,
			SuperEnd
		}

		public static readonly Vector3 REVIVE_LOOT_CONTAINER_START_POSITION = new Vector3(0f, 120f, 0f);
		public static readonly Vector3 REVIVE_LOOT_CONTAINER_END_POSITION = Vector3.zero;

		public const float CIRCLE_OPEN_SCALE = 6f;
		public const float CIRCLE_CLOSED_SCALE = 0.02f;
		public const float CIRCLE_WIPE_TIME = 0.6f;
		public const float NOW_ENTERING_TIME = 2f;
		public const float NOW_ENTERING_FADE_TIME = 0.3f;

		public float tutorialFadeOutTime = 0.3f;
		public AnimationCurve tutorialFadeOutCurve;

		public Action OnSucessfulEmberprint;

		[NonSerialized] public List<LootDroplet> unclaimedLootDropInlets = new List<LootDroplet>();
		List<CmpLootSlideout> _currentSlideouts = new List<CmpLootSlideout>();
		List<CmpStatusEffect> _statusEffects = new List<CmpStatusEffect>();
		List<CmpChooseChestHeart> _chooseChestHeartComponents = new List<CmpChooseChestHeart>();
		Queue<BouncyTextRequest> bouncyTextQueue = new Queue<BouncyTextRequest>();
		Dictionary<HUDElementType, List<HUDElement>> elementDic = new Dictionary<HUDElementType, List<HUDElement>>();
		Vector3 _apContainerStartPos;
		Coroutine _elementsRoutine;

		void Awake()
		{
			instance = this;
			InstaFindFields();
			AutorunToggle_TinyButton.clickCallback = () => Game.autoModeEnabled = !Game.autoModeEnabled;
			NookLeaderBoardButt_TinyButton.clickCallback = FishingManager.ShowLeaderBoard;
			NookInfoLeaderBoardButton_TinyButton.clickCallback = FishingManager.ShowLeaderBoard;
			OutpostContinue_TinyButton.clickCallback = OnOutpostContinueClick;
			OutpostSkipSave_TinyButton.clickCallback = OnOutpostContinueClick;
			OutpostQuit_TinyButton.clickCallback = SaveAndQuitOutpost;
			AddElement(HUDElementType.AbilityButtons, AbilityGrid_T);
			AddElement(HUDElementType.ItemButtons, ItemGrid_T);
			AddElement(HUDElementType.HpContainer, HealthContainer_T);
			AddElement(HUDElementType.ApContainer, APContainer_T);
			AddElement(HUDElementType.SuperContainer, Special_T);
			AddElement(HUDElementType.ToolContainer, OffHand_T);
			AddElement(HUDElementType.MainTopElements, TL_T);
			AddElement(HUDElementType.MainTopElements, TC_T);
			AddElement(HUDElementType.MainTimeContainer, TimerContainer_T);
			AddElement(HUDElementType.ChestDistanceBarContainer, DistanceBarContainer_T);
			AddElement(HUDElementType.CollectablesContainer, CollectableContainer_T);
			AddElement(HUDElementType.DungeonTimer, DungeonTimer_T);
			AddElement(HUDElementType.FishingRodControls, Rod_T);
			AddElement(HUDElementType.FishingRodControls, RodDurabilityContainer_T);
			AddElement(HUDElementType.FishingRodControls, Lure_T);
			AddElement(HUDElementType.FishingNookInfo, NookContainer_T);
			AddElement(HUDElementType.FishingControl, FishingControlButton_T);
			AddElement(HUDElementType.FishingHUDButtons, FishingLeaderBoardContainer_T);
			AddElement(HUDElementType.FishingHUDButtons, FishingRefreshContainer_T);
			AddElement(HUDElementType.OutpostContainer, OutpostContainer_T);
			AddElement(HUDElementType.MinecartMadness, MinecartContainer1_T);
			AddElement(HUDElementType.MinecartMadness, MinecartContainer2_T);
			AddElement(HUDElementType.MinecartMadness, MinecartHeartContainer_T);
			AddElement(HUDElementType.MinecartMadness, MinecartJumpMeter_T);
			AddElement(HUDElementType.ContinueContainer, ContinueContainer_T);
			AddElement(HUDElementType.Archery, ArcheryContainer1_T);
			AddElement(HUDElementType.Archery, ArcheryContainer2_T);
			AddElement(HUDElementType.Archery, ArcheryContainer3_T);
			_apContainerStartPos = APContainer_T.localPosition;
			playerShieldBarEffect = new TinySprite();
			playerShieldBarEffect.Init(HealthBarShield_UISprite);
			bossShieldBarEffect = new TinySprite();
			bossShieldBarEffect.Init(BossShieldVal_UISprite);
			_hpBarFlash = new UIBarFlash(HealthBarDamageFill_UISprite, HealthBarAnim_TinyUIAnim, HeartIconAnim_TinyUIAnim,
				UIAnimationType.HpBarFill, UIAnimationType.HpBarDrain, UIAnimationType.HeartGain, UIAnimationType.HeartDamage);
			_apBarFlash = new UIBarFlash(APBarUsedFill_UISprite, APBarAnim_TinyUIAnim, ApIconAnim_TinyUIAnim,
				UIAnimationType.ApBarFill, UIAnimationType.ApBarDrain, UIAnimationType.ApIconGain, UIAnimationType.ApIconDamage);
			CircleWipe_T.gameObject.SetActive(false);
			BlackSquare_T.gameObject.SetActive(false);
			DebugLogLabel_T.gameObject.SetActive(false);
			EnteringLBL_T.gameObject.SetActive(false);
			EnteringAreaVal_T.gameObject.SetActive(false);
		}

		void AddElement(HUDElementType type, Transform t)
		{
			List<HUDElement> ofType;
			if (!elementDic.TryGetValue(type, out ofType))
			{
				ofType = new List<HUDElement>();
				elementDic[type] = ofType;
			}
			ofType.Add(new HUDElement(type, t));
		}

		public override void Init()
		{
			_player = Game.player;
			if (_player != null)
			{
				_player.OnOutpostArrival -= OnOutpostArrival;
				_player.OnOutpostArrival += OnOutpostArrival;
				_player.OnOutpostAtCenter -= OnOutpostCentered;
				_player.OnOutpostAtCenter += OnOutpostCentered;
				_player.OnOutpostLeave -= OnOutpostLeave;
				_player.OnOutpostLeave += OnOutpostLeave;
			}
			// the bar goes back to its pool when the HUD is put away (CmpTopInfo.OnDisable)
			if (topInfoBar == null || !topInfoBar.gameObject.activeSelf)
			{
				topInfoBar = CmpTopInfo.Spawn(ScreenHUD_T.gameObject);
			}
			// a sign's choice still up when the last run ended (the player fell or left at it) goes with that run
			if (cmpGameModeChoice != null && cmpGameModeChoice.gameObject.activeSelf)
			{
				cmpGameModeChoice.Destroy();
			}
			if (cmpAreaSplitChoice != null && cmpAreaSplitChoice.gameObject.activeSelf)
			{
				cmpAreaSplitChoice.Destroy();
			}
			if (!_initializedHUDElements)
			{
				_initializedHUDElements = true;
				itemButtons = new CmpHudButton[0];
				abilityButtons = new CmpHudButton[0];
				toolButton = SpawnButton(OffHand_T, ToolButtonClicked);
				superButton = SpawnButton(Special_T, SuperButtonClicked);
				lureButton = SpawnButton(Lure_T, () => UI.ShowPopup(UISubType.PopupLureInventory));
				rodButton = SpawnButton(Rod_T, null);
			}
			// the battle items and abilities of the equip slots, for the buttons
			PlayerManager.CreateBattleItems();
			PlayerManager.CurrentClassInst.CreateBattleAbilities();
			InitItemButtons();
			InitAbilityButtons();
			InitToolButton();
			InitSuperButton();
			// back from a screen opened during the run (a merchant's, the shop), the run's elements come back as they were
			ShowElementBits(Game.state == GameState.Playing ? currentMask : SHOW_NOTHING);
			base.Init();
			if (OnInitialization != null)
			{
				OnInitialization();
			}
		}

		CmpHudButton SpawnButton(Transform parent, Action onClick)
		{
			CmpHudButton button = CmpHudButton.Spawn(parent);
			button.button.clickCallback = onClick;
			return button;
		}

		void InitItemButtons()
		{
			_activeItemSlots = PlayerManager.CurrentClassInst.GetNumberOfEquipSlots(EquipSlotType.Item);
			itemButtons = ResizeButtons(itemButtons, _activeItemSlots, ItemGrid_T, ItemButtonClick);
			for (int i = 0; i < itemButtons.Length; i++)
			{
				ResetItemButton(i);
			}
			ItemGrid_UIGrid.Reposition();
		}

		void InitAbilityButtons()
		{
			_numActiveBattleAbilities = PlayerManager.CurrentClassInst.GetNumberOfEquipSlots(EquipSlotType.Ability);
			abilityButtons = ResizeButtons(abilityButtons, _numActiveBattleAbilities, AbilityGrid_T, AbilityButtonClicked);
			for (int i = 0; i < abilityButtons.Length; i++)
			{
				ResetAbilityButton(i);
			}
			AbilityGrid_UIGrid.Reposition();
			APContainer_T.localPosition = APContainerPosition();
			HUDElement.UpdatePositionsOfType(HUDElementType.ApContainer, elementDic);
		}

		CmpHudButton[] ResizeButtons(CmpHudButton[] buttons, int count, Transform grid, Action<int> onClick)
		{
			CmpHudButton[] result = new CmpHudButton[count];
			for (int i = 0; i < Mathf.Max(count, buttons.Length); i++)
			{
				if (i < count)
				{
					int index = i;
					result[i] = i < buttons.Length ? buttons[i] : SpawnButton(grid, () => onClick(index));
				}
				else
				{
					buttons[i].Destroy();
				}
			}
			return result;
		}

		public void ResetItemButton(int slotIndex)
		{
			if (slotIndex >= itemButtons.Length)
			{
				InitItemButtons();
				return;
			}
			CmpHudButton button = itemButtons[slotIndex];
			button.ResetState(true);
			button.SetContent(_player.GetBattleItem(slotIndex));
			RefreshItemButton(button);
		}

		// an item already on a button got more of its kind
		public void UpdateItemButton(ItemInst item)
		{
			for (int i = 0; i < itemButtons.Length; i++)
			{
				if (itemButtons[i].battleItem != null && itemButtons[i].battleItem.ItemDef == item.Def)
				{
					RefreshItemButton(itemButtons[i]);
					itemButtons[i].PlayButtonFlashEffect();
				}
			}
		}

		public void ResetAbilityButton(int slotIndex)
		{
			if (slotIndex >= abilityButtons.Length)
			{
				InitAbilityButtons();
				return;
			}
			CmpHudButton button = abilityButtons[slotIndex];
			button.ResetState(true);
			button.SetContent(_player.GetBattleAbility(slotIndex));
			RefreshAbilityButton(button);
		}

		public void NewAbilityReady(int slotIndex)
		{
			_numActiveBattleAbilities = Mathf.Max(_numActiveBattleAbilities, slotIndex + 1);
			abilityButtons = ResizeButtons(abilityButtons, _numActiveBattleAbilities, AbilityGrid_T, AbilityButtonClicked);
			AbilityGrid_UIGrid.Reposition();
			StartCoroutine(NewAbilityCR(slotIndex));
		}

		public void InitToolButton()
		{
			toolButton.ResetState(false);
			if (_player.battleTool != null && _player.battleTool.toolInst != null)
			{
				toolButton.item.spriteName = _player.battleTool.toolInst.ToolDef.Icon;
			}
		}

		public void InitSuperButton()
		{
			superButton.ResetState(false);
			superButton.item.spriteName = _player.GetSuperIconName();
			_player.SetButtonForSuper(superButton);
		}

		// where the AP bar sits: above the ability buttons, one row higher for each ability past the first
		public Vector3 APContainerPosition()
		{
			return _apContainerStartPos + new Vector3(0f, SIDE_BAR_ITEM_HEIGHT * Mathf.Max(0, _numActiveBattleAbilities - 1), 0f);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (_player == null)
			{
				return;
			}
			RefreshHealthBar(dt);
			RefershAbilitiesUI(dt);
			RefreshItemsUI();
			if (_player.battleTool != null)
			{
				RefreshToolUI();
			}
			RefreshSuperUI();
			UpdateStatusEffects(dt);
			CheckForLootDrops();
			if (Game.currentStats != null)
			{
				CurrentDistance_UILabel.text = ((int)Game.currentStats.distance).ToString();
			}
			if (Game.currentDungeon != null)
			{
				TimeSpan dungeonTime = TimeSpan.FromSeconds(Game.currentDungeon.currentDungeonTime);
				CurDungeonTime_UILabel.text = string.Format("{0,-2:00}:{1,-2:00}", dungeonTime.Minutes, dungeonTime.Seconds);
			}
			if (playerPerkProgAnimCD > 0f)
			{
				playerPerkProgAnimCD -= dt;
			}
			if (!showingBouncyText && bouncyTextQueue.Count > 0)
			{
				BouncyTextRequest next = bouncyTextQueue.Dequeue();
				StartBouncyText(next.text, next.onFinished, next.letterOrder);
			}
		}

		public void RefreshUI(float dt = 0f)
		{
			_player = Game.player;
			RefreshHealthBar(dt);
			RefershAbilitiesUI(dt);
			RefreshItemsUI();
			RefreshStatusEffects(_player);
			RefreshCharacterLevel();
		}

		// slides in the elements of the mask and slides out the others
		public Coroutine ShowElementBits(HUDElementType mask)
		{
			currentMask = mask;
			if (_elementsRoutine != null)
			{
				StopCoroutine(_elementsRoutine);
			}
			_elementsRoutine = gameObject.activeInHierarchy ? StartCoroutine(ShowElementBitsCR(mask)) : null;
			return _elementsRoutine;
		}

		IEnumerator ShowElementBitsCR(HUDElementType mask)
		{
			float longest = 0f;
			foreach (KeyValuePair<HUDElementType, List<HUDElement>> pair in elementDic)
			{
				bool show = (mask & pair.Key) != 0;
				for (int i = 0; i < pair.Value.Count; i++)
				{
					HUDElement element = pair.Value[i];
					if (element.shown == show)
					{
						continue;
					}
					element.shown = show;
					float time = show ? GUI_TRANSITION_IN_SPEED : GUI_TRANSITION_OUT_SPEED;
					longest = Mathf.Max(longest, time);
					if (show)
					{
						element.transform.gameObject.SetActive(true);
						StartCoroutine(Coroutines.Move(element.transform, element.HiddenPos(), element.shownPos, time, UI.curves.transIn));
					}
					else
					{
						StartCoroutine(HideElementCR(element, time));
					}
				}
			}
			yield return new WaitForSeconds(longest);
		}

		IEnumerator HideElementCR(HUDElement element, float time)
		{
			yield return Coroutines.Move(element.transform, element.transform.localPosition, element.HiddenPos(), time);
			if (!element.shown)
			{
				element.transform.gameObject.SetActive(false);
			}
		}

		public void InitiateScreenTransition(HUDScreenTransitions transition)
		{
			lastScreenTransition = transition;
			StartCoroutine(ScreenTransitionCR(transition));
		}

		IEnumerator ScreenTransitionCR(HUDScreenTransitions transition)
		{
			inScreenTransition = true;
			HUDElementType mask = MAIN_SHOW_MASK;
			switch (transition)
			{
				case HUDScreenTransitions.LevelBegin:
				case HUDScreenTransitions.AreaSplitExit:
				case HUDScreenTransitions.WarpZoneExit:
				case HUDScreenTransitions.OutpostExit:
				case HUDScreenTransitions.SuperEnd:
					mask = Game.currentDungeon != null ? DUNGEON_SHOW_MASK : MAIN_SHOW_MASK;
					break;
				case HUDScreenTransitions.AreaSplitEnter:
				case HUDScreenTransitions.WarpZoneEnter:
				case HUDScreenTransitions.OutpostEnter:
					mask = SHOW_NOTHING;
					break;
				case HUDScreenTransitions.SuperActive:
					mask = PlayerManager.CurrentCharacterClass == CharacterClass.Mage ? SUPER_ACTIVE_MAGE_SHOW_MASK : SUPER_ACTIVE_SHOW_MASK;
					break;
			}
			yield return ShowElementBits(mask);
			inScreenTransition = false;
		}

		// whether the current touch is on a UI element (a collider of the UI layer) rather than on the game
		public static bool DidClickUiElement()
		{
			if (UI.camera == null)
			{
				return false;
			}
			Vector3 point = UI.camera.ScreenToWorldPoint(Input.mousePosition);
			return Physics2D.OverlapPoint(point, UI.mask) != null;
		}

		Vector3 CircleWipeTarget()
		{
			Vector3 world = overrideCircleWipePosition && overridenCircleWipeWorldTransform != null
				? overridenCircleWipeWorldTransform.position
				: (Vector3)Game.player.CenterPos;
			return UI.WorldToUI(world);
		}

		void AimCircleWipe()
		{
			lastCircleZoomPosition = CircleWipeTarget();
			Vector3 local = CircleWipe_T.InverseTransformPoint(lastCircleZoomPosition);
			Vector2 size = CircleWipe_UITexture.localSize;
			CircleWipe_UITexTransformer.center = new Vector2(0.5f - local.x / size.x, 0.5f - local.y / size.y);
		}

		IEnumerator CircleWipeCR(float fromScale, float toScale, bool followTarget)
		{
			CircleWipe_T.gameObject.SetActive(true);
			UI.SetMaxDimensions(CircleWipe_UITexture);
			AimCircleWipe();
			for (float t = 0f; t < CIRCLE_WIPE_TIME; t += Time.unscaledDeltaTime)
			{
				if (followTarget)
				{
					AimCircleWipe();
				}
				float k = t / CIRCLE_WIPE_TIME;
				CircleWipe_UITexTransformer.scale = Mathf.Lerp(fromScale, toScale, k * k);
				yield return null;
			}
			CircleWipe_UITexTransformer.scale = toScale;
		}

		// closes the circle onto the player (or the overridden target), runs onClosed, then opens it again
		public IEnumerator CircleWipeFullCR(Action onClosed, bool followTarget = false)
		{
			yield return CircleWipeHalfCR(onClosed, followTarget);
			BlackSquare_T.gameObject.SetActive(false);
			overrideCircleWipePosition = false;
			yield return CircleWipeCR(CIRCLE_CLOSED_SCALE, CIRCLE_OPEN_SCALE, true);
			CircleWipe_T.gameObject.SetActive(false);
		}

		// closes the circle and leaves the screen covered, then runs onClosed
		public IEnumerator CircleWipeHalfCR(Action onClosed, bool followTarget = false)
		{
			yield return CircleWipeCR(CIRCLE_OPEN_SCALE, CIRCLE_CLOSED_SCALE, followTarget);
			BlackSquare_UISprite.color = CircleWipe_UITexture.color;
			BlackSquare_T.gameObject.SetActive(true);
			UI.SetMaxDimensions(BlackSquare_UISprite);
			if (onClosed != null)
			{
				onClosed();
			}
		}

		public void ToggleDebugLog()
		{
			_debugLogActive = !_debugLogActive;
			DebugLogLabel_T.gameObject.SetActive(_debugLogActive);
		}

		public void NewAreaEntered(MapAreaDef area)
		{
			EnteringAreaVal_UILabel.text = area.Name;
			StartNowEntering();
		}

		// "now entering" and the name of the place fade in, stay a moment and fade out
		public void StartNowEntering()
		{
			StartCoroutine(NowEnteringCR());
		}

		IEnumerator NowEnteringCR()
		{
			showingNowEntering = true;
			EnteringLBL_T.gameObject.SetActive(true);
			EnteringAreaVal_T.gameObject.SetActive(true);
			StartCoroutine(Coroutines.Fade(EnteringLBL_UILabel, 0f, 1f, NOW_ENTERING_FADE_TIME));
			yield return Coroutines.Fade(EnteringAreaVal_UILabel, 0f, 1f, NOW_ENTERING_FADE_TIME);
			yield return new WaitForSeconds(NOW_ENTERING_TIME);
			StartCoroutine(Coroutines.Fade(EnteringLBL_UILabel, 1f, 0f, NOW_ENTERING_FADE_TIME));
			yield return Coroutines.Fade(EnteringAreaVal_UILabel, 1f, 0f, NOW_ENTERING_FADE_TIME);
			EnteringLBL_T.gameObject.SetActive(false);
			EnteringAreaVal_T.gameObject.SetActive(false);
			showingNowEntering = false;
		}

		// at a split in the path the player picks the left or the right way
		public void ShowAreaSignUI(SplitAreaChoiceNC nodeComponent)
		{
			cmpAreaSplitChoice = CmpAreaSplitChoice.Spawn(C_T);
			cmpAreaSplitChoice.SetContent(nodeComponent.leftSignPath, nodeComponent.rightSignPath, ChoosePath);
		}

		// at a dungeon, minigame or fishing sign the player enters or walks on
		public void ShowGameModeChoiceSignUI(GameModeChoiceNC nodeComponent)
		{
			cmpGameModeChoice = CmpGameModeChoice.Spawn(C_T);
			cmpGameModeChoice.SetContent(
				() =>
				{
					nodeComponent.MadeEnterGameModeChoice();
					ChoosePath(nodeComponent.choicePathType);
				},
				() => ChoosePath(nodeComponent.continuePathType));
		}

		// at a warp portal the player warps or walks on
		public void ShowWarpPortalUI(WarpPortalNC nodeComponent)
		{
			cmpGameModeChoice = CmpGameModeChoice.Spawn(C_T);
			cmpGameModeChoice.SetContent(() => WarpPortal.Warp(nodeComponent), () => Game.player.ContinueWalking());
		}

		void ChoosePath(MapPathType path)
		{
			Game.player.onSection.SetCurrentPath(path);
			Map.SwapInNodeSectionOfType(path);
			Game.player.ContinueWalking();
		}
	}
}
