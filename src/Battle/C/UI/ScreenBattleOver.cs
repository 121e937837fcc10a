/*
 * Shows the end-of-battle results screen: it fills stat labels from the static contents object,
 * credits the battle's loot to the player, and plays the screen's intro and outro animations.
 * Awake binds every component field by name and wires the button callbacks once; Init then resets
 * the layout, respawns the loot and distance-event panels, and calls SetContent. TransInCR flies
 * an ember, slides the main panel down and reveals the stats one at a time, while Tick drifts the
 * clouds and destroys particles that went inactive. TransOutCR plays the explosion and waits for
 * its finish callback before cleaning up. The static contents must be assigned before Init runs,
 * because Init and SetContent read it directly, and the particle coroutines all append to the
 * shared _particles list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Overrides the UIBase hooks Init, Tick, TransInCR and TransOutCR; Init and Tick call the base
	/// version only after their own work.
	/// </summary>
	public class ScreenBattleOver : UIBase
	{
		/// <summary>
		/// NonSerialized keeps Unity from saving these references with the object; all of them are
		/// filled at runtime by Awake rather than through the inspector.
		/// </summary>
		[NonSerialized]
		public TinyButton TopAnimationLoop_TinyButton;
		
		[NonSerialized]
		public TinyButton TopInfo_Gold_TinyButton;
		
		[NonSerialized]
		public TinyButton ContinueButton_TinyButton;
		
		[NonSerialized]
		public TinyLabel TopInfo_Distance_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_DistanceVal_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_m_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_Time_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_TimeVal_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_Earned_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_EarnedVal_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_XP_TinyLabel;
		
		[NonSerialized]
		public TinyLabel TopInfo_XPVal_TinyLabel;
		
		[NonSerialized]
		public TinyLabel ContinueButton_LBL_TinyLabel;
		
		[NonSerialized]
		public TinyUIAnim cloud_0_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_1_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_2_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_3_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_4_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_5_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_6_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim cloud_7_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim TopAnimationExpload_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim TopAnimationLoop_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim TopAnimationShadow_TinyUIAnim;
		
		[NonSerialized]
		public TinyUIAnim TopInfo_Gold_TinyUIAnim;
		
		[NonSerialized]
		public Transform ScreenBattleOver_T;
		
		[NonSerialized]
		public Transform BGBlack_T;
		
		[NonSerialized]
		public Transform Main_T;
		
		[NonSerialized]
		public Transform BGDim_T;
		
		[NonSerialized]
		public Transform BGDimFade_T;
		
		[NonSerialized]
		public Transform cloud_0_T;
		
		[NonSerialized]
		public Transform cloud_1_T;
		
		[NonSerialized]
		public Transform cloud_2_T;
		
		[NonSerialized]
		public Transform cloud_3_T;
		
		[NonSerialized]
		public Transform cloud_4_T;
		
		[NonSerialized]
		public Transform cloud_5_T;
		
		[NonSerialized]
		public Transform cloud_6_T;
		
		[NonSerialized]
		public Transform cloud_7_T;
		
		[NonSerialized]
		public Transform Components_T;
		
		[NonSerialized]
		public Transform TopAnimationExpload_T;
		
		[NonSerialized]
		public Transform TopAnimationLoop_T;
		
		[NonSerialized]
		public Transform TopAnimationShadow_T;
		
		[NonSerialized]
		public Transform TopInfo_T;
		
		[NonSerialized]
		public Transform TopInfo_Distance_T;
		
		[NonSerialized]
		public Transform TopInfo_DistanceVal_T;
		
		[NonSerialized]
		public Transform TopInfo_m_T;
		
		[NonSerialized]
		public Transform TopInfo_Time_T;
		
		[NonSerialized]
		public Transform TopInfo_TimeVal_T;
		
		[NonSerialized]
		public Transform TopInfo_Earned_T;
		
		[NonSerialized]
		public Transform TopInfo_EarnedVal_T;
		
		[NonSerialized]
		public Transform TopInfo_Gold_T;
		
		[NonSerialized]
		public Transform TopInfo_XP_T;
		
		[NonSerialized]
		public Transform TopInfo_XPVal_T;
		
		[NonSerialized]
		public Transform LootCollectedContainer_T;
		
		[NonSerialized]
		public Transform ProgressMeterContainer_T;
		
		[NonSerialized]
		public Transform ContinueButton_T;
		
		[NonSerialized]
		public Transform ContinueButton_LBL_T;
		
		[NonSerialized]
		public UILabel TopInfo_Distance_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_DistanceVal_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_m_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_Time_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_TimeVal_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_Earned_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_EarnedVal_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_XP_UILabel;
		
		[NonSerialized]
		public UILabel TopInfo_XPVal_UILabel;
		
		[NonSerialized]
		public UILabel ContinueButton_LBL_UILabel;
		
		[NonSerialized]
		public UIPanel ScreenBattleOver_UIPanel;
		
		[NonSerialized]
		public UISprite BGBlack_UISprite;
		
		[NonSerialized]
		public UISprite BGDim_UISprite;
		
		[NonSerialized]
		public UISprite BGDimFade_UISprite;
		
		[NonSerialized]
		public UISprite cloud_0_UISprite;
		
		[NonSerialized]
		public UISprite cloud_1_UISprite;
		
		[NonSerialized]
		public UISprite cloud_2_UISprite;
		
		[NonSerialized]
		public UISprite cloud_3_UISprite;
		
		[NonSerialized]
		public UISprite cloud_4_UISprite;
		
		[NonSerialized]
		public UISprite cloud_5_UISprite;
		
		[NonSerialized]
		public UISprite cloud_6_UISprite;
		
		[NonSerialized]
		public UISprite cloud_7_UISprite;
		
		[NonSerialized]
		public UISprite TopAnimationExpload_UISprite;
		
		[NonSerialized]
		public UISprite TopAnimationLoop_UISprite;
		
		[NonSerialized]
		public UISprite TopAnimationShadow_UISprite;
		
		[NonSerialized]
		public UISprite TopInfo_Gold_UISprite;
		
		[NonSerialized]
		public UISprite ContinueButton_UISprite;
		
		[NonSerialized]
		public UIWidget Main_UIWidget;
		
		[NonSerialized]
		public UIWidget TopInfo_UIWidget;
		
		/// <summary>
		/// Upper bound, in seconds, of each cloud's wait between steps; each wait is rolled between
		/// cloudSpeed/2 and cloudSpeed, so with 1 a cloud jumps every 0.5 to 1 second, and a larger
		/// value gives slower clouds.
		/// </summary>
		public float cloudSpeed = 1f;
		
		/// <summary>
		/// Local-space offset added to a cloud's x on each step; with the defaults each step moves
		/// half a unit left and one unit down.
		/// </summary>
		public float cloudMoveDirX = -0.5f;
		
		public float cloudMoveDirY = -1f;
		
		/// <summary>
		/// Set by the explosion animation's finish callback, cleared in Init, and polled by
		/// TransOutCR before it continues.
		/// </summary>
		private bool finishedExplosion;
		
		/// <summary>
		/// The eight cloud sprites in a fixed order; index i here matches index i in cloudSpeeds
		/// and curCloudTicks.
		/// </summary>
		private UISprite[] cloudAnims;
		
		/// <summary>
		/// Per-cloud wait threshold, rerolled after each step so the clouds fall out of step with
		/// each other.
		/// </summary>
		private float[] cloudSpeeds;
		
		/// <summary>
		/// Per-cloud time accumulated since that cloud's last step; reset to zero on each step.
		/// </summary>
		private float[] curCloudTicks;
		
		/// <summary>
		/// Static, so a single result is shared by all instances; the caller fills it before the
		/// screen is shown.
		/// </summary>
		public static ScreenBattleOver.Content contents;
		
		private CmpEmber _cmpEmber;
		
		private CmpLootFound _cmpLootFound;
		
		private CmpDistanceEvent _cmpDistanceEvent;
		
		/// <summary>
		/// Stat rows in reveal order: distance, time, XP, then earned gold.
		/// </summary>
		private GameObject[] _stats;
		
		private bool _playClicked;
		
		/// <summary>
		/// Every particle spawned by this screen lands here; Tick destroys inactive ones and
		/// TransOutCR hands the list to CleanupTinyCmpList.
		/// </summary>
		private List<CmpParticle> _particles = new List<CmpParticle>();
		
		/// <summary>
		/// Pool that PlayRandomAnimation picks from for every glint particle on this screen.
		/// </summary>
		public static readonly UIAnimationType[] glintAnimations = new[] {UIAnimationType.EmberOfLightGlint1, UIAnimationType.EmberOfLightGlint2, UIAnimationType.EmberOfLightGlint3, UIAnimationType.EmberOfLightGlint4};
		
		/// <summary>
		/// Builds a string-keyed component dictionary once, then each SetField call reads the entry
		/// named by its second argument; the callbacks and arrays at the end need these fields, so
		/// they must stay after the lookups.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, Component> dicAll;
			InstaFinderUtils.DicAll(gameObject, out dicAll);
			TopAnimationLoop_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenBattleOver", "TopAnimationLoop_TinyButton", dicAll);
			TopInfo_Gold_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenBattleOver", "TopInfo_Gold_TinyButton", dicAll);
			ContinueButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenBattleOver", "ContinueButton_TinyButton", dicAll);
			TopInfo_Distance_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_Distance_TinyLabel", dicAll);
			TopInfo_DistanceVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_DistanceVal_TinyLabel", dicAll);
			TopInfo_m_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_m_TinyLabel", dicAll);
			TopInfo_Time_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_Time_TinyLabel", dicAll);
			TopInfo_TimeVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_TimeVal_TinyLabel", dicAll);
			TopInfo_Earned_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_Earned_TinyLabel", dicAll);
			TopInfo_EarnedVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_EarnedVal_TinyLabel", dicAll);
			TopInfo_XP_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_XP_TinyLabel", dicAll);
			TopInfo_XPVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "TopInfo_XPVal_TinyLabel", dicAll);
			ContinueButton_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenBattleOver", "ContinueButton_LBL_TinyLabel", dicAll);
			cloud_0_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_0_TinyUIAnim", dicAll);
			cloud_1_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_1_TinyUIAnim", dicAll);
			cloud_2_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_2_TinyUIAnim", dicAll);
			cloud_3_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_3_TinyUIAnim", dicAll);
			cloud_4_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_4_TinyUIAnim", dicAll);
			cloud_5_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_5_TinyUIAnim", dicAll);
			cloud_6_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_6_TinyUIAnim", dicAll);
			cloud_7_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "cloud_7_TinyUIAnim", dicAll);
			TopAnimationExpload_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "TopAnimationExpload_TinyUIAnim", dicAll);
			TopAnimationLoop_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "TopAnimationLoop_TinyUIAnim", dicAll);
			TopAnimationShadow_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "TopAnimationShadow_TinyUIAnim", dicAll);
			TopInfo_Gold_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenBattleOver", "TopInfo_Gold_TinyUIAnim", dicAll);
			ScreenBattleOver_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "ScreenBattleOver_T", dicAll);
			BGBlack_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "BGBlack_T", dicAll);
			Main_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "Main_T", dicAll);
			BGDim_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "BGDim_T", dicAll);
			BGDimFade_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "BGDimFade_T", dicAll);
			cloud_0_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_0_T", dicAll);
			cloud_1_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_1_T", dicAll);
			cloud_2_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_2_T", dicAll);
			cloud_3_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_3_T", dicAll);
			cloud_4_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_4_T", dicAll);
			cloud_5_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_5_T", dicAll);
			cloud_6_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_6_T", dicAll);
			cloud_7_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "cloud_7_T", dicAll);
			Components_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "Components_T", dicAll);
			TopAnimationExpload_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopAnimationExpload_T", dicAll);
			TopAnimationLoop_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopAnimationLoop_T", dicAll);
			TopAnimationShadow_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopAnimationShadow_T", dicAll);
			TopInfo_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_T", dicAll);
			TopInfo_Distance_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_Distance_T", dicAll);
			TopInfo_DistanceVal_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_DistanceVal_T", dicAll);
			TopInfo_m_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_m_T", dicAll);
			TopInfo_Time_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_Time_T", dicAll);
			TopInfo_TimeVal_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_TimeVal_T", dicAll);
			TopInfo_Earned_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_Earned_T", dicAll);
			TopInfo_EarnedVal_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_EarnedVal_T", dicAll);
			TopInfo_Gold_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_Gold_T", dicAll);
			TopInfo_XP_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_XP_T", dicAll);
			TopInfo_XPVal_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "TopInfo_XPVal_T", dicAll);
			LootCollectedContainer_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "LootCollectedContainer_T", dicAll);
			ProgressMeterContainer_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "ProgressMeterContainer_T", dicAll);
			ContinueButton_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "ContinueButton_T", dicAll);
			ContinueButton_LBL_T = InstaFinderUtils.SetField<Transform>("ScreenBattleOver", "ContinueButton_LBL_T", dicAll);
			TopInfo_Distance_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_Distance_UILabel", dicAll);
			TopInfo_DistanceVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_DistanceVal_UILabel", dicAll);
			TopInfo_m_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_m_UILabel", dicAll);
			TopInfo_Time_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_Time_UILabel", dicAll);
			TopInfo_TimeVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_TimeVal_UILabel", dicAll);
			TopInfo_Earned_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_Earned_UILabel", dicAll);
			TopInfo_EarnedVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_EarnedVal_UILabel", dicAll);
			TopInfo_XP_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_XP_UILabel", dicAll);
			TopInfo_XPVal_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "TopInfo_XPVal_UILabel", dicAll);
			ContinueButton_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenBattleOver", "ContinueButton_LBL_UILabel", dicAll);
			ScreenBattleOver_UIPanel = InstaFinderUtils.SetField<UIPanel>("ScreenBattleOver", "ScreenBattleOver_UIPanel", dicAll);
			BGBlack_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "BGBlack_UISprite", dicAll);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "BGDim_UISprite", dicAll);
			BGDimFade_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "BGDimFade_UISprite", dicAll);
			cloud_0_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_0_UISprite", dicAll);
			cloud_1_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_1_UISprite", dicAll);
			cloud_2_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_2_UISprite", dicAll);
			cloud_3_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_3_UISprite", dicAll);
			cloud_4_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_4_UISprite", dicAll);
			cloud_5_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_5_UISprite", dicAll);
			cloud_6_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_6_UISprite", dicAll);
			cloud_7_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "cloud_7_UISprite", dicAll);
			TopAnimationExpload_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "TopAnimationExpload_UISprite", dicAll);
			TopAnimationLoop_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "TopAnimationLoop_UISprite", dicAll);
			TopAnimationShadow_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "TopAnimationShadow_UISprite", dicAll);
			TopInfo_Gold_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "TopInfo_Gold_UISprite", dicAll);
			ContinueButton_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenBattleOver", "ContinueButton_UISprite", dicAll);
			Main_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenBattleOver", "Main_UIWidget", dicAll);
			TopInfo_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenBattleOver", "TopInfo_UIWidget", dicAll);
			// Wired once here, so for the life of the object the continue button routes to
			// ClickedContinue and the looping ember to EmberClick.
			ContinueButton_TinyButton.clickCallback = ClickedContinue;
			TopAnimationLoop_TinyButton.clickCallback = EmberClick;
			// The only place finishedExplosion becomes true; TransOutCR cannot get past its wait
			// loop without it.
			TopAnimationExpload_TinyUIAnim.onAnimationFinished = () => { finishedExplosion = true; };
			cloudAnims = new UISprite[] {cloud_0_UISprite, cloud_1_UISprite, cloud_2_UISprite, cloud_3_UISprite, cloud_4_UISprite, cloud_5_UISprite, cloud_6_UISprite, cloud_7_UISprite};
			// Stores the GameObjects, not the transforms, so Init and TransInCR can toggle them
			// directly.
			_stats = new[] {TopInfo_Distance_T.gameObject, TopInfo_Time_T.gameObject, TopInfo_XP_T.gameObject, TopInfo_Earned_T.gameObject};
		}
		
		/// <summary>
		/// Reads the static contents, so it has to run after contents is set; Init calls it after
		/// spawning _cmpLootFound so the loot panel already exists. Each call also credits
		/// contents.loot to the player, so it should run once per battle result.
		/// </summary>
		public void SetContent()
		{
			TopInfo_DistanceVal_UILabel.text = contents.distance.ToString();
			TopInfo_EarnedVal_UILabel.text = contents.earnedGold.ToString();
			// TimeSpan's default format is hours, minutes and seconds, so a 83-second battle shows
			// 00:01:23.
			TopInfo_TimeVal_UILabel.text = contents.timeSpan.ToString();
			// The cast drops the fraction, so 12.9 XP is shown as 12.
			var xp = (int) contents.xpEarned;
			TopInfo_XPVal_UILabel.text = xp.ToString();

			// When nothing was earned because the gold cap is already reached, the value label
			// shows the localized maxed text in the rare color instead of 0.
			if (contents.earnedGold == 0 && PlayerManager.IsGoldMaxed())
			{
				TopInfo_EarnedVal_UILabel.text = LocalizationManager.GetText("ui_common_maxed");
				TopInfo_EarnedVal_TinyLabel.Color = UILabelColorType.RarityRare;
			}
			else
			{
				// Resetting to white undoes the maxed color left from an earlier showing of the
				// screen.
				TopInfo_EarnedVal_TinyLabel.Color = UILabelColorType.White;
			}

			// lootAdded is set only by gear or chests, so a battle that yielded only items does
			// not trigger the save here.
			var lootAdded = AddLootToPlayer();
			if (lootAdded) Game.SaveLocalDataToDisk();

			// _cmpLootFound exists only when newLoot had entries, since Init spawns it under that
			// condition.
			if (_cmpLootFound != null)
			{
				// Condensing runs before the sort, so each merged item stack is placed by
				// Game.SortLoot like any other entry.
				var condensed = CondenseNewLoot(contents.newLoot);
				condensed.Sort(Game.SortLoot);
				_cmpLootFound.SetContent(condensed);
			}
		}

		/// <summary>
		/// Groups ItemInst entries by itemDefId and counts how many entries share each id; any
		/// other loot passes through in its original order. The grouped items come after it as new
		/// ItemInst objects whose count is the number of entries, not the sum of their own counts.
		/// Example: gear G plus items with ids 5, 5, 7 gives G, then id 5 with count 2 and id 7
		/// with count 1.
		/// </summary>
		private List<ILootDrop> CondenseNewLoot(List<ILootDrop> newLoot)
		{
			var ba = new List<ILootDrop>();
			var itemDict = new Dictionary<int, int>();

			for (var i = 0; i < newLoot.Count; i++)
			{
				var loot = newLoot[i];
				if (loot is ItemInst)
				{
					var item = loot as ItemInst;
					if (!itemDict.ContainsKey(item.itemDefId))
					{
						// The first time an id is seen it starts at zero, so the increment below
						// gives it a count of 1.
						itemDict.Add(item.itemDefId, 0);
					}

					itemDict[item.itemDefId]++;
				}
				else
				{
					ba.Add(loot);
				}
			}

			foreach (var kvp in itemDict)
			{
				var itemInst = new ItemInst();
				itemInst.itemDefId = kvp.Key;
				itemInst.count = kvp.Value;
				// Initialize runs only after itemDefId and count are assigned, so it sees the
				// final values.
				itemInst.Initialize();
				ba.Add(itemInst);
			}

			return ba;
		}

		/// <summary>
		/// Static, and works only from the static contents. Gear and chests are flagged new and
		/// added only when notEnoughInvSpace is false; otherwise they stay out and TransOutCR
		/// offers contents.unclaimedLoot instead. Items are added in both cases. Returns true if at
		/// least one gear or chest was added.
		/// </summary>
		public static bool AddLootToPlayer()
		{
			var lootAdded = false;

			for (var i = 0; i < contents.loot.Count; i++)
			{
				var loot = contents.loot[i];

				if (!contents.notEnoughInvSpace && loot is GearInstance)
				{
					var gearInst = loot as GearInstance;
					gearInst.isNew = true;
					PlayerManager.AddGearInstance(gearInst);
					lootAdded = true;
				}
				else if (!contents.notEnoughInvSpace && loot is ChestInst)
				{
					var chestInst = loot as ChestInst;
					chestInst.isNew = true;
					PlayerManager.AddChestInstance(chestInst);
					lootAdded = true;
				}

				// Kept outside the space check, so items are credited even when gear and chests
				// are held back.
				if (loot is ItemInst)
				{
					PlayerManager.AddItems(loot as ItemInst, true);
				}
			}

			return lootAdded;
		}

		/// <summary>
		/// Shows the game screen first and only then sets the game state to Idle.
		/// </summary>
		public void ClickedContinue()
		{
			UI.ShowScreen(UISubType.ScreenGame);
			Game.SetGameState(GameState.Idle);
		}

		/// <summary>
		/// Puts the screen back into its pre-intro state each time it opens: continue button, loot
		/// and progress containers, the component block and every stat row hidden, with Main raised
		/// so TransInCR can slide it down.
		/// </summary>
		public override void Init()
		{
			// Stretches the dim and black backgrounds to the maximum dimensions UI provides.
			UI.SetMaxDimensions(BGDim_UISprite);
			UI.SetMaxDimensions(BGBlack_UISprite);

			ContinueButton_TinyButton.gameObject.SetActive(false);
			LootCollectedContainer_T.gameObject.SetActive(false);
			ProgressMeterContainer_T.gameObject.SetActive(false);
			
			Components_T.gameObject.SetActive(false);
			// Zeroing first matters because TransInCR moves Components_T down 2 units for each
			// revealed section, and those offsets would otherwise build up over showings.
			Components_T.localPosition = Vector3.zero;
			for (var i = 0; i < _stats.Length; i++)
			{
				_stats[i].gameObject.SetActive(false);
			}

			// Starts Main 300 units above its resting point; TransInCR moves it to zero over 1.5
			// seconds.
			Main_T.localPosition = new Vector3(0, 300);

			// Removes an ember left from an earlier showing before TransInCR spawns a new one.
			if (_cmpEmber != null) _cmpEmber.Destroy();

			if (_cmpLootFound != null)
			{
				_cmpLootFound.Destroy();
				_cmpLootFound = null;
			}

			// The same newLoot count later decides in TransInCR whether the loot container is
			// revealed.
			if (contents.newLoot.Count > 0)
			{
				_cmpLootFound = CmpLootFound.Spawn(LootCollectedContainer_T);
			}

			if (_cmpDistanceEvent != null)
			{
				_cmpDistanceEvent.Destroy();
				_cmpDistanceEvent = null;
			}

			// A distance panel is built only when the chest event exists and has a current reward;
			// TransInCR reveals the progress meter only if this panel was created.
			if (contents.chestEventInst != null)
			{
				var distReward = contents.chestEventInst.CurrentReward;
				if (distReward != null)
				{
					_cmpDistanceEvent = CmpDistanceEvent.Spawn(ProgressMeterContainer_T);
					_cmpDistanceEvent.SetContent(contents.chestEventInst);
				}
			}

			// Cleared before the explosion can play again, so TransOutCR waits for this showing's
			// animation and not an old one.
			finishedExplosion = false;
			// Runs after the loot panel is spawned so SetContent can pass it the condensed loot.
			SetContent();
			TopAnimationExpload_T.gameObject.SetActive(false);
			TopAnimationLoop_T.gameObject.SetActive(true);

			// Both arrays are recreated with one slot per cloud, so every cloud's timer starts at
			// zero.
			cloudSpeeds = new float[cloudAnims.Length];
			curCloudTicks = new float[cloudAnims.Length];
			for (var i = 0; i < cloudSpeeds.Length; i++)
			{
				cloudAnims[i].gameObject.SetActive(true);
				// Example: with cloudSpeed 1 the threshold falls between 0.5 and 1 second.
				cloudSpeeds[i] = UnityEngine.Random.Range(cloudSpeed, cloudSpeed / 2);
			}

			// Inherited from UIBase; 200 of 255 is about 78 percent opacity.
			eventBodyTransparency = 200f / 255f;

			base.Init();
		}

		/// <summary>
		/// Clouds move in discrete jumps rather than every frame: a cloud steps once its
		/// accumulated time exceeds its threshold, then rerolls the threshold and restarts its
		/// timer.
		/// </summary>
		public override void Tick(float dt)
		{
			for (var i = 0; i < cloudAnims.Length; i++)
			{
				curCloudTicks[i] += dt;
				if (curCloudTicks[i] > cloudSpeeds[i])
				{
					cloudSpeeds[i] = UnityEngine.Random.Range(cloudSpeed, cloudSpeed / 2);
					curCloudTicks[i] = 0;
					var cloudAnim = cloudAnims[i];
					cloudAnim.transform.localPosition = new Vector3(cloudAnim.transform.localPosition.x + cloudMoveDirX,
						cloudAnim.transform.localPosition.y + cloudMoveDirY);
					// A cloud wraps only once its top edge, y plus half its height, falls below
					// the bottom of the camera bounds; a cloud 100 high with a bottom bound of
					// -400 wraps once y drops under -450.
					if (cloudAnim.transform.localPosition.y + cloudAnim.height / 2 < UI.FinalCamBounds().min.y)
					{
						// Re-enters at the top with its left edge on the left bound, which gives
						// it space to drift left and down across the screen again.
						cloudAnim.transform.localPosition = new Vector3(UI.FinalCamBounds().min.x + cloudAnim.width / 2,
							UI.FinalCamBounds().max.y);
					}
				}
			}

			for (var i = 0; i < _particles.Count; i++)
			{
				var p = _particles[i];
				// Particles go inactive when their movement or animation ends; destroying them
				// here keeps finished glints from lingering.
				if (!p.gameObject.activeSelf) p.Destroy();
			}

			base.Tick(dt);
		}

		/// <summary>
		/// Intro timeline: spawn the ember at the HUD's last circle-zoom point, wait 0.5 seconds,
		/// fly it for 1.5 seconds while Main slides down, then reveal the component block, each
		/// stat, the optional loot and distance panels, and the continue button last. Without the
		/// optional panels it lasts at least 3 seconds: 0.5 + 1.5 + 4 × 0.2 + 0.2.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			var showWaitTime = 0.2f;
			
			_cmpEmber = CmpEmber.Spawn(ScreenBattleOver_T);
			_cmpEmber.transform.position = ScreenHUD.lastCircleZoomPosition;
			// Drawn two depth steps above the HUD's circle wipe texture so the ember stays visible
			// over the wipe.
			_cmpEmber.sprite.depth = ScreenHUD.instance.CircleWipe_UITexture.depth + 2;
			
			yield return new WaitForSeconds(0.5f);
			
			_cmpEmber.PlayAnimation(UIAnimationType.EmberOfLightFly);

			var flyToLocationTime = 1.5f;
			
			// Glints trail the ember for the same 1.5 seconds as its flight, one spawn at most
			// every 0.05 seconds.
			StartCoroutine(SpawnGlintParticlesCR(flyToLocationTime, 0.05f, ScreenBattleOver_T, _cmpEmber.transform, _particles));
			// Started without waiting; it runs alongside the Main slide below, which is the step
			// the intro waits on.
			StartCoroutine(Coroutines.Move(_cmpEmber.transform, _cmpEmber.transform.localPosition,
				new Vector3(-1, 87), flyToLocationTime, Game.Def.curves.transIn));

			Audio.PlaySound(SoundFXType.UiGameoverEmberprint);
			
			// Waiting on this slide also covers the ember's flight, since both last
			// flyToLocationTime; the ember is destroyed only after both finish.
			yield return Coroutines.Move(Main_T, Main_T.localPosition,
				Vector3.zero, flyToLocationTime);

			_cmpEmber.Destroy();
			
			Components_T.gameObject.SetActive(true);
			
			// A 2-unit dip over 0.15 seconds on the buttonBulge curve, not awaited; the loot and
			// distance steps repeat it, so each revealed section nudges the block down again.
			StartCoroutine(Coroutines.Move(Components_T, Components_T.localPosition, Components_T.localPosition + new Vector3(0, -2),
				0.15f, Game.Def.curves.buttonBulge));

			for (var i = 0; i < _stats.Length; i++)
			{
				// This local shadows the component's own gameObject property within the loop.
				var gameObject = _stats[i];
				gameObject.SetActive(true);
				Coroutines.Pop(gameObject.transform);
				// Each stat may get a glint at its position, and the 0.2-second wait staggers the
				// pops one after another.
				SpawnRandomParticle(gameObject.transform.position, ScreenBattleOver_T, _particles);
				Audio.PlaySound(SoundFXType.UiSelectItem);
				yield return new WaitForSeconds(showWaitTime);
			}

			// Checks the same newLoot count Init used to decide whether to spawn the loot panel.
			if (contents.newLoot.Count > 0)
			{
				Audio.PlaySound(SoundFXType.MinigameBonus);
				LootCollectedContainer_T.gameObject.SetActive(true);
				
				StartCoroutine(Coroutines.Move(Components_T, Components_T.localPosition, Components_T.localPosition + new Vector3(0, -2),
					0.15f, Game.Def.curves.buttonBulge));

				yield return new WaitForSeconds(showWaitTime);
			}

			if (_cmpDistanceEvent != null)
			{
				Audio.PlaySound(SoundFXType.MinigameBonus);
				ProgressMeterContainer_T.gameObject.SetActive(true);
				
				StartCoroutine(Coroutines.Move(Components_T, Components_T.localPosition, Components_T.localPosition + new Vector3(0, -2),
					0.15f, Game.Def.curves.buttonBulge));

				yield return new WaitForSeconds(showWaitTime);
			}

			Audio.PlaySound(SoundFXType.UiSelectItem);
			ContinueButton_TinyButton.gameObject.SetActive(true);
			SpawnRandomParticle(ContinueButton_T.position, ScreenBattleOver_T, _particles);
			yield return new WaitForSeconds(showWaitTime);

			yield return null;
		}

		/// <summary>
		/// Each click adds one to the dancing-ember achievement, then spawns as many glints as the
		/// progress reached while it is below its total; once complete, a click spawns one.
		/// Example: with a total of 10, the fourth click spawns 4 glints, and every click after
		/// completion spawns 1.
		/// </summary>
		private void EmberClick()
		{
			PlayerManager.playerAchievements.ModProgress(Achieve.DancingEmber);
			var dancingEmber = PlayerManager.playerAchievements.GetAchieve(Achieve.DancingEmber);
			var particleCount = dancingEmber.progress < dancingEmber.def.TotalProgress ? dancingEmber.progress : 1;
			for (var i = 0; i < particleCount; i++)
			{
				var p = CmpParticle.Spawn(ScreenBattleOver_T, 20);
				p.PlayRandomAnimation(glintAnimations);
				var loc = TopAnimationLoop_T.localPosition;
				p.transform.localPosition = loc.RandX(5, 5);
				_particles.Add(p);
				// Sideways drift is an eighth of the spawn's local x, so a glint at x 40 drifts 5
				// units per second and one at x -40 drifts the other way.
				StartCoroutine(MoveUIParticle(p.transform, p.transform.localPosition.x * 0.125f));
			}
			
			Coroutines.Pop(TopAnimationLoop_T);
		}
		
		/// <summary>
		/// Moves the particle every frame until it is deactivated. Its vertical speed starts at 0.5
		/// × a random 1.0 to 1.5 and drops by a decay that itself grows by 0.8 per second, so the
		/// glint rises briefly and then falls faster and faster. With a start of 1.2 the upward
		/// motion ends after a little under half a second.
		/// </summary>
		public static IEnumerator MoveUIParticle(Transform t, float sideWays)
		{
			var downWardInfluence = UnityEngine.Random.Range(1.0f, 1.5f);
			var downWardAcceleration = 2.66f;

			while (t.gameObject.activeSelf)
			{
				t.position += (Vector3.up * 0.5f * downWardInfluence + Vector3.right * sideWays) * Time.deltaTime;
				downWardInfluence -= Time.deltaTime * downWardAcceleration;

				downWardAcceleration += 0.8f * Time.deltaTime;
				yield return null;
			}
		}

		/// <summary>
		/// Spawns a glint only when Utils.Random.Bool() is true, so stats and the continue button
		/// do not all get one; it is placed around worldPosition through RandX with half the UI
		/// width.
		/// </summary>
		public static void SpawnRandomParticle(Vector3 worldPosition, Transform parent, List<CmpParticle> particleList)
		{
			if (Utils.Random.Bool())
			{
				var p = CmpParticle.Spawn(parent, 20);
				p.PlayRandomAnimation(glintAnimations);
				p.transform.position = worldPosition.RandX(UI.Width() / 2, UI.Width() / 2);
				particleList.Add(p);
			}
		}

		/// <summary>
		/// Spawns glints at follow's current local position for time seconds, measured with
		/// Game.dt. At most one spawns per frame and the timer resets to zero rather than keeping
		/// the remainder, so at 60 frames per second and a 0.05 rate one appears about every third
		/// or fourth frame.
		/// </summary>
		public static IEnumerator SpawnGlintParticlesCR(float time, float spawnRate, Transform spawnParent, Transform follow, List<CmpParticle> particleList)
		{
			var curTime = 0f;
			var curSpawnTime = 0f;
			
			while (curTime < time)
			{
				curTime += Game.dt;
				curSpawnTime += Game.dt;

				if (curSpawnTime >= spawnRate)
				{
					var p = CmpParticle.Spawn(spawnParent, 20);
					p.PlayRandomAnimation(glintAnimations);
					var loc = follow.localPosition;
					p.transform.localPosition = loc.RandX(5, 5);
					particleList.Add(p);
					curSpawnTime = 0;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Outro: hide the continue button so it cannot be clicked again, swap the looping ember
		/// for the explosion, wait for the explosion's finish callback, hold the continue loop for
		/// 0.75 seconds, then hide the clouds and clear the particles.
		/// </summary>
		public override IEnumerator TransOutCR()
		{
			ContinueButton_TinyButton.gameObject.SetActive(false);

			// Sets the inner screen ScreenGame falls back to, here the inventory.
			ScreenGame.innerScreenToDefaultTo = InnerScreenType.InnerScreenInventory;

			TopAnimationExpload_T.gameObject.SetActive(true);

			Audio.PlaySound(SoundFXType.UiGameoverEmberprintIgnite);
			TopAnimationExpload_TinyUIAnim.PlayAnimation(UIAnimationType.EmberOfLightExpload);
			TopAnimationLoop_T.gameObject.SetActive(false);
			
			// Loops until the callback wired in Awake fires; if the explosion never reports its
			// finish, the outro does not go further.
			while (!finishedExplosion)
			{
				yield return null;
			}

			TopAnimationExpload_TinyUIAnim.PlayAnimation(UIAnimationType.EmberOfLightContinueLoop);

			yield return new WaitForSeconds(0.75f);

			for (var i = 0; i < cloudAnims.Length; i++)
			{
				cloudAnims[i].gameObject.SetActive(false);
			}

			UIComponents.CleanupTinyCmpList(_particles);

			// When gear and chests were held back for lack of space, the player is offered the
			// unclaimed loot on the transfer screen.
			if (contents.notEnoughInvSpace)
			{
				UI.ShowLootTransferScreen(LootTransferMode.Battle, contents.unclaimedLoot);
			}
		}

		/// <summary>
		/// Result data the battle hands to this screen through the static contents field.
		/// </summary>
		public class Content
		{
			/// <summary>
			/// When true, AddLootToPlayer skips gear and chests and TransOutCR opens the loot
			/// transfer screen with unclaimedLoot.
			/// </summary>
			public bool notEnoughInvSpace;

			public int distance;
			public TimeSpan timeSpan;
			public int kills;
			public int earnedGold;
			public int earnedGems;
			public float xpEarned;

			/// <summary>
			/// Loot credited to the player by AddLootToPlayer.
			/// </summary>
			public List<ILootDrop> loot;
			/// <summary>
			/// Loot shown in the collected panel after condensing and sorting; an empty list means
			/// no panel is built or revealed.
			/// </summary>
			public List<ILootDrop> newLoot;
			public ILootDrop[] unclaimedLoot;
			/// <summary>
			/// Optional; when set and its CurrentReward is not null, Init builds the distance
			/// progress panel from it.
			/// </summary>
			public ChestDistanceEventInst chestEventInst;
		}
	}
}
