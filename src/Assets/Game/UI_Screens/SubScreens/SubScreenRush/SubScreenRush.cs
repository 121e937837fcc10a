/*
 * Screen for the currently active rush. It shows the rush's title, icon, description, level, tier
 * icons and exclusive rewards, and lets the player enter either for free once the instance's
 * free-play timestamp is reached or by paying gems. Awake caches child components, Init fills the
 * content from Rushes.ActiveRush() and wires the three buttons, and Tick runs every frame to
 * switch between the pay, play, waiting and spinner states. Paying goes through
 * Rushes.PayToStartRush, whose callback calls Play. Play sets playOnClose and closes the screen,
 * and TransOutCR then plays a celebration if the player paid and launches the game at the rush's
 * start node. The flags canClose, payingToStart, successfullyPayed and playOnClose are shared by
 * these paths and block input during transitions and while the payment request is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL {

	public class SubScreenRush : UIBase {
	
		[NonSerialized]
		public BoxCollider2D Pay_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D Play_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D Close_BoxCollider2D;
		[NonSerialized]
		public SubScreenRush SubScreenRush_SubScreenRush;
		[NonSerialized]
		public TinyButton Pay_TinyButton;
		[NonSerialized]
		public TinyButton Play_TinyButton;
		[NonSerialized]
		public TinyButton Close_TinyButton;
		[NonSerialized]
		public TinyLabel Title_TinyLabel;
		[NonSerialized]
		public TinyLabel Description_TinyLabel;
		[NonSerialized]
		public TinyLabel RaidEndsText_TinyLabel;
		[NonSerialized]
		public TinyLabel RaidLevel_TinyLabel;
		[NonSerialized]
		public TinyLabel RaidLevelValue_TinyLabel;
		[NonSerialized]
		public TinyLabel ExclusiveRewards_TinyLabel;
		[NonSerialized]
		public TinyLabel EntryReadyText_TinyLabel;
		[NonSerialized]
		public TinyLabel PayAmount_TinyLabel;
		[NonSerialized]
		public TinyLabel PlayText_TinyLabel;
		[NonSerialized]
		public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized]
		public Transform SubScreenRush_T;
		[NonSerialized]
		public Transform BGDim_T;
		[NonSerialized]
		public Transform Main_T;
		[NonSerialized]
		public Transform Title_T;
		[NonSerialized]
		public Transform TitleBar_T;
		[NonSerialized]
		public Transform Contents_T;
		[NonSerialized]
		public Transform Description_T;
		[NonSerialized]
		public Transform RaidIcon_T;
		[NonSerialized]
		public Transform RaidBG_T;
		[NonSerialized]
		public Transform RaidEndsText_T;
		[NonSerialized]
		public Transform RaidEndsTimeIcon_T;
		[NonSerialized]
		public Transform RaidLevelContainer_T;
		[NonSerialized]
		public Transform RaidLevel_T;
		[NonSerialized]
		public Transform RaidLevelValue_T;
		[NonSerialized]
		public Transform RaidLevelDarkBacking_T;
		[NonSerialized]
		public Transform SkullGrid_T;
		[NonSerialized]
		public Transform Rewards_T;
		[NonSerialized]
		public Transform ExclusiveRewards_T;
		[NonSerialized]
		public Transform RewardsDarkBacking_T;
		[NonSerialized]
		public Transform RewardGrid_T;
		[NonSerialized]
		public Transform EntryReady_T;
		[NonSerialized]
		public Transform EntryReadyText_T;
		[NonSerialized]
		public Transform EntryReadyTimeIcon_T;
		[NonSerialized]
		public Transform Spinner_T;
		[NonSerialized]
		public Transform Pay_T;
		[NonSerialized]
		public Transform PayAmount_T;
		[NonSerialized]
		public Transform PayIcon_T;
		[NonSerialized]
		public Transform Play_T;
		[NonSerialized]
		public Transform PlayText_T;
		[NonSerialized]
		public Transform Backing_T;
		[NonSerialized]
		public Transform FiligreeBottomLeft_T;
		[NonSerialized]
		public Transform FiligreeBottomRight_T;
		[NonSerialized]
		public Transform Close_T;
		[NonSerialized]
		public UIDragScrollView Pay_UIDragScrollView;
		[NonSerialized]
		public UIDragScrollView Play_UIDragScrollView;
		[NonSerialized]
		public UIGrid Contents_UIGrid;
		[NonSerialized]
		public UIGrid SkullGrid_UIGrid;
		[NonSerialized]
		public UIGrid RewardGrid_UIGrid;
		[NonSerialized]
		public UILabel Title_UILabel;
		[NonSerialized]
		public UILabel Description_UILabel;
		[NonSerialized]
		public UILabel RaidEndsText_UILabel;
		[NonSerialized]
		public UILabel RaidLevel_UILabel;
		[NonSerialized]
		public UILabel RaidLevelValue_UILabel;
		[NonSerialized]
		public UILabel ExclusiveRewards_UILabel;
		[NonSerialized]
		public UILabel EntryReadyText_UILabel;
		[NonSerialized]
		public UILabel PayAmount_UILabel;
		[NonSerialized]
		public UILabel PlayText_UILabel;
		[NonSerialized]
		public UIPanel SubScreenRush_UIPanel;
		[NonSerialized]
		public UISprite BGDim_UISprite;
		[NonSerialized]
		public UISprite TitleBar_UISprite;
		[NonSerialized]
		public UISprite RaidBG_UISprite;
		[NonSerialized]
		public UISprite RaidEndsTimeIcon_UISprite;
		[NonSerialized]
		public UISprite RaidLevelDarkBacking_UISprite;
		[NonSerialized]
		public UISprite RewardsDarkBacking_UISprite;
		[NonSerialized]
		public UISprite EntryReadyTimeIcon_UISprite;
		[NonSerialized]
		public UISprite Spinner_UISprite;
		[NonSerialized]
		public UISprite Pay_UISprite;
		[NonSerialized]
		public UISprite PayIcon_UISprite;
		[NonSerialized]
		public UISprite Play_UISprite;
		[NonSerialized]
		public UISprite Backing_UISprite;
		[NonSerialized]
		public UISprite FiligreeBottomLeft_UISprite;
		[NonSerialized]
		public UISprite FiligreeBottomRight_UISprite;
		[NonSerialized]
		public UISprite Close_UISprite;
		[NonSerialized]
		public UIWidget Main_UIWidget;
		/// <summary>
		/// Gates both closing and Play. It is false until TransInCR finishes, TryClose clears it so
		/// Close runs at most once per opening, and PayToPlay holds it false until the payment
		/// callback returns.
		/// </summary>
		[NonSerialized]
		public bool canClose;
		/// <summary>
		/// Set by Play and read by TransOutCR only after its move-out yield, to decide whether to
		/// launch the rush; TransOutCR clears it once the launch starts.
		/// </summary>
		[NonSerialized]
		public bool playOnClose;
		/// <summary>
		/// True while PayToStartRush has not yet called back; Tick then shows the spinner and hides
		/// both the pay and play buttons.
		/// </summary>
		[NonSerialized]
		public bool payingToStart;
		/// <summary>
		/// Remembers that some earlier Tick showed the pay button, so the switch to the play-ready
		/// state celebrates once instead of every frame.
		/// </summary>
		[NonSerialized]
		public bool wasShowingPayButton;
		/// <summary>
		/// Set in the payment callback and reset in Init. Tick then shows the "entering" state, and
		/// TransOutCR plays the long celebration and skips the free-play metric.
		/// </summary>
		[NonSerialized]
		public bool successfullyPayed;
		/// <summary>
		/// Filled from Rushes.ActiveRush() in Init. When it is null, Init leaves the content as it
		/// was, Tick skips all rush state handling and PayToPlay does nothing.
		/// </summary>
		[NonSerialized]
		public RushDef activeRush;
		/// <summary>
		/// Wraps RaidBG_UISprite so the raid icon can be highlighted in Tick and TransOutCR.
		/// </summary>
		public TinySprite raidTinySprite;
		/// <summary>
		/// Reward widgets spawned by the last Init; they are destroyed and the list cleared at the
		/// start of each Init's reward pass.
		/// </summary>
		[NonSerialized]
		public List<CmpRushReward> rewards = new List<CmpRushReward>();

	
		/// <summary>
		/// Builds a dictionary of the components under this GameObject, then assigns every cached
		/// field from it under the key string matching that field's name, so renaming a field means
		/// changing its key string too.
		/// </summary>
		public void Awake () {
			Dictionary<string, Component> components;
			InstaFinderUtils.DicAll (base.gameObject, out components);
            Pay_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRush", "Pay_BoxCollider2D", components);
            Play_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRush", "Play_BoxCollider2D", components);
            Close_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRush", "Close_BoxCollider2D", components);
            SubScreenRush_SubScreenRush = InstaFinderUtils.SetField<SubScreenRush>("SubScreenRush", "SubScreenRush_SubScreenRush", components);
            Pay_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenRush", "Pay_TinyButton", components);
            Play_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenRush", "Play_TinyButton", components);
            Close_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenRush", "Close_TinyButton", components);
            Title_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "Title_TinyLabel", components);
            Description_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "Description_TinyLabel", components);
            RaidEndsText_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "RaidEndsText_TinyLabel", components);
            RaidLevel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "RaidLevel_TinyLabel", components);
            RaidLevelValue_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "RaidLevelValue_TinyLabel", components);
            ExclusiveRewards_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "ExclusiveRewards_TinyLabel", components);
            EntryReadyText_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "EntryReadyText_TinyLabel", components);
            PayAmount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "PayAmount_TinyLabel", components);
            PlayText_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRush", "PlayText_TinyLabel", components);
            Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenRush", "Spinner_TinyUIAnim", components);
            SubScreenRush_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "SubScreenRush_T", components);
            BGDim_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "BGDim_T", components);
            Main_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Main_T", components);
            Title_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Title_T", components);
            TitleBar_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "TitleBar_T", components);
            Contents_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Contents_T", components);
            Description_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Description_T", components);
            RaidIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidIcon_T", components);
            RaidBG_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidBG_T", components);
            RaidEndsText_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidEndsText_T", components);
            RaidEndsTimeIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidEndsTimeIcon_T", components);
            RaidLevelContainer_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidLevelContainer_T", components);
            RaidLevel_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidLevel_T", components);
            RaidLevelValue_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidLevelValue_T", components);
            RaidLevelDarkBacking_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RaidLevelDarkBacking_T", components);
            SkullGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "SkullGrid_T", components);
            Rewards_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Rewards_T", components);
            ExclusiveRewards_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "ExclusiveRewards_T", components);
            RewardsDarkBacking_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RewardsDarkBacking_T", components);
            RewardGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "RewardGrid_T", components);
            EntryReady_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "EntryReady_T", components);
            EntryReadyText_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "EntryReadyText_T", components);
            EntryReadyTimeIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "EntryReadyTimeIcon_T", components);
            Spinner_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Spinner_T", components);
            Pay_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Pay_T", components);
            PayAmount_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "PayAmount_T", components);
            PayIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "PayIcon_T", components);
            Play_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Play_T", components);
            PlayText_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "PlayText_T", components);
            Backing_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Backing_T", components);
            FiligreeBottomLeft_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "FiligreeBottomLeft_T", components);
            FiligreeBottomRight_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "FiligreeBottomRight_T", components);
            Close_T = InstaFinderUtils.SetField<Transform>("SubScreenRush", "Close_T", components);
            Pay_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("SubScreenRush", "Pay_UIDragScrollView", components);
            Play_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("SubScreenRush", "Play_UIDragScrollView", components);
            Contents_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenRush", "Contents_UIGrid", components);
            SkullGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenRush", "SkullGrid_UIGrid", components);
            RewardGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenRush", "RewardGrid_UIGrid", components);
            Title_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "Title_UILabel", components);
            Description_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "Description_UILabel", components);
            RaidEndsText_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "RaidEndsText_UILabel", components);
            RaidLevel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "RaidLevel_UILabel", components);
            RaidLevelValue_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "RaidLevelValue_UILabel", components);
            ExclusiveRewards_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "ExclusiveRewards_UILabel", components);
            EntryReadyText_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "EntryReadyText_UILabel", components);
            PayAmount_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "PayAmount_UILabel", components);
            PlayText_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRush", "PlayText_UILabel", components);
            SubScreenRush_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenRush", "SubScreenRush_UIPanel", components);
            BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "BGDim_UISprite", components);
            TitleBar_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "TitleBar_UISprite", components);
            RaidBG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "RaidBG_UISprite", components);
            RaidEndsTimeIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "RaidEndsTimeIcon_UISprite", components);
            RaidLevelDarkBacking_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "RaidLevelDarkBacking_UISprite", components);
            RewardsDarkBacking_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "RewardsDarkBacking_UISprite", components);
            EntryReadyTimeIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "EntryReadyTimeIcon_UISprite", components);
            Spinner_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "Spinner_UISprite", components);
            Pay_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "Pay_UISprite", components);
            PayIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "PayIcon_UISprite", components);
            Play_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "Play_UISprite", components);
            Backing_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "Backing_UISprite", components);
            FiligreeBottomLeft_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "FiligreeBottomLeft_UISprite", components);
            FiligreeBottomRight_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "FiligreeBottomRight_UISprite", components);
            Close_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRush", "Close_UISprite", components);
            Main_UIWidget = InstaFinderUtils.SetField<UIWidget>("SubScreenRush", "Main_UIWidget", components);
			// The panel slides in from the top center and leaves toward the bottom center.
			transInPos = UIPosition.TopCenter;
			transOutPos = UIPosition.BottomCenter;
			// Created here, before any Tick or TransOutCR can call Highlight on it.
			raidTinySprite = new TinySprite ();
			raidTinySprite.Init (RaidBG_UISprite);
		}

		/// <summary>
		/// Left empty: the screen takes its content from Rushes.ActiveRush() in Init, not from the
		/// request.
		/// </summary>
		public override void SetContent (UIRequest request) {
		
		}

		public override void Init () {
			UI.SetMaxDimensions (BGDim_UISprite);
			base.Init ();
			activeRush = Rushes.ActiveRush ();
			Rushes.endingRush = false;
			if (activeRush != null) {
				Title_UILabel.text = activeRush.Name;
				RaidBG_UISprite.spriteName = activeRush.LargeIcon;
				Description_UILabel.text = activeRush.Desc;
				RaidLevel_UILabel.text = activeRush.CurrentRushLevelString;
				RaidLevelValue_UILabel.text = activeRush.CurrentRushLevel.ToString ();

				// One icon per tier up to MaxTier, filled for tiers below CurrentPlayerTier; for
				// example, MaxTier 5 and CurrentPlayerTier 2 give full, full, empty, empty, empty.
				var difficultyStars = new string[activeRush.MaxTier];
				var currentTier = activeRush.CurrentPlayerTier;
				for (int i = 0; i < difficultyStars.Length; i++) {
					difficultyStars [i] = (i < currentTier) ? "icon_difficulty_full" : "icon_difficulty_empty";
				}
				SkullGrid_UIGrid.PopulateWithSprites(Game.Def.uiAtlas, difficultyStars, 10);

				// Destroys the widgets from a previous opening first; without this, reopening the
				// screen would stack a second set of rewards in the grid.
				rewards.RunFuncOnAll (x => x.Destroy ());
				rewards.Clear ();
				// Only exclusive reward gear gets a widget under RewardGrid_T; other entries of
				// rushRewardGear are skipped.
				for (int i = 0; i < activeRush.rushRewardGear.Length; i++) {
					var reward = activeRush.rushRewardGear [i];
					if (reward.isExclusive) {
						var cmpRushReward = CmpRushReward.Spawn (RewardGrid_T);
						cmpRushReward.SetContent (reward);
						rewards.Add (cmpRushReward);
					}
				}
				// Reposition runs once, after all spawns, so the grid lays out the final set of
				// children.
				RewardGrid_UIGrid.Reposition ();
			}

			// Callbacks are assigned with "=" on every Init, so repeated openings replace the
			// handlers rather than adding to them.
			Close_TinyButton.clickCallback = TryClose;
			// Clears state from an earlier opening, so a past payment does not show the "entering"
			// state or the spinner on reopen.
			UIComponents.HideSpinner (Spinner_TinyUIAnim);
			successfullyPayed = false;
			Pay_TinyButton.clickCallback = PayToPlay;
			Play_TinyButton.clickCallback = Play;
		}

		/// <summary>
		/// Clears canClose before calling Close, so a second click, Escape or Play during the
		/// out-transition cannot close the screen twice.
		/// </summary>
		void TryClose () {
			if (canClose) {
				canClose = false;
				Close ();
			}
		}

		public override void Tick (float dt) {
			base.Tick (dt);
			if (activeRush != null) {
				// Once the rush's remaining time reaches zero, the ends label says not active and
				// both entry buttons are hidden; the pay/play and spinner logic below is skipped.
				var left = activeRush.timeSpan.TimeLeft;
				if (left.TotalSeconds <= 0.0) {
					RaidEndsText_UILabel.text = Game.TEXT ("ui_common_not_active");
					Pay_T.SetActive (false);
					Play_T.SetActive (false);
				} else {
					// Without a player rush instance, the pay/play buttons keep whatever state
					// they had; only the "available for" text and the spinner are updated.
					if (Rushes.playerRushInstance != null) {
						// A positive value means free entry is still on cooldown, so the pay
						// button with the instance's GemCost and the countdown icon are shown
						// instead of play.
						var secondsTillEntry = ServerManager.GetSecondsUntil (Rushes.playerRushInstance.freePlayTimeStampUnix);
						if (secondsTillEntry > 0) {
							EntryReadyTimeIcon_T.SetActive (true);
							Play_T.SetActive (false);
							Pay_T.SetActive (true);
							wasShowingPayButton = true;
							PayAmount_UILabel.text = Rushes.playerRushInstance.GemCost.ToString ();
							// The countdown label is rewritten only while the free-play timestamp
							// is still ahead of ServerManager.CurrentUnixTime, using the
							// ui_common_readyin text with {TIME} replaced.
							bool showEntryReady = Rushes.playerRushInstance.freePlayTimeStampUnix - ServerManager.CurrentUnixTime > 0;
							var timeLeftString = ServerManager.GetTimeLeftString (Rushes.playerRushInstance.freePlayTimeStampUnix);
							if (showEntryReady) {
								EntryReadyText_UILabel.text = Game.TEXT ("ui_common_readyin").Replace ("{TIME}", timeLeftString);
							}
						} else {
							// Cooldown is over: free play is offered, the play-ready text replaces
							// the countdown, and the pay button is hidden.
							EntryReadyTimeIcon_T.SetActive (false);
							EntryReadyText_UILabel.text = Game.TEXT ("ui_common_challenge_mode_playready");
							PayAmount_UILabel.text = Rushes.playerRushInstance.GemCost.ToString ();
							Pay_T.SetActive (false);
							Play_T.SetActive (true);
							// The fireworks, highlight and pop fire only when an earlier Tick
							// showed the pay button, that is, when the cooldown ran out while the
							// screen was open; the flag is then cleared.
							if (wasShowingPayButton) {
								wasShowingPayButton = false;
								UI.ShowFireworkLine (RaidBG_UISprite, 3, 0.05f, true);
								UI.ShowFireworkLine (RaidBG_UISprite, 3, 0.05f, false);
								raidTinySprite.Highlight (Game.Def.onQuickShowHighlight);
								Play_T.Pop (0.4f, 0.4f);
							}
						}

						// Checked after the branches above so it overrides them in the same frame:
						// once paid, all entry controls are hidden and "entering..." is shown
						// while the screen closes.
						if (successfullyPayed) {
							EntryReadyTimeIcon_T.SetActive (false);
							Pay_T.SetActive (false);
							Play_T.SetActive (false);
							EntryReadyText_UILabel.text = Game.TEXT ("ui_common_entering") + "...";
						}
					}

					string leftString = left.ToCondensedHMSLeftString ();
					RaidEndsText_UILabel.text = Game.TEXT ("ui_common_available_for_time").Replace ("{TIME}", leftString);
					// While a payment is pending, the spinner is started only if it is not already
					// active, so it is not restarted every frame, and both buttons are forced
					// hidden. Once the request ends, the spinner is hidden and the next Tick's
					// branches restore the buttons.
					if (payingToStart) {
						if (!Spinner_TinyUIAnim.gameObject.activeInHierarchy) {
							UIComponents.ShowSpinner (Spinner_TinyUIAnim);
						}
						Pay_T.SetActive (false);
						Play_T.SetActive (false);
					} else if (Spinner_TinyUIAnim.gameObject.activeInHierarchy) {
						UIComponents.HideSpinner (Spinner_TinyUIAnim);
					}
				}
			}

			// cancel SubScreen input on ESC key
			if (canClose && Input.GetKeyDown(KeyCode.Escape))
				TryClose ();
		}

		/// <summary>
		/// Starts a paid entry only if the player holds at least the instance's GemCost (for
		/// example, 50 gems against a cost of 50 passes, but 49 shows the not-enough-gems UI).
		/// While the request is pending, canClose is false, which blocks Close, Escape and Play.
		/// The callback restores canClose before calling Play, because Play requires it. On failure
		/// the flags are simply restored and the next Tick shows the buttons again.
		/// </summary>
		void PayToPlay () {
			if (activeRush != null) {
				if (Rushes.playerRushInstance != null) {
					if (PlayerManager.Gems >= Rushes.playerRushInstance.GemCost) {
						canClose = false;
						payingToStart = true;
						Rushes.PayToStartRush ((bool success) => {
							canClose = true;
							payingToStart = false;
							if (success) {
								successfullyPayed = true;
								Play ();
							}
						});
					} else {
						UI.ShowNotEnoughGems ();
					}
				}
			}
		}

		/// <summary>
		/// Does nothing until canClose is true, that is, before the in-transition ends or while a
		/// payment is pending. It records the tier the run starts at, closes the screen and flags
		/// the launch that TransOutCR performs.
		/// </summary>
		void Play () {
			if (canClose) {
				Rushes.currentActiveRush.startingPlayerTier = Rushes.currentActiveRush.CurrentPlayerTier;
				TryClose ();
				playOnClose = true;
			}

		}

		/// <summary>
		/// The backdrop fade runs as its own coroutine in parallel, while this coroutine waits only
		/// on Main_T's move-in. canClose becomes true only after that, so clicks and Escape during
		/// the slide-in are ignored.
		/// </summary>
		public override IEnumerator TransInCR () {
			StartCoroutine (Coroutines.Fade (BGDim_UISprite, 0.0f, 0.75f, 0.3f));
			yield return MoveInCR (Main_T);
			canClose = true;
		}

		/// <summary>
		/// After a payment, fireworks are fired with the true and the false flag, then the
		/// coroutine waits count × spacing = 20 × 0.05 = 1.0 s so the effect plays before the panel
		/// fades and moves out.
		/// </summary>
		public override IEnumerator TransOutCR () {
			if (successfullyPayed) {
				var count = 20;
				var spacing = 0.05f;
				var waitTime = count * spacing;

				UI.ShowFireworkLine (RaidBG_UISprite, count, spacing, true);
				UI.ShowFireworkLine (RaidBG_UISprite, count, spacing, false);
				Audio.PlaySound (SoundFXType.UIAreaCompleteAppear);
				raidTinySprite.Highlight (Game.Def.onShowHighlight);
				Title_T.Pop (0.4f, 0.4f);
				yield return new WaitForSeconds (waitTime);
			}
			StartCoroutine (Coroutines.Fade (BGDim_UISprite, 0.75f, 0.0f, 0.3f));
			yield return MoveOutCR (Main_T);
			// The game launches only after the move-out finishes, and only if Play flagged it and
			// a player rush instance exists. The free-play metric is sent only when the entry was
			// not paid for.
			if (playOnClose && Rushes.playerRushInstance != null) {
				if (!successfullyPayed) {
					MetricManager.Submit (MetricType.RushFreePlay);
				}
				// The run timer is reset before the launch so the new run starts counting from
				// zero.
				Rushes.playerRushInstance.currentRunTime = 0.0f;
				playOnClose = false;
					// The launch uses activeRush's StartNode id with StartGameType.Rush and
					// records this sub screen as the entry point.
					var startGameParams = new StartGameParams (StartGameType.Rush, activeRush.StartNode.id, 0, StartGameEntryPoint.RushSubScreen);
				Game.InitiateGameLaunchSequence (startGameParams);
			}
		}

    }

}
