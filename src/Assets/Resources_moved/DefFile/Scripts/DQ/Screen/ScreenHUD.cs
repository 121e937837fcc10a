/*
 * Drives several HUD areas of a partial screen class: minigame banners, per-minigame panels
 * (minecart, archery, choose-chest), fishing controls, the outpost and emberprint save flow, loot
 * slideouts, the boss bar, status effects and the player health bar. Timed sequences run as
 * coroutines. Each one shows or hides objects between fixed waits, runs letter tweens, and then
 * calls an optional callback. The emberprint save runs in three steps: SaveAndQuitOutpost calls
 * CreateEmberprint, which sets processingServerRequest and sends a server request, and
 * OnEmberprintResponse later clears that flag. Loot drops move from Game.pendingLootDrops into
 * _currentSlideouts, which CheckForLootDrops caps at five entries and LootSlideoutFinished
 * re-indexes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALNEVEL 
{
	public partial class ScreenHUD : UIBase
	{
		/// <summary>
		/// Creates the battle ability for the slot and refreshes its button. It may then slide the
		/// AP container to its new spot before the HUD mask check below.
		/// </summary>
		private System.Collections.IEnumerator NewAbilityCR(int slotIndex)
		{
			Game.player.ClassInst.CreateBattleAbility(slotIndex);
			ResetAbilityButton(slotIndex);
			// The AP container only moves when more than one battle ability is active.
			if (_numActiveBattleAbilities > 1)
			{
				// Yielding waits for the move to end, so UpdatePositionsOfType records the
				// container at APContainerPosition() rather than partway through the slide.
				yield return Utils.Coroutines.Move(APContainer_T, APContainer_T.localPosition, APContainerPosition(), GUI_TRANSITION_IN_SPEED);
				HUDElement.UpdatePositionsOfType(HUDElementType.ApContainer, elementDic);
			}

			// since toggling the hud off hides all elements, including conditional ones, we want to set those conditional elements again
			// if a new ability pops up when the hud element is toggled from off to on
			if (currentMask == (HUDElementType.AbilityButtons | HUDElementType.ItemButtons | HUDElementType.HpContainer
				| HUDElementType.ApContainer | HUDElementType.SuperContainer | HUDElementType.ToolContainer
				| HUDElementType.MainTopElements | HUDElementType.MainTimeContainer | HUDElementType.ChestDistanceBarContainer
				| HUDElementType.CollectablesContainer))
			{
				// This is reached only when currentMask equals this exact set of bits. A mask that
				// adds or drops any bit skips the re-show.
				ShowElementBits(HUDElementType.AbilityButtons | HUDElementType.ItemButtons | HUDElementType.HpContainer
				| HUDElementType.ApContainer | HUDElementType.SuperContainer | HUDElementType.ToolContainer
				| HUDElementType.MainTopElements | HUDElementType.MainTimeContainer | HUDElementType.ChestDistanceBarContainer
				| HUDElementType.CollectablesContainer);
			}
				
			yield return null;
		}

		/// <summary>
		/// Starts the banner coroutine on this component and returns at once; the caller learns of
		/// the end only through completeCallback.
		/// </summary>
		public void ShowMinigameRound(int roundNumber, Action completeCallback, string alternateRoundText = "")
		{
			StartCoroutine(ShowMinigameRoundCR(roundNumber, completeCallback, alternateRoundText));
		}

		/// <summary>
		/// Runs the round banner: it hides both labels, waits 0.5s, shows the label, waits 0.5s,
		/// shows the number, and waits 0.5s more. It then plays the falloff sound and runs the two
		/// letter tweens one after the other. About 1.5s pass before any tween starts, and
		/// showingMinigameRoundText stays true for the whole run.
		/// </summary>
		public IEnumerator ShowMinigameRoundCR(int roundNumber, Action completeCallback, string alternateRoundText = "")
		{
			showingMinigameRoundText = true;
			MinigameCommonRound_T.gameObject.SetActive(false);
			// A null or empty alternateRoundText falls back to the localized round text.
			MinigameCommonRound_UILabel.text = string.IsNullOrEmpty(alternateRoundText) ? LocalizationManager.GetText("ui_common_minigame_round") : alternateRoundText;
			MinigameCommonRound_UILabel.alpha = 1f;

			MinigameCommonRoundVal_T.gameObject.SetActive(false);
			MinigameCommonRoundVal_UILabel.alpha = 1f;
			MinigameCommonRoundVal_UILabel.text = roundNumber.ToString();
			yield return new WaitForSeconds(0.5f);
			MinigameCommonRound_T.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			MinigameCommonRoundVal_T.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			Audio.PlaySound(SoundFXType.MinigameRoundLettersFalloff);
			yield return NGUIExtentions.RunLetterTweenCR(MinigameCommonRound_TweenLetters);
			yield return NGUIExtentions.RunLetterTweenCR(MinigameCommonRoundVal_TweenLetters);

			// The callback runs before the flag is cleared, so code inside it still sees
			// showingMinigameRoundText as true.
			if (completeCallback != null)
				completeCallback();
			
			showingMinigameRoundText = false;
		}

		/// <summary>
		/// Only removes requests still waiting in the queue; a coroutine already started by
		/// StartBouncyText keeps running.
		/// </summary>
		public void ClearBouncyTextQueue()
		{
			bouncyTextQueue.Clear();
		}
		
		/// <summary>
		/// Only enqueues the request. StartBouncyText is what actually starts a display coroutine.
		/// </summary>
		public void ShowBouncyText(string text, Action onFinished = null, TweenLetters.AnimationLetterOrder letterOrder = TweenLetters.AnimationLetterOrder.Forward)
		{
			bouncyTextQueue.Enqueue(new BouncyTextRequest(text, onFinished, letterOrder));
		}

		private void StartBouncyText(string text, Action completeCallback, TweenLetters.AnimationLetterOrder letterOrder = TweenLetters.AnimationLetterOrder.Forward)
		{
			StartCoroutine(ShowBouncyTextCR(text, completeCallback, letterOrder));
		}

		/// <summary>
		/// Shows text on the shared game-over label: hide, wait 0.5s, show, wait 1s, then run the
		/// letter tween, call the callback, and clear showingBouncyText. Two overlapping runs write
		/// to the same label and tween.
		/// </summary>
		public IEnumerator ShowBouncyTextCR(string text, Action completeCallback, TweenLetters.AnimationLetterOrder letterOrder = TweenLetters.AnimationLetterOrder.Forward)
		{
			showingBouncyText = true;
			MinigameCommonGameOver_UILabel.text = text;
			// The letter order is set on the hover-out tween before the run, so each request can
			// animate in its own direction.
			MinigameCommonGameOver_TweenLetters.hoverOut.animationOrder = letterOrder;
			MinigameCommonGameOver_T.gameObject.SetActive(false);
			MinigameCommonGameOver_UILabel.alpha = 1f;
			yield return new WaitForSeconds(0.5f);
			MinigameCommonGameOver_T.gameObject.SetActive(true);
			yield return new WaitForSeconds(1f);
			yield return NGUIExtentions.RunLetterTweenCR(MinigameCommonGameOver_TweenLetters);

			if (completeCallback != null)
				completeCallback();

			showingBouncyText = false;
		}

		/// <summary>
		/// Builds the minecart widgets once and then resets them for a new run. The jump bar starts
		/// at alpha 0, the combo meter is zeroed, and the hearts are re-initialized with
		/// totalHearts on every call.
		/// </summary>
		public void ShowMinecartMadnessUI(int totalHearts)
		{
			// The hearts are spawned in the same block as the jump bar, so cmpMinecartHearts is
			// set whenever cmpMinecartJumpBar is.
			if (cmpMinecartJumpBar == null)
			{
				cmpMinecartJumpBar = CmpMinecartJumpBar.Spawn(MinecartJumpMeter_T);
				cmpMinecartJumpBar.CmpMinecartJumpBar_UIWidget.alpha = 0f;
				cmpMinecartJumpBar.transform.Reset();
				cmpMinecartHearts = CmpHearts.Spawn(MinecartHeartContainer_T);
			}
			
			if(comboMeter == null)
			{
				comboMeter = CmpComboMeter.Spawn(C_T);
			}
			
			comboMeter.SetStats(0, 0, false);
			cmpMinecartHearts.Init(new CmpHearts.CmpHeartsConfig
			{
				heartCount = totalHearts,
				heartAtlas = Game.def.uiAtlas
			});
			ShowElementBits(HUDElementType.MinecartMadness);
		}

		/// <summary>
		/// Returns without changes when info is null or when ShowMinecartMadnessUI has not yet
		/// built the jump bar.
		/// </summary>
		public void UpdateMinecartMadness(MinecartMadness.Info info)
		{
			if (info == null)
			{
				return;
			}
			if (cmpMinecartJumpBar == null)
			{
				return;
			}

			// A best score of 0 or less shows "---". Scores are cast to int before formatting, so
			// 1234.9 becomes 1234.
			MinecartBestVal_UILabel.text = (info.bestScore > 0f) ? ((int)info.bestScore).ToCommaString() : "---";
			MinecartScoreVal_UILabel.text = ((int)info.currentScore).ToCommaString();
			
			if (info.popCurrentScore)
				Utils.Coroutines.Pop(MinecartScoreVal_T, 0.1f, 0.1f);
			
			// Hold percentages of 0.2 or less show as an empty bar: 0.15 displays 0, while 0.35
			// displays 0.35.
			cmpMinecartJumpBar.UpdateBars((info.jumpHoldPercent > 0.2f) ? info.jumpHoldPercent : 0f);
			cmpMinecartHearts.UpdateHeartFill(info.currentHealthRatio);
			comboMeter.SetStats(info.comboTick, info.comboLevel, info.maxComboLevel);
		}


		/// <summary>
		/// Refreshes the archery panel. It pops the bullseye count only when the new text differs
		/// from the old, and it always clears the round label.
		/// </summary>
		public void UpdateArchery(Archery.Info info)
		{
			string currentBullseyeVal = ArcheryBullseyeVal_UILabel.text;
			ArcheryBullseyeVal_UILabel.text = info.bullseyeStreak.ToCommaString();
			if (currentBullseyeVal != ArcheryBullseyeVal_UILabel.text)
			{
				Utils.Coroutines.Pop(ArcheryBullseyeVal_UILabel.transform, 0.1f, 0.1f);	
			}
			ArcheryScoreVal_UILabel.text = ((int)info.currentScore).ToCommaString();

			ArcheryRoundVal_UILabel.text = string.Empty;

			// NOTE: We do this vs an Animator since the Animator is being weird with the millisecond cutoff and making the animation not fill the pie completely.
			string beginningClockSpriteName = ArcheryClockSprite_UISprite.spriteName;
			// Maps elapsed time to one of nine clock sprites, 0 to 8. For example, totalTimeLeft
			// 30 and timeLeft 12 give 1 - 0.4 = 0.6, Lerp gives 4.8, and the cast gives
			// "icon_timer_4". Lerp clamps its t, so the step never leaves 0..8.
			int clockSpriteStep = (int)(Mathf.Lerp(0f, 8f, 1f - (info.timeLeft / info.totalTimeLeft)));
			string clockSpriteName = "icon_timer_" + clockSpriteStep;

			// The clock pops only when the step changes, not on every frame.
			if (beginningClockSpriteName != clockSpriteName)
				Utils.Coroutines.Pop(ArcheryClockSprite_UISprite, new Vector2(18f, 18f), new Vector2(20f, 20f));
			
			ArcheryClockSprite_UISprite.spriteName = clockSpriteName;

			// The remaining seconds are truncated: 4.9 shows as "4".
			string currentRoundTimeVal = ((int)info.timeLeft).ToString();
			if (info.timeLeft < REVIVE_COUNTDOWN_TIME)
			{
				ArcheryRoundTimeVal_TinyLabel.Color = UILabelColorType.Red;
				if (ArcheryRoundTimeVal_UILabel.text != currentRoundTimeVal)
				{
					Utils.Coroutines.Pop(ArcheryRoundTimeVal_UILabel.transform, 0.1f, 0.1f);
					Audio.PlaySound(SoundFXType.MinigameSeconds);
				}
			}
			else
			{
				ArcheryRoundTimeVal_TinyLabel.Color = UILabelColorType.White;
			}
			ArcheryRoundTimeVal_UILabel.text = currentRoundTimeVal;
		}
		
		/// <summary>
		/// Spawns one heart per def.numHearts, passing each its index, and appends them to
		/// _chooseChestHeartComponents. Entries already in the list are kept; CleanupChooseChestUI
		/// is what empties it.
		/// </summary>
		public void InitializeChooseChestUI(ChooseChestMinigameDef def)
		{
			for (int i = 0; i < def.numHearts; i++)
			{
				CmpChooseChestHeart heart = CmpChooseChestHeart.Spawn(ChooseChestHeartGrid_T, i);
				_chooseChestHeartComponents.Add(heart);
			}
			ChooseChestHeartGrid_UIGrid.Reposition();
		}

		public void PopChooseChestRoundLabel()
		{
			Utils.Coroutines.Pop(ChooseChestRoundVal_T, 0.1f, 0.1f);
		}

		public void PopChooseChestScoreLabel()
		{
			Utils.Coroutines.Pop(ChooseChestScoreVal_T, 0.1f, 0.1f);
		}

		public void PopChooseChestHeart(int heartIndex)
		{
			CmpChooseChestHeart heartComponent = _chooseChestHeartComponents.ClampedElement(heartIndex);
			heartComponent.Pop();
		}

		public void UpdateChooseChestUI(ChooseChestMinigame.ChooseChestGameInfo info)
		{
			ChooseChestBestVal_UILabel.text = (info.bestScore > 0) ? info.bestScore.ToCommaString() : "---";
			ChooseChestScoreVal_UILabel.text = info.score.ToCommaString();
			// The localized round text carries a {ROUND} placeholder that is replaced with the
			// round number.
			ChooseChestRoundVal_UILabel.text = LocalizationManager.GetText("ui_common_round").Replace("{ROUND}", info.round.ToString());

			for (int i = 0; i < _chooseChestHeartComponents.Count; i++)
			{
				CmpChooseChestHeart heartComponent = _chooseChestHeartComponents[i];
				// Every heart receives the same uiDisplayHealth value.
				heartComponent.UpdateForHealth(info.uiDisplayHealth);
			}
		}

		public void CleanupChooseChestUI()
		{
			UIComponents.CleanupTinyCmpList(_chooseChestHeartComponents);
		}
			
		public void SetFishFightControls(bool show)
		{
			FishDistanceContainer_T.SetActive(show);
			FishTensionContainer_T.SetActive(show);
		}
		
		/// <summary>
		/// When the nook score is 0 or less, both rank and best show "--". The angler info is then
		/// refreshed from FishingManager.
		/// </summary>
		public void FishingNookEntered(FishNookInstance nookInstance)
		{
			var rank = (nookInstance.score > 0) ? nookInstance.rank.ToString() : "--";
			var score = (nookInstance.score > 0) ? nookInstance.score.ToString() : "--";

			NookInfoNameLbl_UILabel.text = nookInstance.Def.NookName;
			NookInfoRankVal_UILabel.text = rank;
			NookInfoBestVal_UILabel.text = score;
			UpdateFishingInfo(FishingManager.anglerData);
		}

		public void UpdateFishingInfo(AnglerData anglerData)
		{
			// A null anglerData leaves the durability label and rod icon unchanged.
			if (anglerData != null)
			{
				// The "0" format rounds, so 12.6 shows "13". UpdateRodDurabilityCR floors instead
				// and would show "12" for the same value.
				RodDurabilityBar_LBL_UILabel.text = anglerData.rodDurability.ToString("0");
				Utils.Coroutines.Pop(RodDurabilityBar_LBL_T, 0.1f, 0.1f);

				// Update Rod icon
				KeyItemInst fishingRodInst = PlayerManager.keyItems.BestItemInCategory(KeyItemCategory.FishingRod);
				rodButton.item.spriteName = fishingRodInst.GetIconSpriteName();
			}
		}

		public void SetFishInfoPosition(Vector3 worldpos)
		{
			// Converts the world position to UI space so the tension container tracks the fish on
			// screen.
			FishTensionContainer_T.position = UI.WorldToUI(worldpos);
		}

		public void SetLureIconCount(string lureSpriteName, string count)
		{
			lureButton.item.spriteName = lureSpriteName;
			lureButton.label.text = count;

			LureInstance lure = FishingManager.GetCurrentLureInst();
			// The count label is hidden when the current lure's defId is 0.
			lureButton.label.SetActive(lure.defId != 0);
		}

		/// <summary>
		/// Showing activates the label, sets alpha 1 at once or fades it from 0 to 1 over 0.2s,
		/// then restarts the letter tween in reverse. An immediate hide just deactivates and zeroes
		/// alpha. An animated hide stops the tween, fades over 0.5s, and deactivates in the fade's
		/// completion callback.
		/// </summary>
		public void ShowTapToCast(bool show, bool immediate)
		{
			if (show == true)
			{
				if (immediate)
				{
					TapToCastLabel_T.SetActive(true);
					TapToCastLabel_UILabel.alpha = 1f;
				}
				else
				{
					TapToCastLabel_T.SetActive(true);
					Game.StartCR(Utils.Coroutines.Fade(TapToCastLabel_UILabel, 0f, 1f, 0.2f)); 
				}
				TapToCastLabel_TweenLetters.enabled = true;
				TapToCastLabel_TweenLetters.PlayReverse();
				TapToCastLabel_TweenLetters.ResetToBeginning();
			}
			else if (immediate)
			{
				TapToCastLabel_T.SetActive(false);
				TapToCastLabel_UILabel.alpha = 0f;
			}
			else
			{
				TapToCastLabel_TweenLetters.enabled = false;
				TapToCastLabel_TweenLetters.ResetToBeginning();
				Game.StartCR(Utils.Coroutines.Fade(TapToCastLabel_UILabel, 1f, 0f, 0.5f, null, 0f, () => TapToCastLabel_T.SetActive(false)));
			}
		}

		/// <summary>
		/// Configures the single fishing button for a state. Only Leave sets the red sprite, so the
		/// other states keep whatever sprite was last set. PullIn and Release differ only in label
		/// text; both call the bobber's PullIn.
		/// </summary>
		public void SetFishControl(FishControlState state)
		{
			switch (state)
			{
				case FishControlState.Leave:

					FishingControlButton_TinyButton.EnableButton(true);
					FishingButton_LBL_UILabel.text = LocalizationManager.GetText("ui_fishing_leave");
					FishingControlButton_UISprite.spriteName = "button_small_red";
					FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.Red;
					FishingControlButton_TinyButton.clickCallback = () => FishingManager.EndFishing(true);
					break;

				case FishControlState.PullIn:

					FishingControlButton_TinyButton.EnableButton(true);
					FishingButton_LBL_UILabel.text = LocalizationManager.GetText("ui_fishing_reel");
					FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.DarkGreen;

					// The method group is bound to the bobber current at this call, so a bobber
					// assigned to FishingManager later is not what the button calls.
					FishingControlButton_TinyButton.clickCallback = FishingManager.bobber.PullIn;

					break;

				case FishControlState.Release:

					FishingControlButton_TinyButton.EnableButton(true);
					FishingButton_LBL_UILabel.text = LocalizationManager.GetText("ui_fishing_release");
					FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.DarkGreen;

					FishingControlButton_TinyButton.clickCallback = FishingManager.bobber.PullIn;
					break;

				// Disabled changes the button only while it is active in the hierarchy; otherwise
				// its previous callback and stroke stay.
				case FishControlState.Disabled:
					
					if (FishingControlButton_T.gameObject.activeInHierarchy)
					{
						FishingControlButton_TinyButton.EnableButton(false);
						FishingControlButton_TinyButton.clickCallback = null;
						FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.Gray;
					}
					break;
			}
		}

		/// <summary>
		/// Same as SetFishControl, except Leave is treated as Disabled. That case also resets the
		/// label to the reel text and never sets the red sprite.
		/// </summary>
		public void SetFishReelControl(FishControlState state)
		{
			switch (state)
			{
				case FishControlState.PullIn:

					FishingControlButton_TinyButton.EnableButton(true);
					FishingButton_LBL_UILabel.text = LocalizationManager.GetText("ui_fishing_reel");
					FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.DarkGreen;

					FishingControlButton_TinyButton.clickCallback = FishingManager.bobber.PullIn;

					break;

				case FishControlState.Release:

					FishingControlButton_TinyButton.EnableButton(true);
					FishingButton_LBL_UILabel.text = LocalizationManager.GetText("ui_fishing_release");
					FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.DarkGreen;

					FishingControlButton_TinyButton.clickCallback = FishingManager.bobber.PullIn;
					break;

				case FishControlState.Leave:
				case FishControlState.Disabled:

					if (FishingControlButton_T.gameObject.activeInHierarchy)
					{
						FishingButton_LBL_UILabel.text = LocalizationManager.GetText("ui_fishing_reel");
						FishingControlButton_TinyButton.EnableButton(false);
						FishingControlButton_TinyButton.clickCallback = null;
						FishingButton_LBL_TinyLabel.Stroke = UILabelStrokeType.Gray;
					}
					break;
			}
		}

		public void SetFishDistance(float dis)
		{
			// Shows one decimal plus "m", so 3.456 becomes "3.5m".
			FishDistance_UILabel.text = dis.ToString("0.0") + "m";
		}

		public void UpdateRodDurability(float val, float max, bool immediate = false)
		{
			Game.StartCR(UpdateRodDurabilityCR(val, max, immediate));
		}

		/// <summary>
		/// Sets the main fill, floored label and colour at once, with red at 20% or less (val 20 of
		/// max 100 gives exactly 0.2 and is red). The fade bar only animates when the value drops
		/// and immediate is false. It waits the configured pause, drains by rate times Game.dt each
		/// frame, then snaps to percent. Rises and immediate calls snap straight away.
		/// </summary>
		IEnumerator UpdateRodDurabilityCR(float val, float max, bool immediate = false)
		{
			float percent = val / max;

			// update the val first
			RodDurabilityVal_UISprite.fillAmount = percent;
			RodDurabilityBar_LBL_UILabel.text = Mathf.FloorToInt(val).ToString("0");
			RodDurabilityBar_LBL_UILabel.color = (percent <= 0.2f) ? Color.red : Color.white;

			// check to see if we should even update the fade
			if (percent < RodDurabilityValFade_UISprite.fillAmount && !immediate)
			{
				// wait before we fade
				yield return new WaitForSeconds(Game.def.fishingBehavior.rodDurabilityDepletionPause);
				
				// The drain can overshoot below percent in its last frame; the assignment after
				// the loop corrects that.
				while (RodDurabilityValFade_UISprite.fillAmount > percent)
				{
					RodDurabilityValFade_UISprite.fillAmount -= Game.def.fishingBehavior.rodDurabilityDepletionRate * Game.dt;
					yield return null;
				}
			}

			// update final
			RodDurabilityValFade_UISprite.fillAmount = percent;
		}
		
		/// <summary>
		/// Each of these arrival and leave handlers forwards one fixed HUDScreenTransitions value.
		/// </summary>
		public void OnAreaSplitArrival()
		{
			InitiateScreenTransition(HUDScreenTransitions.AreaSplitEnter);
		}

		public void OnAreaSplitLeave()
		{
			InitiateScreenTransition(HUDScreenTransitions.AreaSplitExit);
		}

		public void OnWarpZoneArrival()
		{
			InitiateScreenTransition(HUDScreenTransitions.WarpZoneEnter);
		}

		public void OnWarpZoneLeave()
		{
			InitiateScreenTransition(HUDScreenTransitions.WarpZoneExit);			
		}

		/// <summary>
		/// Runs the outpost transition first, then the now-entering banner.
		/// </summary>
		public void OnOutpostArrival(MapNodeDef outpostNode)
		{
			InitiateScreenTransition(HUDScreenTransitions.OutpostEnter);
			OutpostEntered(outpostNode);
		}
		
		/// <summary>
		/// While the now-entering banner is already showing, neither the negative status effects
		/// are cleared nor the outpost name is updated.
		/// </summary>
		public void OutpostEntered(MapNodeDef outpostNode)
		{
			if (!showingNowEntering)
			{
				Game.player.RemoveAllNegativeStatusEffects();
				EnteringAreaVal_UILabel.text = outpostNode.OutpostName;
				StartNowEntering();
			}
		}

		public void OnOutpostLeave()
		{
			InitiateScreenTransition(HUDScreenTransitions.OutpostExit);
		}

		/// <summary>
		/// Does nothing while this object is inactive. It lays out the outpost panel in one of two
		/// forms: emberprint mode shows the save, skip and quit buttons on a 152-wide background,
		/// and otherwise only Continue shows on an 82-wide one. A caller passing false keeps
		/// bonuses off; true is further narrowed by Game.emberBonuses.
		/// </summary>
		public void OnOutpostCentered(bool canShowBonuses = true)
		{
			if (gameObject.activeSelf)
			{
				MapNodeDef currentNode = Game.player.onSection.currentNode;
				emberPrintActive = Game.EmberprintStationActive();
				EmberprintSettingsDef settings = DefManager.GetEmberprintSettings(currentNode.areaId);

				OutpostContainer_UIWidget.gameObject.SetActive(true);
				UIComponents.HideSpinner(OutpostSpinner_TinyUIAnim);
				
				EmberprintSaveContainer_T.SetActive(emberPrintActive);
				OutpostSkipSave_T.SetActive(emberPrintActive);
				OutpostQuit_T.SetActive(emberPrintActive);
				OutpostContinueContainer_T.gameObject.SetActive(!emberPrintActive);
				OutpostBG_UISprite.SetDimensions(emberPrintActive ? 152 : 82, (int)OutpostBG_UISprite.localSize.y);

				if (canShowBonuses)
					canShowBonuses = Game.emberBonuses.CanShowBonuses();

				// With the bonus screen up, memory cleanup and showing the outpost container are
				// deferred to its onClosed handler. The metric and the renewedEmberprint reset
				// below still run immediately in both branches.
				if (emberPrintActive && canShowBonuses)
				{
					UI.ShowSubScreen(UISubType.SubScreenEmberprint);
					// Assignment replaces any onClosed handler that was set before.
					SubScreenEmberprint.onClosed = () =>
					{
						if (Game.autoModeEnabled)
						{
							Game.autoMode.currentOutpostLeaveTime = Game.autoMode.outPostContinueTime;
						}
						
						Game.MemoryCleanup();
						ShowElementBits(HUDElementType.OutpostContainer);
					};
				}
				else
				{
					Game.MemoryCleanup();
					if (Game.autoModeEnabled)
					{
						Game.autoMode.currentOutpostLeaveTime = Game.autoMode.outPostContinueTime;
					}
					ShowElementBits(HUDElementType.OutpostContainer);
				}

				MetricManager.Submit(MetricType.EmberPrintShown);
				Game.emberBonuses.renewedEmberprint = false;
			}
		}
		
		/// <summary>
		/// Only a response with success set and a positive startingNodeId counts as done; it
		/// records the print and starts the voluntary exit. Any other response clears the stored
		/// emberprint, hides the spinner and restores the skip and quit buttons that
		/// SaveAndQuitOutpost hid. processingServerRequest is cleared on both paths.
		/// </summary>
		public void OnEmberprintResponse(string json)
		{
			CreateEmberprintResponse response = JsonUtility.FromJson<CreateEmberprintResponse>(json);
			if (response.success && response.startingNodeId > 0)
			{
				Emberprinted(response.startingNodeId);
				StartCoroutine(Game.VoluntaryExitCR(DefManager.globalPlayerDataFile.adOnSaveAndQuitEnabled));
			}
			else
			{
				PlayerManager.emberPrint = null;
				UIComponents.HideSpinner(OutpostSpinner_TinyUIAnim);
				OutpostSkipSave_T.SetActive(emberPrintActive);
				OutpostQuit_T.SetActive(emberPrintActive);
			}
			processingServerRequest = false;
		}
		
		/// <summary>
		/// Stores an emberprint only if the node exists in the current map and is an outpost;
		/// otherwise it clears PlayerManager.emberPrint. OnSucessfulEmberprint fires in both cases.
		/// </summary>
		public void Emberprinted(int outpostId)
		{
			MapNodeDef node = Map.CurrentMap.GetMapNode(outpostId);
			if (node != null && node.nodeType == MapNodeType.Outpost)
			{
				PlayerManager.emberPrint = new Emberprint
				{
					startingNodeId = outpostId,
					loopCount = Game.currentStats.loopCount,
					loopingBonusIds = Game.emberBonuses.GetLoopingBonusIds()
				};
				Emberprint.instance.SetState(EmberprintState.Printed);
			}
			else
			{
				PlayerManager.emberPrint = null;
			}

			if (OnSucessfulEmberprint != null)
				OnSucessfulEmberprint();
		}
		
		/// <summary>
		/// Marks the player as leaving and hides every HUD element by showing the None mask.
		/// </summary>
		public void OnOutpostContinueClick()
		{
			Game.player.leavingOutpost = true;
			HideOutpostUICR();
		}
		
		/// <summary>
		/// Returns the coroutine from ShowElementBits so a caller can yield until the hide
		/// finishes.
		/// </summary>
		public Coroutine HideOutpostUICR()
		{
			return ShowElementBits(HUDElementType.None);
		}
		
		/// <summary>
		/// Builds the create request with the current loop count and looping bonus IDs; areaId is
		/// -1 when the node is not in the current map. The session ad counter and the EmberPrintAd
		/// metric are incremented on every call.
		/// </summary>
		public void CreateEmberprint(int nodeId)
		{
			MapNodeDef mapNode = Map.CurrentMap.GetMapNode(nodeId);

			CreateEmberprintRequest request = new CreateEmberprintRequest
			{
				function = "PlayerService.CreateEmberprint",
				startingNodeId = nodeId,
				loopCount = Game.currentStats.loopCount,
				watchedAd = false,
				areaId = (mapNode != null) ? mapNode.areaId : -1,
				loopingBonusIds = Game.emberBonuses.GetLoopingBonusIds()
			};

			// Set before sending; OnEmberprintResponse clears it when the reply arrives.
			processingServerRequest = true;
			ServerManager.SendRequest(request, OnEmberprintResponse);

			Game.currentStats.sessionStats.emberPrintAdsWatched++;
			MetricManager.Submit(MetricType.EmberPrintAd);
		}
		
		/// <summary>
		/// Sets auto mode's leave time to float.MaxValue before the game-over check, so that
		/// happens even when the method then returns early. Otherwise it hides skip and quit, shows
		/// the spinner and requests an emberprint for the current node.
		/// </summary>
		public void SaveAndQuitOutpost()
		{
			if (Game.autoModeEnabled)
			{
				Game.autoMode.currentOutpostLeaveTime = float.MaxValue;
			}
			
			if (Game.state == GameState.GameOver)
			{
				return;
			}
			
			OutpostSkipSave_T.SetActive(false);
			OutpostQuit_T.SetActive(false);
            UIComponents.ShowSpinner(OutpostSpinner_TinyUIAnim);
			CreateEmberprint(Game.player.onSection.currentNode.id);
		}
		
		#region Perk Progress Animation

		/// <summary>
		/// Static, so it reaches the HUD through instance. Calls made while playerPerkProgAnimCD is
		/// above zero are ignored; a successful call resets the cooldown from the perk def file.
		/// </summary>
		public static void PlayPerkProgressAnim()
		{
			if (playerPerkProgAnimCD <= 0)
			{
				instance.PerkProgAnim_UITinyAnimator.gameObject.SetActive(true);
				playerPerkProgAnimCD = DefManager.playerPerkDefFile.perkProgAnimCD;
			}
		}

		#endregion

		#region Item button animations
		
		/// <summary>
		/// Plays the effect on each button in itemButtons.
		/// </summary>
		public void PlayItemsCooldownReduceEffect()
		{
			for (int i = 0; i < itemButtons.Length; i++)
			{
				CmpHudButton itemButton = itemButtons[i];
				itemButton.PlayCooldownReduceEffect();
			}
		}

		public void PlayToolCooldownReduceEffect()
		{
			toolButton.PlayCooldownReduceEffect();
		}
		
		#endregion
		
		#region UI Slideout Handling
		/// <summary>
		/// Adds at most one slideout per call. A new one spawns only when the list is empty or the
		/// newest slideout has reached Showing, which staggers their arrival. Each new slideout
		/// gets its list index and LootSlideoutFinished as its finish callback.
		/// </summary>
		private void CheckForLootDrops()
		{
			if (Game.pendingLootDrops.Count > 0)
			{
				// Since this function gets called by Game.Update, it might get called more than once per frame
				// So we do some checks to make sure there are at most 5 slideouts on screen.
				if (_currentSlideouts.Count == 5)
				{
					CmpLootSlideout toDestroy = _currentSlideouts[0];
					toDestroy.SlideOut(); // This animation should play out of frame, so it does not impact the UI count at all in game.
					LootSlideoutFinished(toDestroy); // This call removes this slideout from the list immediately, so it doesn't impact the UI again this frame.
				}
				
				if (_currentSlideouts.Count == 0 || _currentSlideouts[_currentSlideouts.Count - 1].currentState == CmpLootSlideout.SlideoutState.Showing)
				{
					Audio.PlaySound(SoundFXType.UiItemAppear);
					CmpLootSlideout newSlideout = CmpLootSlideout.Spawn(LootSlideoutContainer_T, "lootSlideout");
					// The drop is dequeued only after a slideout is spawned for it; drops that do
					// not fit stay queued for later calls.
					ILootDrop lootDrop = Game.pendingLootDrops.Dequeue();

					newSlideout.SetContent(lootDrop, _currentSlideouts.Count, LootSlideoutFinished);
					
					_currentSlideouts.Add(newSlideout);
					RefreshLootCounter();
				}
			}
		}

		/// <summary>
		/// Counts only GearInstance and ChestInst entries in collectedLoot, ignoring other loot
		/// kinds. It is skipped while Game.currentStats is null.
		/// </summary>
		public void RefreshLootCounter()
		{
			if (Game.currentStats != null)
			{
				int gearAndChestCount = 0;
				foreach (var loot in Game.currentStats.collectedLoot)
				{
					if (loot is GearInstance || loot is ChestInst)
					{
						gearAndChestCount++;
					}
				}
				
				LootCount_UILabel.text = gearAndChestCount.ToString();
				Utils.Coroutines.Pop(LootCount_T, 0.1f, 0.1f);
			}
		}
		
		/// <summary>
		/// Ignores slideouts no longer in the list. After a removal, each remaining slideout is
		/// told its new index: removing index 1 of four moves the others to 0, 1 and 2.
		/// </summary>
		private void LootSlideoutFinished(CmpLootSlideout slideoutToRemove)
		{
			int index = _currentSlideouts.IndexOf(slideoutToRemove);
			if (index != -1)
			{
				_currentSlideouts.RemoveAt(index);
				for (int x = 0; x < _currentSlideouts.Count; x++)
				{
					CmpLootSlideout slideout = _currentSlideouts[x];
					slideout.MoveUp(x);
				}
			}
		}
		#endregion
		
		#region Boss HP Bar Stuff

		/// <summary>
		/// Both directions play a transition animation and finish in its onFinished callback, which
		/// clears itself so it runs once. Showing hides the distance event and, when done, reveals
		/// the bar filled to the boss's current HP ratio. Hiding restores the distance event and
		/// deactivates the container when done. A call during a running animation replaces the
		/// pending callback.
		/// </summary>
		public void ShowBossHPBar(bool on)
		{
			if (on)
			{
				BossHpContainer_UIWidget.gameObject.SetActive(on);
				BossHpBar_T.gameObject.SetActive(false);
				BossHPAnim_T.gameObject.SetActive(true);
				if (cmpDistanceEvent != null)
				{
					cmpDistanceEvent.CmpDistanceEvent_T.gameObject.SetActive(false);
				}
				BossHPAnim_UITinyAnimator.PlayAnimationName(BOSS_HP_APPEAR, true);
				BossHPAnim_UITinyAnimator.onFinished = () =>
				{
					BossHpBar_T.gameObject.SetActive(true);
					BossHPAnim_T.gameObject.SetActive(false);
					BossHpVal_UISprite.fillAmount = Game.currentBoss.monster.CurrentHPRatio;
					BossHPAnim_UITinyAnimator.onFinished = null;
				};
			}
			else
			{
				BossHpBar_T.gameObject.SetActive(false);
				BossHPAnim_T.gameObject.SetActive(true);
				if (cmpDistanceEvent != null)
				{
					cmpDistanceEvent.CmpDistanceEvent_T.gameObject.SetActive(true);
				}
				BossHPAnim_UITinyAnimator.PlayAnimationName(BOSS_HP_DISAPPEAR, true);
				BossHPAnim_UITinyAnimator.onFinished = () =>
				{
					BossHpContainer_UIWidget.gameObject.SetActive(false);
					BossHPAnim_T.gameObject.SetActive(false);
					BossHPAnim_UITinyAnimator.onFinished = null;
				};
			}
		}

		#endregion

		#region UI Updates

		private void RefreshCharacterLevel()
		{
			CmpTopInfo.RefreshAll();
		}

		/// <summary>
		/// Ticks every status-effect widget with the same dt.
		/// </summary>
		void UpdateStatusEffects(float dt)
		{
			for (int i = 0; i < _statusEffects.Count; i++)
			{
				CmpStatusEffect statusEffectComponent = _statusEffects[i];
				statusEffectComponent.Tick(dt);
			}
		}

		/// <summary>
		/// Destroys each widget and removes it from the front until the list is empty.
		/// </summary>
		private void CleanupStatusEffects()
		{
			while (_statusEffects.Count > 0)
			{
				CmpStatusEffect statusEffectComponent = _statusEffects[0];
				statusEffectComponent.Destroy();
				_statusEffects.RemoveAt(0);
			}
		}

		/// <summary>
		/// Rebuilds the status row from scratch by checking status type values 0 to 115. A type is
		/// skipped when it has no effects or when the def of its first effect has showInUi off.
		/// Otherwise one widget is spawned for the effect with the most time left, labelled with
		/// how many effects of that type the actor has.
		/// </summary>
		private void RefreshStatusEffects(Actor actor)
		{
			CleanupStatusEffects();
			
			for (int i = 0; i < 116; i++)
			{
				List<StatusEffect> effectsForType = actor.GetStatusEffectsOfType((StatusEffectType)i);
				if (effectsForType.Count == 0)
				{
					continue;
				}
				
				StatusEffect defaultEffect = effectsForType[0];
				if (!defaultEffect.def.showInUi)
				{
					continue;
				}
				
				// Find the one with the greatest amount of time left
				StatusEffect statusEffect = null;
				for (int x = 0; x < effectsForType.Count; x++)
				{
					StatusEffect eff = effectsForType[x];
					// The strict comparison means a tie keeps the earlier effect.
					if (statusEffect == null || statusEffect.currentDuration < eff.currentDuration)
					{
						statusEffect = eff;
					}
				}
				
				CmpStatusEffect statusEffectComponent = CmpStatusEffect.Spawn(StatusGrid_T, "statusEffect" + statusEffect.def.id);
				statusEffectComponent.SetContent(statusEffect, effectsForType.Count);
				_statusEffects.Add(statusEffectComponent);
			}
			
			StatusGrid_UIGrid.Reposition();
		}

		/// <summary>
		/// The displayed HP is 0 when hp is at or below 0, and 1 for any hp in (0, 1], so 0.3 shows
		/// 1. Above that it is truncated, so 57.8 shows 57. The HP fill is computed against the max
		/// that the shield step below may have enlarged.
		/// </summary>
		private void RefreshHealthBar(float dt)
		{
			float hp = _player.GetCurrentHP();
			float maxHp = _player.GetMaxHP();

			int displayHp = 0;

			if (hp <= 0)
			{
				displayHp = 0;
			}
			else if (hp <= 1)
			{
				displayHp = 1;
			}
			else
			{
				displayHp = (int)hp;
			}

			if (Game.player.currentShield > 0)
			{
				float shield = Game.player.currentShield;
				float hpWithShield = hp + shield;

				// When hp plus shield exceeds max, the shield bar is full and max grows by the
				// shield. For example, hp 80, max 100 and shield 30 give max 130 and an HP fill of
				// 80/130, about 0.62. Without overflow, hp 50 with shield 20 gives a shield fill
				// of 0.7 and an HP fill of 0.5.
				bool shieldIsMax = hpWithShield > maxHp;

				maxHp = shieldIsMax ? maxHp + shield : maxHp;
				float amount = shieldIsMax ? 1 : hpWithShield / maxHp;
				HealthBarShield_UISprite.fillAmount = amount;

				// The shield is compared with the value stored on the last refresh that had a
				// shield; it is not updated while the shield is 0.
				if (shield < lastPlayerShieldAmount || shield > lastPlayerShieldAmount) // Only highlight when changes
				{
					playerShieldBarEffect.Highlight(Game.def.onQuickShowHighlight);
				}

				HealthNum_UILabel.text = ((int)(displayHp + shield)).ToString();
				lastPlayerShieldAmount = shield;
			}
			else
			{
				HealthNum_UILabel.text = displayHp.ToString();
				HealthBarShield_UISprite.fillAmount = 0;
			}

			var hpRatio = hp / maxHp;
			HealthBarFill_UISprite.fillAmount = hpRatio;

			// The flash is optional; both fills are already set before this early return.
			if (_hpBarFlash == null)
			{
				return;
			}
			_hpBarFlash.Tick(dt, hpRatio);
		}

		public void PlayHealthBarHealAnimation()
		{
			_hpBarFlash.PlayGainAnimation();
		}
		#endregion
	}
}
