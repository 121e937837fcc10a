/*
 * Drives the battle HUD, as one part of a partial class: refreshes the item, ability, tool and
 * super buttons and the AP bar, and turns button taps into player actions guarded by input, pause,
 * stun and cast-mode checks. It also runs the revive screen. ShowReviveUICR disables the top UI,
 * drops in the unsecured loot, then attaches tap callbacks for skip, gems, the item with id 18 and
 * ads. The _tryingToRevive flag lets only one revive request run at a time, and every server or ad
 * result ends the screen through SkipRevive. Tutorial tap prompts are shown, confirmed and hidden
 * in that order, sharing the stored fade-in coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;

namespace CALNEVEL
{
	public partial class ScreenHUD : UIBase
	{
		public void PlayHealthBarDamageAnimation()
		{
			// Both references are checked because the HP flash may not be wired up yet. The drain
			// targets the current fraction of max HP, e.g. 30 of 120 HP gives 0.25.
			if (_hpBarFlash != null && _player != null)
			{
				_hpBarFlash.StartDrainAnimation(_player.GetCurrentHP() / _player.GetMaxHP());
			}
		}
		
		private void RefreshItemsUI()
		{
			// Each item slot is redrawn every refresh, whether or not its item changed.
			for (int i = 0; i < itemButtons.Length; ++i)
			{
				RefreshItemButton(itemButtons[i]);
			}
		}
		
		public void ItemButtonClick(int index)
		{
			// Taps are ignored while input is blocked, the game is paused, or the player is asleep
			// or stunned.
			if (!Game.playerCanUseInput || Game.IsPaused() || Game.player.isSleepingOrStunned)
				return;
			
			CmpHudButton itemButton = itemButtons[index];
			
			if (itemButton.battleItem == null)
				return;
			
			if (!_player.IsAlive())
				return;
			
			// Only one item may be in cast mode. While another item is aiming, taps on the other
			// slots are ignored, but a tap on the aiming item still reaches the branch below and
			// cancels it.
			if (_player.IsBattleItemInCastMode() && !itemButton.battleItem.IsInCastMode())
				return;
			
			if (itemButton.battleItem.IsInCastMode())
			{
				itemButton.battleItem.ExitCastMode();
			}
			else if (itemButton.battleItem.CanUse())
			{
				// Targetable items enter cast mode and wait for a target. Other items fire at
				// once, with the flash and the use count.
				if (itemButton.battleItem.IsTargetable())
				{
					itemButton.battleItem.EnterCastMode();
				}
				else
				{
					itemButton.battleItem.UseItem(false);
					itemButton.PlayButtonFlashEffect();
					
					// Only slots 0 to 3 have a session counter. A higher index still uses the item
					// but counts nothing.
					if (index == 0)
					{
						Game.currentStats.sessionStats.item1UseCount++;
					}
					else if (index == 1)
					{
						Game.currentStats.sessionStats.item2UseCount++;
					}
					else if (index == 2)
					{
						Game.currentStats.sessionStats.item3UseCount++;
					}
					else if (index == 3)
					{
						Game.currentStats.sessionStats.item4UseCount++;
					}
				}
			}
		}
		
		private void RefreshItemButton(CmpHudButton itemButton)
		{
			// An empty slot clears its icon, text, cancel marker and cooldown overlay, so nothing
			// from a previous item stays visible.
			if (itemButton.battleItem == null)
			{
				itemButton.item.spriteName = string.Empty;
				itemButton.shadow.gameObject.SetActive(false);
				itemButton.label.text = string.Empty;
				itemButton.cancel.gameObject.SetActive(false);
				itemButton.cooldownSprite.fillAmount = 0f;
				return;
			}
			
			float cooldownPercent = itemButton.battleItem.CooldownPercent();
			
			// The cooldown overlay is forced full (1.0) to grey the button out when another item
			// is in cast mode or none of this item is left, whatever its real cooldown is.
			if ((_player.IsBattleItemInCastMode() && !itemButton.battleItem.IsInCastMode()) ||
				itemButton.battleItem.GetItemCount() == 0)
			{
				cooldownPercent = 1.0f;
			}
			
			itemButton.cooldownSprite.fillAmount = cooldownPercent;
			itemButton.item.spriteName = itemButton.battleItem.GetIconSpriteName();
			itemButton.shadow.gameObject.SetActive(true);
			// Shows the stack size, e.g. "x3". At zero the small label turns red with the empty
			// stroke.
			itemButton.label.text = "x" + itemButton.battleItem.GetItemCount();
			itemButton.tinyLabel.Color = (itemButton.battleItem.GetItemCount() > 0 ? UILabelColorType.White : UILabelColorType.Red);
			itemButton.tinyLabel.Stroke = (itemButton.battleItem.GetItemCount() > 0 ? UILabelStrokeType.Normal : UILabelStrokeType.Empty);
			// The cancel marker is visible only while this item is aiming, which tells the player
			// that another tap cancels it.
			itemButton.cancel.gameObject.SetActive(itemButton.battleItem.IsInCastMode());
		}
		
		public void PlayApBarGainAnimation()
		{
			_apBarFlash.PlayGainAnimation();
		}
		
		public void PlayApBarDamageAnimation()
		{
			// Starts the AP bar's drain flash toward the player's current AP ratio.
			_apBarFlash.StartDrainAnimation(_player.GetAPRatio());
		}
		
		/// <summary>
		/// Per-frame AP refresh. It returns early when the AP flash component is missing, which
		/// also skips the ability buttons for that frame.
		/// </summary>
		private void RefershAbilitiesUI(float dt)
		{
			if (_apBarFlash == null)
			{
				return;
			}
			
			float currentAP = _player.GetCurrentAP();
			float apRatio = _player.GetAPRatio();
			
			// The cast truncates toward zero, so 7.9 AP shows as "7". The fill still uses the
			// exact ratio.
			int currentAP_Floored = (int)currentAP;
			
			AP_UILabel.text = currentAP_Floored.ToString();
			APBarFill_UISprite.fillAmount = apRatio;
			
			// The flash is ticked with this frame's ratio, so its animation follows the bar as the
			// bar moves.
			_apBarFlash.Tick(dt, apRatio);
			
			for (int i = 0; i < abilityButtons.Length; ++i)
			{
				RefreshAbilityButton(abilityButtons[i]);
			}
		}
		
		private void RefreshAbilityButton(CmpHudButton abilityButton)
		{
			if (abilityButton.ability == null)
			{
				abilityButton.cooldownSprite.fillAmount = 0;
				abilityButton.item.spriteName = string.Empty;
				abilityButton.label.text = string.Empty;
				abilityButton.cancel.gameObject.SetActive(false);
				return;
			}
			
			float cooldownPercent = abilityButton.ability.CooldownPercent();
			
			// Greys the button out (full overlay) when another ability is aiming or AP is short,
			// so an affordable ability that is cooling down shows its real progress.
			if ((_player.IsAbilityInCastMode() && !abilityButton.ability.IsInCastMode()) || !abilityButton.ability.HasEnoughAP())
			{
				cooldownPercent = 1.0f;
			}
			
			abilityButton.cooldownSprite.fillAmount = cooldownPercent;
			
			int apCost = abilityButton.ability.GetApCost();
			
			abilityButton.item.spriteName = abilityButton.ability.GetIconSpriteName();
			abilityButton.label.text = apCost.ToString();
			
			// The cost label is red when AP is short. When AP is enough it is light blue while
			// desperation is active and white otherwise. None is replaced in every path.
			UILabelColorType labelColor = UILabelColorType.None;
			
			if (abilityButton.ability.HasEnoughAP())
			{
				labelColor = abilityButton.ability.IsDesperationActive() ? UILabelColorType.LightBlue : UILabelColorType.White;
			}
			else
			{
				labelColor = UILabelColorType.Red;
			}
			
			abilityButton.tinyLabel.Color = labelColor;
			abilityButton.cancel.gameObject.SetActive(abilityButton.ability.IsInCastMode());
		}
		
		public void AbilityButtonClicked(int abilityButtonIndex)
		{
			if (!Game.playerCanUseInput || Game.IsPaused() || Game.player.isSleepingOrStunned)
				return;
			
			CmpHudButton abilityButton = abilityButtons[abilityButtonIndex];
			
			if (abilityButton.ability == null)
				return;
			
			if (!_player.IsAlive())
				return;
			
			// Besides cast-mode exclusivity, taps are rejected while an ability is already running
			// or while the current animation cannot be cancelled for an ability.
			if ((_player.IsAbilityInCastMode() && !abilityButton.ability.IsInCastMode()) || _player.IsUsingAbility() || !_player.CanCancelAnimation("ability"))
				return;
			
			BattleAbility ability = abilityButton.ability;
			
			// A tap on an aiming ability cancels it. Otherwise the ability must pass CanUse before
			// it aims or fires.
			if (ability.IsInCastMode())
			{
				ability.ExitCastMode();
			}
			else if (ability.CanUse())
			{
				if (ability.IsTargetable())
				{
					ability.EnterCastMode();
				}
				else
				{
					ability.Use(false);
					abilityButton.PlayButtonFlashEffect();
					
					// As with items, only indices 0 to 3 record a use count.
					if (abilityButtonIndex == 0)
					{
						Game.currentStats.sessionStats.ability1UseCount++;
					}
					else if (abilityButtonIndex == 1)
					{
						Game.currentStats.sessionStats.ability2UseCount++;
					}
					else if (abilityButtonIndex == 2)
					{
						Game.currentStats.sessionStats.ability3UseCount++;
					}
					else if (abilityButtonIndex == 3)
					{
						Game.currentStats.sessionStats.ability4UseCount++;
					}
				}
			}
		}
		
		private void RefreshToolUI()
		{
			// The fill is the tool's cooldown percent, passed through unchanged.
			toolButton.cooldownSprite.fillAmount = _player.battleTool.GetCooldownPercent();
		}
		
		private void ToolButtonClicked()
		{
			// The tool is used, and the use counted, only when CantUseTool returns false.
			if (!_player.CantUseTool())
			{
				_player.battleTool.Use();
				
				Game.currentStats.sessionStats.toolUseCount++;
			}
		}
		
		private void SuperButtonClicked()
		{
			// Every condition must pass. One failing check leaves no trace, with no achievement
			// progress and no count.
			if (!_player.CanUseSuper() ||
				!_player.IsAlive() ||
				!_player.CanCancelAnimation("super") ||
				!Game.playerCanUseInput ||
				Game.IsPaused() ||
				_player.isSleepingOrStunned)
			{
				return;
			}
			
			// Achievement progress is added before the super activates, once for each accepted
			// tap.
			PlayerManager.playerAchievements.ModProgress(Achieve.SuperDuper, 1, false, UISubType.None);
			
			_player.ActivateSuper();
			
			superButton.PlaySuperActivateEffect();
			
			Game.currentStats.sessionStats.superUseCount++;
		}
		
		private void RefreshSuperUI()
		{
			// The overlay is the part not yet charged, e.g. 0.25 charge leaves 0.75 covered and a
			// full charge leaves it empty.
			superButton.cooldownSprite.fillAmount = 1.0f - _player.GetSuperChargePercent();
		}
		
		/// <summary>
		/// Ends the web effect only on item and ability buttons that still have web taps left.
		/// Untouched buttons are skipped.
		/// </summary>
		public void DeWebButtons()
		{
			for (int i = 0; i < itemButtons.Length; ++i)
			{
				CmpHudButton itemButton = itemButtons[i];
				
				if (itemButton.webTapsLeft > 0)
				{
					itemButton.EndWebButton();
				}
			}
			
			for (int i = 0; i < abilityButtons.Length; ++i)
			{
				CmpHudButton abilityButton = abilityButtons[i];
				
				if (abilityButton.webTapsLeft > 0)
				{
					abilityButton.EndWebButton();
				}
			}
		}
		
		/// <summary>
		/// All five widget groups fade at the same time, because StartCoroutine returns without
		/// waiting. Fading in goes 0 to 1 and fading out goes 1 to 0.
		/// </summary>
		public void FadeUI(float fadeTime, bool fadeIn = true)
		{
			float startAlpha = fadeIn ? 0 : 1;
			float endAlpha = fadeIn ? 1 : 0;
			
			StartCoroutine(Coroutines.Fade(BC_UIWidget, startAlpha, endAlpha, fadeTime));
			StartCoroutine(Coroutines.Fade(BL_UIWidget, startAlpha, endAlpha, fadeTime));
			StartCoroutine(Coroutines.Fade(BR_UIWidget, startAlpha, endAlpha, fadeTime));
			StartCoroutine(Coroutines.Fade(LC_UIWidget, startAlpha, endAlpha, fadeTime));
			StartCoroutine(Coroutines.Fade(RC_UIWidget, startAlpha, endAlpha, fadeTime));
		}
		
		/// <summary>
		/// Toggles the top HUD anchors. Showing them plays the level-begin transition unless the
		/// player is on a special node. Hiding them brings up the continue container instead.
		/// </summary>
		private void ShowAllUIExceptRevive(bool show)
		{
			TC_T.gameObject.SetActive(show);
			TL_T.gameObject.SetActive(show);
			TR_T.gameObject.SetActive(show);
			
			if (show)
			{
				if (!Game.player.OnSpecialNode)
				{
					InitiateScreenTransition(HUDScreenTransitions.LevelBegin);
				}
			}
			else
			{
				ShowElementBits(HUDElementType.ContinueContainer);
			}
		}
		
		/// <summary>
		/// Removes every revive button action, so taps do nothing between one revive attempt and
		/// the next setup.
		/// </summary>
		private void ClearReviveClickCallbacks()
		{
			SkipButton_TinyButton.clickCallback = null;
			ReviveItemBG_TinyButton.clickCallback = null;
			WatchAdButton_TinyButton.clickCallback = null;
			GemCostButton_TinyButton.clickCallback = null;
		}
		
		/// <summary>
		/// Coroutine that builds the revive screen. State is reset first, and callbacks are cleared
		/// before any animation, so buttons stay dead until the loot drop-in and a 0.5 s pause have
		/// finished.
		/// </summary>
		public IEnumerator ShowReviveUICR()
		{
			Game.player.inReviveSequence = true;
			showingReviveUI = true;
			revived = false;
			reviveHealthAmount = 0f;
			
			_reviveSkipTimer = 0.0f;
			_tryingToRevive = false;
			
			ContinueContainer_T.gameObject.SetActive(false);
			// Called once here with the timer at zero, so the countdown text is filled before the
			// screen appears.
			UpdateSkipTimer();
			ClearReviveClickCallbacks();
			ShowAllUIExceptRevive(false);
			
			int unsecuredLootCount = Game.currentStats.unsecuredLoot.Count;
			
			// The loot amount starts with a placeholder text. UnclaimedLootDropIn counts it up
			// later.
			UnclaimedLootAmount_UILabel.text = LocalizationManager.GetText("ui_number_mystery");
			
			// Both buttons are styled now, but their callbacks are attached only after the wait
			// below, and only if each was ready at this point.
			bool phoenixReady = PreparePhoenixPlumeButton();
			adWasReady = PrepareAdButton();
			
			int gemCost = Game.GetCurrentGemReviveCost();
			
			GemCostVal_UILabel.text = gemCost.ToString();
			// The gem price turns red when the balance is below it, e.g. a cost of 5 with 3 gems.
			GemCostVal_TinyLabel.newStyle.color = (PlayerManager.Gems >= gemCost ? UILabelColorType.White : UILabelColorType.Red);
			
			ContinueButtonGrid_UIGrid.Reposition();
			
			// The loot container slides in and drops its droplets only when some loot is still
			// unsecured.
			if (unsecuredLootCount > 0)
			{
				UnclaimedLootContainer_T.gameObject.SetActive(true);
				yield return StartCoroutine(Coroutines.Move(UnclaimedLootContainer_T, REVIVE_LOOT_CONTAINER_START_POSITION, REVIVE_LOOT_CONTAINER_END_POSITION, GUI_TRANSITION_OUT_SPEED));
				yield return StartCoroutine(UnclaimedLootDropIn());
			}
			
			yield return new WaitForSeconds(0.5f);
			
			// Skip is ignored while a paid revive is in progress.
			SkipButton_TinyButton.clickCallback = delegate()
			{
				if (_tryingToRevive)
					return;
				
				SkipRevive();
				
				if (DefManager.globalPlayerDataFile.adOnSkipReviveEnabled)
				{
					AdManager.ShowInterstitial();
				}

				MetricManager.Submit(MetricType.ReviveSkip);

				// if on skip ui, show x% chance of sad sound and /better/trombone
				int roll = UnityEngine.Random.Range(0, 100);
				SoundFXType type = SoundFXType.UiClickNegative;
				if (roll < 20)
				{
					type = SoundFXType.BattleSadAww;
				}
				else if (roll < 50)
				{
					type = SoundFXType.BattleSadTrombone;
				}
				Audio.PlaySound(type);
			};
			
			// The gem button is always attached. Its handler checks the balance itself.
			GemCostButton_TinyButton.clickCallback = PayForGemRevive;
			
			if (phoenixReady)
			{
				EnablePhoenixReviveCallback();
			}
			
			if (adWasReady)
			{
				EnableAdReviveCallback();
			}
			MetricManager.Submit(MetricType.ReviveShown);
		}
		
		/// <summary>
		/// The remaining time is rewritten only while the ad revive is still on cooldown.
		/// </summary>
		public void UpdateAdReviveTimer()
		{
			if (!Game.AdReviveReady())
			{
				WatchAdTimer_UILabel.text = Game.AdTimeRemainingFormatted();
			}
		}
		
		public void UpdatePhoenixPlumeReviveTimer()
		{
			if (!Game.PhoenixPlumeReviveReady())
			{
				ReviveItemTimer_UILabel.text = Game.PhoenixTimeRemainingFormatted();
			}
		}
		
		/// <summary>
		/// The button is shown when ads for revive are enabled and a video is loaded. It looks
		/// enabled, and the method returns true, only when the revive cooldown is also over. The
		/// timer is visible during cooldown.
		/// </summary>
		public bool PrepareAdButton()
		{
			bool adVideoIsReady = AdManager.IsVideoReady();
			
			bool adReviveTimerIsPositive = !Game.AdReviveReady();
			
			WatchAdButton_UISprite.color = (adVideoIsReady && !adReviveTimerIsPositive) ? Colors.NORMAL_COLOR : Colors.DISABLED_COLOR;
			WatchAdIcon_UISprite.color = (adVideoIsReady && !adReviveTimerIsPositive) ? Colors.NORMAL_COLOR : Colors.DISABLED_COLOR;
			UpdateAdReviveTimer();
			WatchAdTimer_T.SetActive(adReviveTimerIsPositive);
			
			WatchAdButton_T.gameObject.SetActive(DefManager.globalPlayerDataFile.adForReviveEnabled && adVideoIsReady);
			
			return adVideoIsReady && !adReviveTimerIsPositive;
		}
		
		public bool PreparePhoenixPlumeButton()
		{
			// A player without an instance of item 18 counts as holding zero.
			ItemInst plumeInst = PlayerManager.GetItemInstance(18);

			int numPhoenixPlumes = (plumeInst != null ? plumeInst.count : 0);
			bool phoenixReviveIsReady = Game.PhoenixPlumeReviveReady();
			
			ReviveItemBG_UISprite.color = (numPhoenixPlumes > 0 && phoenixReviveIsReady) ? Colors.NORMAL_COLOR : Colors.DISABLED_COLOR;
			ReviveItemIcon_UISprite.color = (numPhoenixPlumes > 0 && phoenixReviveIsReady) ? Colors.NORMAL_COLOR : Colors.DISABLED_COLOR;
			UpdatePhoenixPlumeButton(numPhoenixPlumes, phoenixReviveIsReady);
			UpdatePhoenixPlumeReviveTimer();
			ReviveItemTimer_T.SetActive(!phoenixReviveIsReady);
			
			// True only with at least one plume in hand and the cooldown over. ShowReviveUICR and
			// PhoenixPlumeJustBecameAvailable attach the tap callback only then.
			return (numPhoenixPlumes > 0 && phoenixReviveIsReady);
		}
		
		/// <summary>
		/// Lets a video that loads late re-enable the ad option, but only while the revive screen
		/// is still open.
		/// </summary>
		public void AdJustBecameAvailable()
		{
			if (showingReviveUI && AdManager.IsVideoReady())
			{
				if (PrepareAdButton())
					EnableAdReviveCallback();
			}
		}
		
		public void PhoenixPlumeJustBecameAvailable()
		{
			if (showingReviveUI)
			{
				if (PreparePhoenixPlumeButton())
					EnablePhoenixReviveCallback();
			}
		}
		
		public void EnableAdReviveCallback()
		{
			WatchAdButton_TinyButton.clickCallback = WatchAd;
		}
		
		public void EnablePhoenixReviveCallback()
		{
			ReviveItemBG_TinyButton.clickCallback = UseReviveItem;
		}
		
		// unclaimedLootItem stuff
		private IEnumerator UnclaimedLootDropIn()
		{
			// Sorted first, so the grid layout and the drop order follow the sort.
			unclaimedLootDropInlets.Sort(Game.SortLootDroplets);

			for (int i = 0; i < unclaimedLootDropInlets.Count; ++i)
			{
				LootDroplet droplet = unclaimedLootDropInlets[i];
				
				// Moves each droplet into the UI grid and layer at the loot scale before
				// Reposition computes their slots.
				droplet.transform.parent = UnclaimedLootDropInGrid_UIGrid.transform;
				droplet.Icon_T.gameObject.layer = LayerMask.NameToLayer("UI");
				droplet.transform.localScale = new Vector3(UNCLAIMED_LOOT_SCALE, UNCLAIMED_LOOT_SCALE, 1);
			}
			UnclaimedLootDropInGrid_UIGrid.Reposition();
			
			int count = 0;
			
			// Drops run from the last droplet to the first. Each droplet starts at its grid slot
			// and slides 60 units down in 0.1 s. A forward offset of 0.01 per index keeps the
			// depths of droplets that overlap distinct.
			for (int i = unclaimedLootDropInlets.Count - 1; i >= 0; --i)
			{
				LootDroplet activeDroplet = unclaimedLootDropInlets[i];
				
				Vector3 unclaimedLootDropInHidden = activeDroplet.transform.localPosition + (Vector3.forward * 0.01f * i);
				Vector3 unclaimedLootDropInShown = activeDroplet.transform.localPosition + (Vector3.down * 60.0f) + (Vector3.forward * 0.01f * i);
				
				Game.StartCR(Coroutines.Move(activeDroplet.transform, unclaimedLootDropInHidden, unclaimedLootDropInShown, 0.1f, UI.curves.transIn));
				
				yield return new WaitForSeconds(UNCLAIMED_LOOT_DROPIN_DELAY);
				
				Audio.PlaySound(SoundFXType.BattleDropletBounce);
				// The counter runs 1, 2 and so on up to the droplet count, one step per landed
				// droplet.
				UnclaimedLootAmount_UILabel.text = (++count).ToString();
				Coroutines.Pop(UnclaimedLootAmount_T, 0.1f, 0.1f);
			}
		}
		
		public IEnumerator KillUnclaimedGearDroplets()
		{
			for (int i = 0; i < unclaimedLootDropInlets.Count; ++i)
			{
				unclaimedLootDropInlets[i].SetDeathPalette();
				
				unclaimedLootDropInlets[i].Die();
				
				// The pitch offset grows with the index, e.g. the third droplet (i = 2) gets twice
				// the per-step offset. The droplets pop 0.045 s apart.
				float offset = i * Game.def.dropletDefs.chestDeathPitchOffset;
				Audio.PlaySound(SoundFXType.MinigameChestPoof, offset);
				
				yield return new WaitForSeconds(0.045f);
			}
		}
		
		/// <summary>
		/// Undoes the drop-in setup. Each droplet goes back under the pool root at unit scale
		/// before it is despawned, and the list is emptied so a later revive starts fresh.
		/// </summary>
		public void CleanUpUnclaimedGearDroplets()
		{
			for (int i = 0; i < unclaimedLootDropInlets.Count; ++i)
			{
				unclaimedLootDropInlets[i].transform.parent = ObjectPooling.objectPoolsTransform;
				unclaimedLootDropInlets[i].transform.localScale = Vector3.one;
				ObjectPooling.Despawn(unclaimedLootDropInlets[i]);
			}
			
			unclaimedLootDropInlets.Clear();
		}
		
		private void UpdatePhoenixPlumeButton(int numPhoenixPlumes, bool phoenixReviveReady = true)
		{
			// The count is shown only above one, e.g. 3 gives "x3" and 1 gives no text. Both the
			// count and the icon tint need the revive to be ready.
			ReviveItemCount_UILabel.text = numPhoenixPlumes > 1 && phoenixReviveReady ? "x" + numPhoenixPlumes : string.Empty;
			ReviveItemIcon_UISprite.color = numPhoenixPlumes > 0 && phoenixReviveReady ? Colors.NORMAL_COLOR : Colors.DISABLED_COLOR;
		}
		
		public void UpdateSkipTimer()
		{
			// While a request is pending the timer is frozen and shows the waiting text, so the
			// countdown cannot skip the revive in the middle of a payment.
			if (_tryingToRevive)
			{
				ContinueCountdown_UILabel.text = LocalizationManager.GetText("ui_common_waiting");
			}
			else
			{
				_reviveSkipTimer += Game.dt;
				// Whole seconds left, rounded up and never below zero. With a countdown time of 10
				// and 7.2 s gone, this shows 3.
				int countdown = Mathf.Max(0, Mathf.CeilToInt(REVIVE_COUNTDOWN_TIME - _reviveSkipTimer));
				ContinueCountdown_UILabel.text = LocalizationManager.GetText("ui_revive_cancels_in").Replace("{TIME}",countdown.ToString());
				
				if (_reviveSkipTimer >= REVIVE_COUNTDOWN_TIME)
					SkipRevive();
			}
		}
		
		/// <summary>
		/// Marks the revive screen as finished and blanks the countdown. It does not hide any
		/// widgets.
		/// </summary>
		private void SkipRevive()
		{
			showingReviveUI = false;
			ContinueCountdown_UILabel.text = string.Empty;
		}
		
		private void UseReviveItem()
		{
			if (!_tryingToRevive)
			{
				_tryingToRevive = true;
				
				// Off by one here because the server hasn't returned yet
				ItemInst plumeInst = PlayerManager.GetItemInstance(18);
				plumeInst.count-=1;
				UpdatePhoenixPlumeButton(plumeInst.count);
				ClearReviveClickCallbacks();
				
				var req = new UseReviveItemRequest();
				req.function = "PlayerService.UseReviveItem";
				ServerManager.SendRequest(req, OnUseReviveItemCallback, null);
			}
		}
		
		private void PayForGemRevive()
		{
			if (!_tryingToRevive)
			{
				int gemCost = Game.GetCurrentGemReviveCost();
				
				// Too few gems opens the shop prompt and leaves _tryingToRevive false, so another
				// option can still be chosen.
				if (PlayerManager.Gems < gemCost)
				{
					UI.ShowNotEnoughGems();
				}
				else
				{
					_tryingToRevive = true;
					
					ClearReviveClickCallbacks();
					
					// The battle state is synced before the request is sent. The gem cost sent is
					// the value read when the button was tapped.
					Game.SyncCurrrentBattleState(() =>
					{
						var req = new UseReviveGemsRequest();
						req.function = "PlayerService.UseReviveGems";
						req.gemCost = gemCost;
						ServerManager.SendRequest(req, OnPayForGemReviveCallback, null);
					});
				}
			}
		}
		
		/// <summary>
		/// Clears the pending flag whatever the result. On success the gem balance comes from the
		/// server and the player revives with the standard revive HP. SkipRevive runs in both
		/// cases.
		/// </summary>
		private void OnPayForGemReviveCallback(string json)
		{
			UseReviveGemsResponse res = JsonUtility.FromJson<UseReviveGemsResponse>(json);
			
			_tryingToRevive = false;
			
			if (res.success == true)
			{
				PlayerStatManager.IncrementStat(PlayerStat.Revives, 1);
				PlayerManager.SetGemsFromServer(res.newGemBalance, true);
				Game.RevivePlayer(Game.player, ReviveType.PaidGem, (int)Game.ReviveHPAmount(Game.player));
				Game.currentStats.sessionStats.revivePaidCount++;

				MetricManager.Submit(MetricType.ReviveGems);
			}

			SkipRevive();
		}
		
		/// <summary>
		/// On success the player revives with the HP stored in value1 of item 18's definition. A
		/// failure only closes the screen.
		/// </summary>
		private void OnUseReviveItemCallback(string jsonData)
		{
			var response = JsonUtility.FromJson<UseReviveItemResponse>(jsonData);
			_tryingToRevive = false;
			
			if (response.success == true)
			{
				PlayerStatManager.IncrementStat(PlayerStat.Revives, 1);
				ItemDef reviveDef = DefManager.GetItemDef(18);
				Game.RevivePlayer(Game.player, ReviveType.UsedItem, (int)reviveDef.value1);
				Game.PhoenixPlumeForRevive();
				
				MetricManager.Submit(MetricType.ReviveItem);
			}
			
			SkipRevive();
		}
		
		private void WatchAd()
		{
			if (!_tryingToRevive)
			{
				_tryingToRevive = true;
				
				ClearReviveClickCallbacks();
				
				// The flag stays set until the ad reports back. Only a successful view counts,
				// starts the ad cooldown and revives, with 0 as the amount. The screen closes
				// either way.
				AdManager.ShowRewardedVideo((success) =>
				{
					_tryingToRevive = false;
					
					if (success)
					{
						Game.currentStats.sessionStats.reviveAdsWatched++;
						Game.AdWatchedForRevive();
						
						Game.RevivePlayer(Game.player, ReviveType.WatchedAd, 0);
						
						MetricManager.Submit(MetricType.ReviveAd);
					}
					
					SkipRevive();
				});
			}
		}

		/// <summary>
		/// One color tints both the circle wipe and the black square, so they match during a
		/// transition.
		/// </summary>
		public void SetCircleColor(Color c)
		{
			CircleWipe_UITexture.color = c;
			BlackSquare_UISprite.color = c;
		}
		
		public Coroutine HideContinueUI()
		{
			return ShowElementBits(HUDElementType.None);
		}
		
		/// <summary>
		/// Waits for the continue UI to hide before it clears callbacks and slides the loot
		/// container back out. The rest of the HUD comes back only after a revive.
		/// </summary>
		public IEnumerator HideReviveUICR()
		{
			yield return HideContinueUI();

			ClearReviveClickCallbacks();
			
			int unsecuredLootCount = Game.currentStats.unsecuredLoot.Count;
			
			if (unsecuredLootCount > 0)
			{
				yield return StartCoroutine(Coroutines.Move(UnclaimedLootContainer_T, REVIVE_LOOT_CONTAINER_END_POSITION, REVIVE_LOOT_CONTAINER_START_POSITION, GUI_TRANSITION_OUT_SPEED));
				UnclaimedLootContainer_T.gameObject.SetActive(false);
			}
			
			if (revived)
			{
				ShowAllUIExceptRevive(true);
			}
		}
		
		private IEnumerator FadeOutTutorialOverlayCR()
		{
			// Yielding the fade runs it inside this coroutine, so the first-run metric is sent
			// only after the overlay has faded out.
			yield return Coroutines.Fade(TutorialOverlay_UISprite, 1.0f, 0.0f, tutorialFadeOutTime, tutorialFadeOutCurve, tutorialFadeOutDelay);
			MetricManager.SubmitFtue(FtueStep.P0_FadedIn);
		}

		/// <summary>
		/// Confirms a tap. It needs the fade-in handle stored by PlayTutorial for the same side,
		/// stops that fade, then recolors and pops the label.
		/// </summary>
		public void HandleTutorialTap(TutorialActionNC.TutorialActionType tutType)
		{
			switch (tutType)
			{
			case TutorialActionNC.TutorialActionType.TapRight:
				Game.StopCR(tutRightHandFadeIn);
				UILabelStyle rightStyle = TutorialRightLBL_TinyLabel.newStyle;
				rightStyle.stroke = UILabelStrokeType.RarityMagical;
				rightStyle.color = UILabelColorType.RarityMagical;
				TutorialRightLBL_TinyLabel.StyleSwap(TUTORIAL_FADE_TIME, rightStyle);
				Coroutines.Pop(TutorialRightLBL_T, 0.1f, 0.1f);
				break;
			case TutorialActionNC.TutorialActionType.TapLeft:
				Game.StopCR(tutLeftHandFadeIn);
				UILabelStyle leftStyle = TutorialLeftLBL_TinyLabel.newStyle;
				leftStyle.stroke = UILabelStrokeType.RarityMagical;
				leftStyle.color = UILabelColorType.RarityMagical;
				TutorialLeftLBL_TinyLabel.StyleSwap(TUTORIAL_FADE_TIME, leftStyle);
				Coroutines.Pop(TutorialLeftLBL_T, 0.1f, 0.1f);
				break;
			}
		}

		/// <summary>
		/// Shows one side's prompt: it activates the label and the flash, fades the hand in after a
		/// 0.5 s delay, and starts the screen flash tween from alpha zero.
		/// </summary>
		public void PlayTutorial(TutorialActionNC nodeComponent, TutorialActionNC.TutorialActionType tutType)
		{
			switch (tutType)
			{
			case TutorialActionNC.TutorialActionType.TapRight:
				TutorialRightLBL_T.gameObject.SetActive(true);
				ScreenFlashRight_T.gameObject.SetActive(true);
				tutRightHandFadeIn = Game.StartCR(Coroutines.Fade(TutorialRightScreenPress_UITinyAnimator.uiSprite, 0.0f, 1.0f, TUTORIAL_FADE_TIME, null, 0.5f));
				Coroutines.FlashNPopText(TutorialRightLBL_TinyLabel, 0.2f, 0.1f);
				PlayTutorialAnimation(nodeComponent.animation, TutorialRightScreenPress_UITinyAnimator, TutorialRightScreenPress_UISprite);
				Coroutines.Pop(TutorialRightScreenPress_T, 0.1f, 0.1f);
				TutorialRightLBL_TinyLabel.Fade(0.0f, 1.0f, TUTORIAL_FADE_TIME);
				ScreenFlashRight_UISprite.alpha = 0.0f;
				ScreenFlashRight_TweenAlpha.enabled = true;
				break;
			case TutorialActionNC.TutorialActionType.TapLeft:
				TutorialLeftLBL_T.gameObject.SetActive(true);
				ScreenFlashLeft_T.gameObject.SetActive(true);
				tutLeftHandFadeIn = Game.StartCR(Coroutines.Fade(TutorialLeftScreenPress_UITinyAnimator.uiSprite, 0.0f, 1.0f, TUTORIAL_FADE_TIME, null, 0.5f));
				Coroutines.FlashNPopText(TutorialLeftLBL_TinyLabel, 0.2f, 0.1f);
				PlayTutorialAnimation(nodeComponent.animation, TutorialLeftScreenPress_UITinyAnimator, TutorialLeftScreenPress_UISprite);
				Coroutines.Pop(TutorialLeftScreenPress_T, 0.1f, 0.1f);
				TutorialLeftLBL_TinyLabel.Fade(0.0f, 1.0f, TUTORIAL_FADE_TIME);
				ScreenFlashLeft_UISprite.alpha = 0.0f;
				ScreenFlashLeft_TweenAlpha.enabled = true;
				break;
			}
		}

		public void HideTutorial(TutorialActionNC.TutorialActionType tutType)
		{
			switch (tutType)
			{
			case TutorialActionNC.TutorialActionType.TapRight:
				// Fades the hand out and stops its animator. The flash tween is stopped before
				// fading so the tween does not overwrite the fade, and the flash object is
				// switched off after 0.3 s, once the fade has had time to finish.
				Game.StartCR(Coroutines.Fade(TutorialRightScreenPress_UITinyAnimator.uiSprite, 1.0f, 0.0f, TUTORIAL_FADE_TIME, null, 0.0f));
				Coroutines.Pop(TutorialRightScreenPress_T, 0.1f, 0.1f);
				Coroutines.Pop(TutorialRightLBL_T, 0.1f, 0.1f);
				TutorialRightScreenPress_UITinyAnimator.Stop();
				TutorialRightLBL_TinyLabel.Fade(1.0f, 0.0f, TUTORIAL_FADE_TIME);
				ScreenFlashRight_TweenAlpha.enabled = false;
				Game.StartCR(Coroutines.Fade(ScreenFlashRight_UISprite, ScreenFlashRight_UISprite.alpha, 0.0f, TUTORIAL_FADE_TIME));
				Game.DelayedFunction(() => { ScreenFlashRight_T.gameObject.SetActive(false); }, 0.3f);
				break;
			case TutorialActionNC.TutorialActionType.TapLeft:
				Game.StartCR(Coroutines.Fade(TutorialLeftScreenPress_UITinyAnimator.uiSprite, 1.0f, 0.0f, TUTORIAL_FADE_TIME, null, 0.0f));
				Coroutines.Pop(TutorialLeftScreenPress_T, 0.1f, 0.1f);
				Coroutines.Pop(TutorialLeftLBL_T, 0.1f, 0.1f);
				TutorialLeftScreenPress_UITinyAnimator.Stop();
				TutorialLeftLBL_TinyLabel.Fade(1.0f, 0.0f, TUTORIAL_FADE_TIME);
				ScreenFlashLeft_TweenAlpha.enabled = false;
				Game.StartCR(Coroutines.Fade(ScreenFlashLeft_UISprite, ScreenFlashLeft_UISprite.alpha, 0.0f, TUTORIAL_FADE_TIME));
				Game.DelayedFunction(() => { ScreenFlashLeft_T.gameObject.SetActive(false); }, 0.3f);
				break;
			}
		}

		/// <summary>
		/// The animator's clips are cleared so that the tutorial clip is the only one it holds.
		/// Nothing plays unless the sanity check passes for a non-null clip.
		/// </summary>
		void PlayTutorialAnimation(UITinyAnimClip clip, UITinyAnimator animator, UISprite sprite)
		{
			if (Game.SanityCheck(clip != null, "Tutorial clip should not be null"))
			{
				animator.gameObject.SetActive(true);
				string clipName = clip.Name;
				animator.ClearClips();
				animator.AddClip(clipName, clip);
				UITinyAnimClip animToPlayClip = null;
				animator.PlayAnimationName(clipName, out animToPlayClip, false);
				sprite.MakePixelPerfect();
			}
		}
		
		/// <summary>
		/// The prompt is spawned under the HUD root at the given local offset and returned, so the
		/// caller can control or remove it later.
		/// </summary>
		public CmpActionPrompt ShowActionPrompt(TutorialActionNC.TutorialActionType type, Vector3 offset, float actionTime = 0.5f)
		{
			CmpActionPrompt item =  CmpActionPrompt.Spawn(ScreenHUD_T);
			item.transform.localPosition = offset;
			item.SetContent(type, actionTime);
			return item;
		}
	}
}
