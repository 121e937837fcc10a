/*
 * Runs the main game screen: a horizontally swipeable grid of five main inner screens, plus two
 * side screens (dungeons and mini games) that slide vertically in place of the battle screen.
 * Preload runs once. It loads seven inner-screen prefabs, places the five grid screens into sized
 * containers and parks the side screens off-screen, then wires the tab buttons and sizes the grid.
 * Init runs each time the screen is shown, after Preload, and ends with a startup coroutine that
 * shows return rewards, then news, then at most one further popup. Tab changes go through
 * UICenterOnChild: CenterTo asks it to center a screen, and its onCenter callback (OnCenter)
 * updates the selected type, the tab visuals and the selected screen. Most state is static: the
 * innerScreens list indexed by InnerScreenType value, the selection, activeSideScreen, and two
 * transition flags that block navigation while slides or fades run.
 */
namespace CALNEVEL {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using CALNEVEL.Utils;
    using UnityEngine;

    public class ScreenGame : UIBase {
        /// <summary>
        /// Equality comparer for dictionaries keyed by InnerScreenType. It compares the enum values
        /// directly and hashes their integer value.
        /// </summary>
        public class InnerScreensComparer : IEqualityComparer<InnerScreenType> {
	        public bool Equals(InnerScreenType x, InnerScreenType y) {
	            return x == y;
	        }
	        public int GetHashCode(InnerScreenType obj) {
	            return ((int)obj).GetHashCode();
	        }
        }

        /// <summary>
        /// Applied to the grid's center-on-child spring during Preload, so the first centering
        /// lands almost at once. Init puts originalSpringStrength back, so later swipes animate
        /// normally.
        /// </summary>
        public const float INSTANT_SPRING_STRENGTH = 100000000.0f;
        /// <summary>
        /// Seconds since level load that must be exceeded before CheckStartingPopups may offer the
        /// rate-us popup.
        /// </summary>
        public const float TIME_SANITY_CHECK = 300f;
		/// <summary>
		/// Duration of the vertical slide used when a side screen replaces the battle screen or is
		/// slid away again.
		/// </summary>
		private static float innerSideScreenTransTime = 0.5f;
		/// <summary>
		/// Duration of the alpha fade used by FadeOutSideScreen when the player leaves the battle
		/// tab while a side screen is showing.
		/// </summary>
		private static float innerSideScreenFadeTime = 0.2f;
	    /// <summary>
	    /// Local Y offsets where screens rest while slid off-screen. Preload later sets them to
	    /// minus and plus the cached UI height. For a cached height of 1080 they become -1080 and
	    /// 1080.
	    /// </summary>
	    public static float BOT_SCREEN_SLIDE_POSY = -300;
		public static float TOP_SCREEN_SLIDE_POSY = 300;
		
		/// <summary>
		/// Loaded prefab for each of the seven inner-screen types, filled in Preload and keyed
		/// through InnerScreensComparer.
		/// </summary>
		private Dictionary<InnerScreenType, UIInnerScreen> innerScreenPrefabs;

		/// <summary>
		/// Instances of all seven inner screens, added in loop order 0 to 6. Position i therefore
		/// holds the screen whose InnerScreenType value is i, and every lookup here indexes by
		/// (int)type. Code in this file treats index 0 as the inventory screen and index 2 as the
		/// battle screen.
		/// </summary>
		private static List<UIInnerScreen> innerScreens;
		/// <summary>
		/// The screen currently centered in the grid, refreshed by OnCenter. Init clears it to
		/// null, so the next OnCenter re-runs Init on whichever screen gets centered.
		/// </summary>
		public static UIInnerScreen selectedInnerScreen;
		/// <summary>
		/// Updated by IsCenteredTab whenever the grid centers on a main screen. It starts as the
		/// player's default screen from Preload.
		/// </summary>
		public static InnerScreenType selectedInnerScreenType;
		public SpringPanel.OnFinished onFinished;

        /// <summary>
        /// Set in Preload to move a tab sprite to local Y 13 (selected) or 11 (not selected).
        /// IsCenteredTab hands both to TinyButton.Select.
        /// </summary>
        public Action<UISprite> selectedSprite;
        public Action<UISprite> unSelectedSprite;

		/// <summary>
		/// The five types that live in the swipe grid. Membership decides whether Preload puts a
		/// screen into a grid container or parks it off-screen. Init and the notification check
		/// iterate this array.
		/// </summary>
		public InnerScreenType[] mainInnerScreens;

	    /// <summary>
	    /// True while a slide between the battle screen and a side screen runs. ShowDungeons,
	    /// ShowMiniGames, the recenter methods and the Escape key handling do nothing while it is
	    /// set.
	    /// </summary>
	    public static bool inTransition;
		/// <summary>
		/// None while the battle screen shows normally. The Dungeons and MiniGames values are used
		/// directly as indices into innerScreens, so they must equal the InnerScreenType values of
		/// those two screens.
		/// </summary>
		public static ActiveSideScreen activeSideScreen;
		/// <summary>
		/// Assigned in Awake. Every static method that touches components or starts coroutines goes
		/// through it.
		/// </summary>
		public static ScreenGame instance;
		/// <summary>
		/// Sizes computed once in Preload. The local size is the cached UI size widened by padding.
		/// The world sizes convert the padded and unpadded sizes through this transform, and the
		/// two Bounds centre them on the UI camera for IsVisible and the gizmos.
		/// </summary>
		public static Vector2 finalLocalInnerScreenSize;
		public static Vector2 finalWorldInnerScreenSize;
		public static Vector2 finalWorldInnerScreenSizeNoPad;
		public static float HeightNoPad;
		public static float WidthNoPad;
		public static float Width;
		public static Bounds bounds;
		public static Bounds boundsNoPad;
		/// <summary>
		/// True during SideScreenTransitionCR and FadeOutSideScreen. CenterTo returns immediately
		/// while it is set, so tab presses are dropped mid-transition.
		/// </summary>
		public static bool inSideScreenTransition;
		/// <summary>
		/// One-shot request. The next Init fades the black overlay out over 0.3 seconds and clears
		/// the flag.
		/// </summary>
		public static bool showBlackFadeOut;
		public static bool betaPopupShown;
		public CmpTopInfo topInfoBar;

        /// <summary>
        /// Screen that Init centers on when it differs from the current selection. After use, Init
        /// resets it to the player's default screen, so setting it affects only one Init.
        /// </summary>
        public static InnerScreenType innerScreenToDefaultTo;

        /// <summary>
        /// Maps each main screen type to the notification animation on its tab. Preload fills it
        /// with Add, which throws on a duplicate key, so the filling must run only once; the
        /// initialized flag ensures that.
        /// </summary>
        public Dictionary<InnerScreenType, TinyUIAnim> innerScreenNewNotifications = new Dictionary<InnerScreenType, TinyUIAnim>(new InnerScreensComparer());
		/// <summary>
		/// Spring strength the grid had before Preload overrode it with INSTANT_SPRING_STRENGTH.
		/// Init restores it.
		/// </summary>
		public float originalSpringStrength;
		/// <summary>
		/// Guards the one-time body of Preload: prefab loading, event subscriptions and dictionary
		/// filling would duplicate if repeated.
		/// </summary>
		public bool initialized;
		/// <summary>
		/// Set on the first OnCenter of this instance. That call then centers the grid once more on
		/// the player's default screen.
		/// </summary>
		public bool initialCenterFinished;

        /// <summary>
        /// Highlight helper bound to the battle tab label in Preload. OnCenter plays it whenever
        /// the battle screen is centered.
        /// </summary>
        public TinySprite playHighlight;
        /// <summary>
        /// Recomputed on every OnCenter. At most one is true, the one whose screen transform
        /// matches the centered object.
        /// </summary>
        public static bool isBookTab;
        public static bool isInvTab;
        public static bool isBattleTab;
        public static bool isPlayerTab;
        public static bool isShopTab;

        /// <summary>
        /// The numeric values 5 and 6 double as indices into innerScreens; see activeSideScreen.
        /// </summary>
        public enum ActiveSideScreen { None = 0, Dungeons = 5, MiniGames = 6 }

        /// <summary>
        /// isInstaFound is NonSerialized, so it starts false on every load. Awake therefore
        /// resolves the component references unless something already ran the finder on this
        /// object. Only then is the static instance registered.
        /// </summary>
        public void Awake() {
            if(!isInstaFound) {
                Debug.Log(subType+ " wasn't insta found. Running now");
                RunInstaFinder();
            }
            instance = this;
        }

        [NonSerialized]
        public bool isInstaFound = false;
		[ContextMenu("RunInstaFinder")]
        public void RunInstaFinder() {
            Dictionary<string, UnityEngine.Component> all;
            InstaFinderUtils.DicAll(this.gameObject, out all);
            ReturnButton_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "ReturnButton_BoxCollider2D", all);
            CharTab_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "CharTab_BoxCollider2D", all);
            PlayerTab_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "PlayerTab_BoxCollider2D", all);
            BattleTab_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "BattleTab_BoxCollider2D", all);
            ShopTab_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "ShopTab_BoxCollider2D", all);
            HandbookTab_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "HandbookTab_BoxCollider2D", all);
            InnerScreenGrid_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>("ScreenGame", "InnerScreenGrid_BoxCollider2D", all);
            ReturnButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenGame", "ReturnButton_TinyButton", all);
            CharTab_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenGame", "CharTab_TinyButton", all);
            PlayerTab_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenGame", "PlayerTab_TinyButton", all);
            BattleTab_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenGame", "BattleTab_TinyButton", all);
            ShopTab_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenGame", "ShopTab_TinyButton", all);
            HandbookTab_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenGame", "HandbookTab_TinyButton", all);
            BattleTabLBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenGame", "BattleTabLBL_TinyLabel", all);
            ShopNewBundleLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenGame", "ShopNewBundleLabel_TinyLabel", all);
            CharNotif_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenGame", "CharNotif_TinyUIAnim", all);
            PlayerNotif_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenGame", "PlayerNotif_TinyUIAnim", all);
            BattleNotif_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenGame", "BattleNotif_TinyUIAnim", all);
            ShopNotif_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenGame", "ShopNotif_TinyUIAnim", all);
            HandbookNotificationIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenGame", "HandbookNotificationIcon_TinyUIAnim", all);
            ScreenGame_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ScreenGame_T", all);
            Main_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "Main_T", all);
            TL_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "TL_T", all);
            BotBar_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BotBar_T", all);
            WoodFrame_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "WoodFrame_T", all);
            BC_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BC_T", all);
            ReturnButton_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ReturnButton_T", all);
            CharTab_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "CharTab_T", all);
            CharTabIcon_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "CharTabIcon_T", all);
            CharNotif_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "CharNotif_T", all);
            PlayerTab_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "PlayerTab_T", all);
            PlayerTabIcon_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "PlayerTabIcon_T", all);
            PlayerNotif_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "PlayerNotif_T", all);
            BattleTab_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BattleTab_T", all);
            BattleTabHighlight_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BattleTabHighlight_T", all);
            BattleTabHighlight2_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BattleTabHighlight2_T", all);
            BattleTabLBL_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BattleTabLBL_T", all);
            BattleNotif_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BattleNotif_T", all);
            ShopTab_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ShopTab_T", all);
            ShopTabIcon_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ShopTabIcon_T", all);
            ShopNotif_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ShopNotif_T", all);
            ShopNewBundleContainer_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ShopNewBundleContainer_T", all);
            ShopNewBundleBubble_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ShopNewBundleBubble_T", all);
            ShopNewBundleLabel_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "ShopNewBundleLabel_T", all);
            HandbookTab_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "HandbookTab_T", all);
            HandbookIcon_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "HandbookIcon_T", all);
            HandbookNotificationIcon_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "HandbookNotificationIcon_T", all);
            BR_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BR_T", all);
            BL_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "BL_T", all);
            C_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "C_T", all);
            InnerScreens_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "InnerScreens_T", all);
            InnerScreenGrid_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "InnerScreenGrid_T", all);
            CenterStretch_T = InstaFinderUtils.SetField<UnityEngine.Transform>("ScreenGame", "CenterStretch_T", all);
            BattleTabHighlight_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>("ScreenGame", "BattleTabHighlight_TweenAlpha", all);
            BattleTabHighlight2_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>("ScreenGame", "BattleTabHighlight2_TweenAlpha", all);
            InnerScreenGrid_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>("ScreenGame", "InnerScreenGrid_UICenterOnChild", all);
            InnerScreenGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("ScreenGame", "InnerScreenGrid_UIDragScrollView", all);
            InnerScreenGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("ScreenGame", "InnerScreenGrid_UIGrid", all);
            BattleTabLBL_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenGame", "BattleTabLBL_UILabel", all);
            ShopNewBundleLabel_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenGame", "ShopNewBundleLabel_UILabel", all);
            ScreenGame_UIPanel = InstaFinderUtils.SetField<UIPanel>("ScreenGame", "ScreenGame_UIPanel", all);
            Main_UIPanel = InstaFinderUtils.SetField<UIPanel>("ScreenGame", "Main_UIPanel", all);
            InnerScreens_UIPanel = InstaFinderUtils.SetField<UIPanel>("ScreenGame", "InnerScreens_UIPanel", all);
            InnerScreens_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("ScreenGame", "InnerScreens_UIScrollView", all);
            BotBar_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "BotBar_UISprite", all);
            WoodFrame_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "WoodFrame_UISprite", all);
            ReturnButton_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "ReturnButton_UISprite", all);
            CharTab_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "CharTab_UISprite", all);
            CharTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "CharTabIcon_UISprite", all);
            CharNotif_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "CharNotif_UISprite", all);
            PlayerTab_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "PlayerTab_UISprite", all);
            PlayerTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "PlayerTabIcon_UISprite", all);
            PlayerNotif_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "PlayerNotif_UISprite", all);
            BattleTab_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "BattleTab_UISprite", all);
            BattleTabHighlight_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "BattleTabHighlight_UISprite", all);
            BattleTabHighlight2_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "BattleTabHighlight2_UISprite", all);
            BattleNotif_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "BattleNotif_UISprite", all);
            ShopTab_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "ShopTab_UISprite", all);
            ShopTabIcon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "ShopTabIcon_UISprite", all);
            ShopNotif_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "ShopNotif_UISprite", all);
            ShopNewBundleBubble_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "ShopNewBundleBubble_UISprite", all);
            HandbookTab_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "HandbookTab_UISprite", all);
            HandbookIcon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "HandbookIcon_UISprite", all);
            HandbookNotificationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenGame", "HandbookNotificationIcon_UISprite", all);
            CenterStretch_UITexture = InstaFinderUtils.SetField<UITexture>("ScreenGame", "CenterStretch_UITexture", all);
            CenterStretch_UITextureMover = InstaFinderUtils.SetField<UITextureMover>("ScreenGame", "CenterStretch_UITextureMover", all);
            TL_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenGame", "TL_UIWidget", all);
            BC_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenGame", "BC_UIWidget", all);
            BR_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenGame", "BR_UIWidget", all);
            BL_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenGame", "BL_UIWidget", all);
            C_UIWidget = InstaFinderUtils.SetField<UIWidget>("ScreenGame", "C_UIWidget", all);
            isInstaFound = true;
        }

        /// <summary>
        /// The fields below are NonSerialized, so they are not stored with the object; they are
        /// filled only by RunInstaFinder.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D ReturnButton_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D CharTab_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D PlayerTab_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D BattleTab_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D ShopTab_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D HandbookTab_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D InnerScreenGrid_BoxCollider2D;
        [NonSerialized]
        public TinyButton ReturnButton_TinyButton;
        [NonSerialized]
        public TinyButton CharTab_TinyButton;
        [NonSerialized]
        public TinyButton PlayerTab_TinyButton;
        [NonSerialized]
        public TinyButton BattleTab_TinyButton;
        [NonSerialized]
        public TinyButton ShopTab_TinyButton;
        [NonSerialized]
        public TinyButton HandbookTab_TinyButton;
        [NonSerialized]
        public TinyLabel BattleTabLBL_TinyLabel;
        [NonSerialized]
        public TinyLabel ShopNewBundleLabel_TinyLabel;
        [NonSerialized]
        public TinyUIAnim CharNotif_TinyUIAnim;
        [NonSerialized]
        public TinyUIAnim PlayerNotif_TinyUIAnim;
        [NonSerialized]
        public TinyUIAnim BattleNotif_TinyUIAnim;
        [NonSerialized]
        public TinyUIAnim ShopNotif_TinyUIAnim;
        [NonSerialized]
        public TinyUIAnim HandbookNotificationIcon_TinyUIAnim;
        [NonSerialized]
        public Transform ScreenGame_T;
        [NonSerialized]
        public Transform Main_T;
        [NonSerialized]
        public Transform TL_T;
        [NonSerialized]
        public Transform BotBar_T;
        [NonSerialized]
        public Transform WoodFrame_T;
        [NonSerialized]
        public Transform BC_T;
        [NonSerialized]
        public Transform ReturnButton_T;
        [NonSerialized]
        public Transform CharTab_T;
        [NonSerialized]
        public Transform CharTabIcon_T;
        [NonSerialized]
        public Transform CharNotif_T;
        [NonSerialized]
        public Transform PlayerTab_T;
        [NonSerialized]
        public Transform PlayerTabIcon_T;
        [NonSerialized]
        public Transform PlayerNotif_T;
        [NonSerialized]
        public Transform BattleTab_T;
        [NonSerialized]
        public Transform BattleTabHighlight_T;
        [NonSerialized]
        public Transform BattleTabHighlight2_T;
        [NonSerialized]
        public Transform BattleTabLBL_T;
        [NonSerialized]
        public Transform BattleNotif_T;
        [NonSerialized]
        public Transform ShopTab_T;
        [NonSerialized]
        public Transform ShopTabIcon_T;
        [NonSerialized]
        public Transform ShopNotif_T;
        [NonSerialized]
        public Transform ShopNewBundleContainer_T;
        [NonSerialized]
        public Transform ShopNewBundleBubble_T;
        [NonSerialized]
        public Transform ShopNewBundleLabel_T;
        [NonSerialized]
        public Transform HandbookTab_T;
        [NonSerialized]
        public Transform HandbookIcon_T;
        [NonSerialized]
        public Transform HandbookNotificationIcon_T;
        [NonSerialized]
        public Transform BR_T;
        [NonSerialized]
        public Transform BL_T;
        [NonSerialized]
        public Transform C_T;
        [NonSerialized]
        public Transform InnerScreens_T;
        [NonSerialized]
        public Transform InnerScreenGrid_T;
        [NonSerialized]
        public Transform CenterStretch_T;
        [NonSerialized]
        public TweenAlpha BattleTabHighlight_TweenAlpha;
        [NonSerialized]
        public TweenAlpha BattleTabHighlight2_TweenAlpha;
        [NonSerialized]
        public UICenterOnChild InnerScreenGrid_UICenterOnChild;
        [NonSerialized]
        public UIDragScrollView InnerScreenGrid_UIDragScrollView;
        [NonSerialized]
        public UIGrid InnerScreenGrid_UIGrid;
        [NonSerialized]
        public UILabel BattleTabLBL_UILabel;
        [NonSerialized]
        public UILabel ShopNewBundleLabel_UILabel;
        [NonSerialized]
        public UIPanel ScreenGame_UIPanel;
        [NonSerialized]
        public UIPanel Main_UIPanel;
        [NonSerialized]
        public UIPanel InnerScreens_UIPanel;
        [NonSerialized]
        public UIScrollView InnerScreens_UIScrollView;
        [NonSerialized]
        public UISprite BotBar_UISprite;
        [NonSerialized]
        public UISprite WoodFrame_UISprite;
        [NonSerialized]
        public UISprite ReturnButton_UISprite;
        [NonSerialized]
        public UISprite CharTab_UISprite;
        [NonSerialized]
        public UISprite CharTabIcon_UISprite;
        [NonSerialized]
        public UISprite CharNotif_UISprite;
        [NonSerialized]
        public UISprite PlayerTab_UISprite;
        [NonSerialized]
        public UISprite PlayerTabIcon_UISprite;
        [NonSerialized]
        public UISprite PlayerNotif_UISprite;
        [NonSerialized]
        public UISprite BattleTab_UISprite;
        [NonSerialized]
        public UISprite BattleTabHighlight_UISprite;
        [NonSerialized]
        public UISprite BattleTabHighlight2_UISprite;
        [NonSerialized]
        public UISprite BattleNotif_UISprite;
        [NonSerialized]
        public UISprite ShopTab_UISprite;
        [NonSerialized]
        public UISprite ShopTabIcon_UISprite;
        [NonSerialized]
        public UISprite ShopNotif_UISprite;
        [NonSerialized]
        public UISprite ShopNewBundleBubble_UISprite;
        [NonSerialized]
        public UISprite HandbookTab_UISprite;
        [NonSerialized]
        public UISprite HandbookIcon_UISprite;
        [NonSerialized]
        public UISprite HandbookNotificationIcon_UISprite;
        [NonSerialized]
        public UITexture CenterStretch_UITexture;
        [NonSerialized]
        public UITextureMover CenterStretch_UITextureMover;
        [NonSerialized]
        public UIWidget TL_UIWidget;
        [NonSerialized]
        public UIWidget BC_UIWidget;
        [NonSerialized]
        public UIWidget BR_UIWidget;
        [NonSerialized]
        public UIWidget BL_UIWidget;
        [NonSerialized]
        public UIWidget C_UIWidget;

		/// <summary>
		/// The guarded block runs once per instance and builds the whole grid. The battle tab
		/// callback after the block is reassigned on every call. Init calls Preload itself when it
		/// has not run yet.
		/// </summary>
		public override void Preload() {
            if(!initialized) {
                UISettings settings = UI.CurrentSettings;                                                     
				
                // The X position is recorded and then zeroed while sizes are converted, so the
                // screen's horizontal placement does not shift the world widths. It is restored
                // once the bounds are built.
                this.transform.Reset();
                float originalWorldInnerScreenSizePosX = this.transform.position.x;
                this.transform.SetX(0);
                var cachedSize = UI.cachedSize;
                // When the settings width exceeds the cached width, the surplus is added to the
                // padding so the screens fill it. Example: width 1200, cached x 1000, padding 40
                // gives padding 240 and a local width of 1240. With cached x 1300 the surplus is
                // negative, so the width is 1340.
                float extraSpace = settings.Width - cachedSize.x;                
				
                float padding = settings.innerScreenPadding;                
                if(extraSpace > 0) {
                    padding += extraSpace;
                }
                finalLocalInnerScreenSize = cachedSize.AddX(padding);

                // The sizes are converted with TransformPoint, treating them as points. This
                // applies the transform's scale and rotation and its Y and Z position, while its X
                // is temporarily zero.
                finalWorldInnerScreenSizeNoPad = this.transform.TransformPoint(cachedSize);
                finalWorldInnerScreenSize = this.transform.TransformPoint(finalLocalInnerScreenSize);
                WidthNoPad = finalWorldInnerScreenSizeNoPad.x;
                HeightNoPad = finalWorldInnerScreenSizeNoPad.y;
                Width = finalWorldInnerScreenSize.x;                 
				
                // Both bounds are centred on the UI camera position. IsVisible tests against the
                // padded one.
                bounds = new Bounds(UI.uiCamera.transform.position, finalWorldInnerScreenSize);
                boundsNoPad = new Bounds(UI.uiCamera.transform.position, finalWorldInnerScreenSizeNoPad);
				
                this.transform.SetX(originalWorldInnerScreenSizePosX);
                // Swipe distance needed to move to the next page, taken from the current UI
                // settings.
                InnerScreenGrid_UICenterOnChild.nextPageThreshold = UI.CurrentSettings.nextPageThreshold;

				mainInnerScreens = new InnerScreenType[] {InnerScreenType.InnerScreenInventory, InnerScreenType.InnerScreenPlayer, InnerScreenType.InnerScreenBattle, InnerScreenType.InnerScreenBook, InnerScreenType.InnerScreenShop};
				innerScreens = new List<UIInnerScreen>();
				innerScreenPrefabs = new Dictionary<InnerScreenType, UIInnerScreen>(new InnerScreensComparer());
				// Load Inner Screens and store the prefabs for later, load the ones that will be part of a grid at start time only
				for (int i = 0; i < 7; i++) {
					InnerScreenType innerScreenType = (InnerScreenType)i;
					string screenName = innerScreenType.ToString();
					string prefabPath = UI.InnerScreensPath + "/" + screenName;                    

					UIInnerScreen prefabInnerScreen = Game.LoadRes<UIInnerScreen>(prefabPath);
                    prefabInnerScreen.index = i;
					innerScreenPrefabs[innerScreenType] = prefabInnerScreen;

					UIInnerScreen innerScreen = null;

					// Grid screens get a container sized to one cell under the grid. Side screens
					// are parented to the inner-screens panel, placed off-screen (mini games
					// below, dungeons above) and deactivated until a slide brings them in.
					if (mainInnerScreens.ContainsValue(innerScreenType)) {
						UnityEngine.Transform container = MakeInnerScreenContainer(screenName, InnerScreenGrid_UIGrid.transform);
						innerScreen = UnityEngine.Object.Instantiate(prefabInnerScreen, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, container);

						innerScreen.transform.Reset();
					} else {
						Vector3 localPos = Vector3.zero;
						if(innerScreenType == InnerScreenType.InnerScreenMiniGames) {
							localPos = localPos.SetY((BOT_SCREEN_SLIDE_POSY));
						} else if(innerScreenType == InnerScreenType.InnerScreenDungeons) {
                            localPos = localPos.SetY((TOP_SCREEN_SLIDE_POSY));
						}

						innerScreen = UnityEngine.Object.Instantiate(prefabInnerScreen, localPos, Quaternion.identity, InnerScreens_UIPanel.transform);
						// The Instantiate overload with a parent takes its position in world
						// space, so the intended local offset is applied again here.
						innerScreen.transform.localPosition = localPos;
						innerScreen.gameObject.SetActive(false);
					}
					
					innerScreen.index = i;
					innerScreen.name = screenName;
					// Each new screen gets a zero-length Tick straight after creation, before the
					// next prefab is loaded.
					innerScreen.Tick(0);
					innerScreens.Add(innerScreen);
				}

                // Each tab button centers its own screen. The shop tab also hides the new-bundle
                // bubble and clears the new flags on bundles.
                HandbookTab_TinyButton.clickCallback = () => { CenterTo(InnerScreenType.InnerScreenBook); };
                CharTab_TinyButton.clickCallback = () => { CenterTo(InnerScreenType.InnerScreenInventory); };
                PlayerTab_TinyButton.clickCallback = () => { CenterTo(InnerScreenType.InnerScreenPlayer); };                
                ShopTab_TinyButton.clickCallback = () => { CenterTo(InnerScreenType.InnerScreenShop); HideNewBundleBubble();
                    Game.localDataInstance.ClearNewFlagsOnBundles();
                };

    			// Subscribed with +=, which is one reason this block must not run twice: handlers
    			// would fire once per subscription.
    			InnerScreenGrid_UICenterOnChild.onCenter += OnCenter;
				InnerScreenGrid_UICenterOnChild.onFinished += OnCenterFinished;
                // The original strength is saved before overriding it, so Init can restore it
                // after the first centering snaps.
                originalSpringStrength = InnerScreenGrid_UICenterOnChild.springStrength;
				InnerScreenGrid_UICenterOnChild.springStrength = INSTANT_SPRING_STRENGTH;
				
                // The panel is one padded screen wide. The drag collider is five screens wide, one
                // per main grid screen, and its size is also stored in the inherited dimentions
                // field.
                InnerScreens_UIPanel.SetRect(0, 0, finalLocalInnerScreenSize.x, InnerScreens_UIPanel.height);
				InnerScreenGrid_BoxCollider2D.size = new Vector2(finalLocalInnerScreenSize.x * 5, InnerScreenGrid_BoxCollider2D.size.y);
                dimentions = InnerScreenGrid_BoxCollider2D.size;

				// One grid cell equals one padded screen width. After Reposition lays out the
				// containers, the grid is disabled until MakeScrollable turns it back on.
				InnerScreenGrid_UIGrid.cellWidth = finalLocalInnerScreenSize.x;				
				InnerScreenGrid_UIGrid.Reposition();
				InnerScreenGrid_UIGrid.enabled = false;

                selectedSprite = (UISprite x) => { x.transform.localPosition = new Vector3(x.transform.localPosition.x, 13f); };
                unSelectedSprite = (UISprite x) => { x.transform.localPosition = new Vector3(x.transform.localPosition.x, 11f); };
                
                // Selected type and default target start equal. The first Init therefore skips its
                // CenterTo call, and OnCenter's first-center step lands on the default screen
                // instead.
                InnerScreenType defaultScreen = DefManager.globalPlayerDataFile.defaultScreen;
                selectedInnerScreenType = defaultScreen;
                innerScreenToDefaultTo = defaultScreen;
                
                // Every main screen gets an entry, so CheckInnerScreensForNewNotifications finds
                // an animation for each of them.
                innerScreenNewNotifications.Add(InnerScreenType.InnerScreenPlayer, PlayerNotif_TinyUIAnim);
				innerScreenNewNotifications.Add(InnerScreenType.InnerScreenBattle, BattleNotif_TinyUIAnim);
				innerScreenNewNotifications.Add(InnerScreenType.InnerScreenInventory, CharNotif_TinyUIAnim);
                innerScreenNewNotifications.Add(InnerScreenType.InnerScreenBook, HandbookNotificationIcon_TinyUIAnim);
                innerScreenNewNotifications.Add(InnerScreenType.InnerScreenShop, ShopNotif_TinyUIAnim);
                // Spawned under the main panel. TransOutCR kills it and Init spawns it again when
                // it is null.
                topInfoBar = CmpTopInfo.Spawn(Main_UIPanel.gameObject);
                

				// From here on, the side-screen slides travel a full cached UI height above or
				// below.
				BOT_SCREEN_SLIDE_POSY = -UI.cachedSize.y;
				TOP_SCREEN_SLIDE_POSY = UI.cachedSize.y;

				playHighlight = new TinySprite();
				playHighlight.Init(BattleTabLBL_UILabel);

				initialized = true;
			}

			// Without the hero chronicle key item, the battle tab skips the battle screen and
			// starts an adventure directly through InnerScreenBattle.TryStartAdventure.
			BattleTab_TinyButton.clickCallback = () => {
				if(PlayerManager.keyItems.HasKeyItem((int)KeyItemDefOf.KeyItemHeroChronicle) == true)  {
					CenterTo(InnerScreenType.InnerScreenBattle);
				} else {
					InnerScreenBattle.TryStartAdventure();
				}
			};
		}

        /// <summary>
        /// Compares against the selected type, which is updated only when the grid finishes
        /// centering on a main screen.
        /// </summary>
        public static bool IsInnerScreenActive(InnerScreenType screenType) {
            return selectedInnerScreenType == screenType;
        }

		/// <summary>
		/// Forwards the new language to all seven inner screens, including inactive side screens.
		/// It needs Preload to have built innerScreens first.
		/// </summary>
		public override void LocalizationChanged(LocalizedLanguage newLanguage) {
            base.LocalizationChanged(newLanguage);
			for (int i = 0; i < innerScreens.Count; i++) {
				UIInnerScreen innerScreen = innerScreens[i];
				innerScreen.LocalizationChanged(newLanguage);
			}
		}

        /// <summary>
        /// After the base anchors are set, the BL, BC and BR widgets and the bottom bar sprite are
        /// shifted by UI.BOTTOM_BAR_OFFSET.
        /// </summary>
        public override void SetTopAndBottomAnchors() {
            base.SetTopAndBottomAnchors();
            OffsetTopAndBottomAnchors(BL_UIWidget, UI.BOTTOM_BAR_OFFSET);
            OffsetTopAndBottomAnchors(BC_UIWidget, UI.BOTTOM_BAR_OFFSET);
            OffsetTopAndBottomAnchors(BR_UIWidget, UI.BOTTOM_BAR_OFFSET);
            OffsetTopAndBottomAnchors(BotBar_UISprite, UI.BOTTOM_BAR_OFFSET);
        }

		/// <summary>
		/// Runs each time the screen is shown. It builds everything through Preload on first use,
		/// then resets per-visit state and starts the startup popup sequence before handing over to
		/// base.Init.
		/// </summary>
		public override void Init() {
            if(!initialized) {
                Preload();
            }
            
            Game.SetGameState(GameState.Idle);
			// Undoes the instant spring set in Preload, so tab changes from now on animate.
			InnerScreenGrid_UICenterOnChild.springStrength = originalSpringStrength;
			Audio.PlayMusic(MusicType.Menu, true, -1);
			// Clearing the selection makes OnCenter treat the next centered screen as new and call
			// its Init.
			selectedInnerScreen = null;

			if (showBlackFadeOut) 
			{
                UI.blackOverlay.FadeOut(0.3f);
                showBlackFadeOut = false;
            }

            // TransOutCR destroys the top bar through CmpTopInfo.Kill, so a returning visit needs
            // a new one.
            if (topInfoBar == null) {
                topInfoBar = CmpTopInfo.Spawn(Main_UIPanel.gameObject);
            }

            // Each grid screen is looked up by its enum value, which relies on innerScreens
            // holding the screens in InnerScreenType order.
            for (int i = 0; i < mainInnerScreens.Length; i++) {
                innerScreens[(int)mainInnerScreens[i]].Init();
            }

            // Centers only when a different target was requested. Example: with Battle selected
            // and the target set to Shop, Init centers Shop and then resets the target to the
            // saved default, so the next visit is not forced to Shop.
            if(selectedInnerScreenType != innerScreenToDefaultTo) {
                CenterTo(innerScreenToDefaultTo);

                InnerScreenType defaultScreen = DefManager.globalPlayerDataFile.defaultScreen;
                if(innerScreenToDefaultTo != defaultScreen) {
                    innerScreenToDefaultTo = defaultScreen;
                }
            }

			BotBar_UISprite.alpha = 1;
			CheckInnerScreensForNewNotifications();
			RefreshUI();

            // About 0.78 opacity (200 of 255).
            eventBodyTransparency = 200f / 255f;

			// Clears the starting flags of the dungeon and mini-game screens on each visit.
			InnerScreenDungeons.startingDungeon = false;
			InnerScreenMiniGames.startingMinigame = false;

            ScreenGame_UIPanel.sortingOrder = -1;

			CheckForValidSkillTree();
			// The popup sequence runs as a coroutine on this component, so it continues across
			// frames after Init returns.
			StartCoroutine(StartupBombardmentCR());
            base.Init();
        }

        /// <summary>
        /// When the current class fails validation, marks it with invalidSkillsFlag and shows an OK
        /// dialog. Confirming the dialog centers the player screen and opens its skills tab. The
        /// callback reaches the screen through the static instance.
        /// </summary>
        public static void CheckForValidSkillTree() {
            CharacterClassInst classInst = PlayerManager.CurrentClassInst;            
            if(!ValidatePlayerClassSkills(classInst)) {
                classInst.invalidSkillsFlag = true;

                var request = new OkRequest();
                request.title = LocalizationManager.GetText("ui_skill_error_reset_title");
                request.body = LocalizationManager.GetText("ui_skill_error_reset_body");
                request.confirmCallBack = () => {
                    instance.CenterTo(InnerScreenType.InnerScreenPlayer);
                    InnerScreenPlayer.instance.SelectTab(InnerScreenPlayer.TabType.Skills);
                };
                UI.ShowConfirmation(request);
            }
        }

        /// <summary>
        /// Returns false at the first skill that breaks any rule. Rule 1: the skill is marked
        /// invalid against its definition or has no node in the class tree. Rule 2: it is levelled
        /// while the class is below the node's required level. Rule 3: a levelled child exists
        /// while this skill is below the child's parentSkillRequiredLevel. Rule 4: its parent node
        /// is missing and the parent is not Root. Rule 5: its granted ability is absent from the
        /// class. An empty skill list returns true.
        /// </summary>
        public static bool ValidatePlayerClassSkills(CharacterClassInst classInst) {
            SkillTreeDef treeDef = DefManager.GetSkillTree(classInst.classDefId);
            List<SkillInst> allSkillInstances = classInst.GetAllSkillInstances();
            
            for(int i = 0; i < allSkillInstances.Count; i++) {
                SkillInst skillInst = allSkillInstances[i];
                SkillTreeNodeDef nodeDef = treeDef.GetNodeDef((int)skillInst.skillDefId);

                // The null test on nodeDef comes before its fields are read, so a skill missing
                // from the tree returns false without touching it. Example: required level 10,
                // skill level 1, class level 8 returns false.
                if(skillInst.validAgainstDef == false || nodeDef == null || 
                (nodeDef.requiredLevel > 0 && skillInst.level > 0 && nodeDef.requiredLevel > classInst.level)) {
                    return false;
                }

                SkillTreeNodeDef[] childSkills = nodeDef.childSkills;
                for(int j = 0; j < childSkills.Length; j++) {
                    SkillInst childSkillInst = classInst.GetSkillInstance((Skill)childSkills[j].skillDefId);
                    // Example: the child needs its parent at level 3, this skill is level 2 and
                    // the child is level 1, so the function returns false. A child that was never
                    // put into the class's skills is skipped.
                    if(childSkillInst != null && (skillInst.level < childSkills[j].parentSkillRequiredLevel && childSkillInst.level > 0)) {
                        return false;
                    }
                }

                SkillTreeNodeDef parentNodeDef = treeDef.GetNodeDef(nodeDef.parentSkillDefId);
                if(nodeDef.parentSkillDefId != (int)SkillDefOf.Root && parentNodeDef == null) {
                    return false;
                }
                
                if(nodeDef.grantAbilityDefId != -1) {
                    AbilityInst abilityInst = classInst.GetAbilityInstance(nodeDef.grantAbilityDefId);
                    if(abilityInst == null) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Steps run in order, and each waits for the previous one through nested coroutine yields.
        /// First come return rewards, only when pending, valid and non-empty. Then news, when there
        /// is any. Finally one starting popup, after which the game leaves its launch sequence.
        /// </summary>
        private IEnumerator StartupBombardmentCR() {                        
            if(PlayerManager.pendingReturnRewardData != null) {
                if(PlayerManager.pendingReturnRewardData.valid && !PlayerManager.pendingReturnRewardData.IsEmpty()) {
                    yield return ShowReturnRewardsCR();
                }
            }

			if (DefManager.NewNews()) {
                yield return ShowNewsCR();
            }

            CheckStartingPopups();
            Game.inStartGameLaunchSequence = false;
		}

        /// <summary>
        /// Shows a speaker dialog and waits for its onEnd callback. It then submits the reward
        /// metric and hands the pending rewards to Game.HandleRewards. Its completion callback
        /// clears the pending data, and the loop polls once per frame until that callback has run.
        /// </summary>
        private IEnumerator ShowReturnRewardsCR() {
            bool dialogDone = false;
            var rewardDialog = new DialogueData();
            rewardDialog.preLocalizedText = LocalizationManager.GetText("ui_return_rewards_dialog");
            rewardDialog.oneShot = true;
            rewardDialog.startDelay = 0.5f;
            rewardDialog.mood = DialogMood.Happy;
            rewardDialog.onEnd = () => {
                dialogDone = true;
            };
            rewardDialog.speaker = Character.Ember;
            UI.ShowDialogPopup(rewardDialog);

            yield return new WaitWhile(() => { return dialogDone == false; });

            bool rewardsFinished = false;

            MetricManager.SubmitRewardsGiven(MetricType.DailyLoginChestGiven, PlayerManager.pendingReturnRewardData);

            Game.HandleRewards(PlayerManager.pendingReturnRewardData, null, null, () => {
                PlayerManager.pendingReturnRewardData = null;
                rewardsFinished = true;
            }, null, false);

            while(rewardsFinished == false) {
                yield return null;
            }
        }

        /// <summary>
        /// Opens the news popup and polls once per frame until the popup's static onClose callback
        /// runs.
        /// </summary>
        private IEnumerator ShowNewsCR() {
            bool rewardsFinished = false;
            UI.ShowPopup(UISubType.PopupNews);
            PopupNews.onClose = () => {
                rewardsFinished = true;
            };

            while(rewardsFinished == false) {
                yield return null;
            }
        }

		/// <summary>
		/// Picks at most one popup, in priority order. First the IAP promo: player owns the hero
		/// chronicle, has not seen the promo and is below class level 20. Then the naming popup:
		/// owns the chronicle, has no display name and never closed that popup. Then a new shop
		/// bundle. Then rate-us: not declined, not postponed, and more than 300 seconds since level
		/// load. Otherwise it falls through to tips.
		/// </summary>
		void CheckStartingPopups() {
            IAPShopBundleDef newBundle = null;
            bool haveNewBundle = Game.localDataInstance.HasNewBundle(out newBundle);
            if(PlayerManager.keyItems.HasKeyItem((int)KeyItemDefOf.KeyItemHeroChronicle) && !Game.localDataInstance.shownIAPPromo && PlayerManager.CurrentClassInst.level < 20) {
                AdManager.ShowUnityIAPPromo();
            } else if(PlayerManager.keyItems.HasKeyItem((int)KeyItemDefOf.KeyItemHeroChronicle) && PlayerManager.DisplayNameIsEmptyOrNull() && !Game.localDataInstance.closedNamePopup) {
                Game.Run(ShowNamingPopupCR());
            } else if (haveNewBundle) {
                //C : this is going to interfere with showing other popups, but alot of bundles don't show up on app open, so we need to display what popup should show instead.
                CheckForNewIAPShopBundles();
            } else if(Game.localDataInstance.neverRateUs == false && Game.localDataInstance.laterSet == false && Time.timeSinceLevelLoad > TIME_SANITY_CHECK) {
                UI.ShowPopup(UISubType.PopupRateUs);
            } else {
				Game.Run(CheckTipsCR());
			}
		}
        /// <summary>
        /// Waits for the speaker dialog to finish before opening the name entry popup.
        /// </summary>
        private static IEnumerator ShowNamingPopupCR() {
            yield return UI.ShowDialogPopupCR(Character.Ember, Game.TEXTNS("player_name_body"));
            UI.ShowPopup(UISubType.PopupGuildMemberNameEntry);
        }

		/// <summary>
		/// Makes a second CheckTipsCR do nothing while the first one is still waiting for the UI to
		/// clear.
		/// </summary>
		static bool isCheckingTips;
        /// <summary>
        /// Waits for the UI queues to drain and for sub-screens and popups to close, so tips are
        /// checked only once nothing else is showing.
        /// </summary>
        private static IEnumerator CheckTipsCR() {    
			if(isCheckingTips == false) {
                isCheckingTips = true;
				yield return Game.Run(UI.WaitUntilQueuesAreClear());
                yield return Game.Run(UI.WaitUntilSubAndPopAreClosed());
                CheckTipsNow();
                isCheckingTips = false;
			}
		}

		/// <summary>
		/// Runs a series of independent tip checks, and each one passes its tip and optional
		/// context to TipManager.Check. Most are skipped once the tip has been seen. Within a loop,
		/// only the first matching item is used.
		/// </summary>
		static void CheckTipsNow() {
			// Gear details need class level 5 or more and an uncommon-or-better piece of gear that
			// the current class can equip.
			if (!TipManager.HasSeenTip(TipType.GearDetails)) {
				var classInst = PlayerManager.CurrentClassInst;
				if (classInst.level >= 5) {
					var gear = PlayerManager.GetAllGear();
					for (int i = 0; i < gear.Count; i++) {
						var gearInst = gear[i];
						if (gearInst.rarity >= GearRarity.Uncommon) {
							string reason = string.Empty;
							bool canEquip = gearInst.CanEquip(PlayerManager.CurrentClassInst, out reason);
							if (canEquip == true) {
								TipManager.Check(TipType.GearDetails, context: gearInst);
								break;
							}
						}
					}
				}
			}
			
			// Uses the first equipped item that can be upgraded and whose upgrade gold cost the
			// player's gold covers.
			if (!TipManager.HasSeenTip(TipType.GearUpgrading)) {
				var equippedGear = PlayerManager.CurrentClassInst.GetEquippedGear();
				for (int i = 0; i < equippedGear.Count; i++) {
					var gearInst = equippedGear[i];
					int goldCost = gearInst.GetUpgradeGoldCost();
					if (gearInst.CanUpgrade() && PlayerManager.Gold >= goldCost) {
						TipManager.Check(TipType.GearUpgrading, context: gearInst);
						break;
					}
				}
			}

            // The lighter upgrade tip is considered only after the main upgrade tip has been seen,
            // using the same affordability test.
            if(!TipManager.HasSeenTip(TipType.GearUpgradingLight)) {
                if(TipManager.HasSeenTip(TipType.GearUpgrading)) {
                    var equippedGear = PlayerManager.CurrentClassInst.GetEquippedGear();
				    for (int i = 0; i < equippedGear.Count; i++) {
					    var gearInst = equippedGear[i];
					    int goldCost = gearInst.GetUpgradeGoldCost();
					    if (gearInst.CanUpgrade() && PlayerManager.Gold >= goldCost) {
						    TipManager.Check(TipType.GearUpgradingLight, context: gearInst);
						    break;
					    }
				    }
                }
            }

			// Needs class level 6 or more. A skill counts as levelled when its level is above
			// zero, unless its node costs no skill points and its required level is already met.
			// Example: a node with 0 points and required level 5, class level 6, skill level 1
			// does not count. The tip is checked only if no skill counts.
			if (!TipManager.HasSeenTip(TipType.SkillPointsInfo)) {
				var classInst = PlayerManager.CurrentClassInst;
				if (classInst.level >= 6) {
					SkillTreeDef skillTreeDef = DefManager.GetSkillTree(classInst.classDefId);
					bool hasAnySkillLeveled = false;
					var skills = classInst.GetAllSkillInstances();
					for (int i = 0; i < skills.Count; i++) {
						var skillInst = skills[i];
						var nodeDef = skillTreeDef.GetNodeDef((int)skillInst.skillDefId);
						bool hasNoPointsWorthOfLevels = nodeDef.totalSkillPoints == 0 && nodeDef.requiredLevel <= classInst.level;
						if (skillInst.level > 0 && hasNoPointsWorthOfLevels == false) {
							hasAnySkillLeveled = true;
							break;
						}
					}
					if (hasAnySkillLeveled == false) {
						TipManager.Check(TipType.SkillPointsInfo);
					}
				}
			}
			
			// No seen-check here, so this passes through TipManager.Check on every run once the
			// class reaches level 10.
			if (PlayerManager.CurrentClassInst.level >= 10) {
				TipManager.Check(TipType.AttributesInfo);
			}

			// Uses the first class instance still flagged as new.
			if (!TipManager.HasSeenTip(TipType.ClassesInfo)) {
				var classes = PlayerManager.GetAllClassInstances();
				for (int i = 0; i < classes.Count; i++) {
					var classInst = classes[i];
					if (classInst.isNew) {
						TipManager.Check(TipType.ClassesInfo, context: classInst);
						break;
					}
				}
			}
			
			// Needs class level 4 or more and an existing shop screen instance to ask whether the
			// free chest is ready.
			if (!TipManager.HasSeenTip(TipType.FreeChestReady)) {
				var classInst = PlayerManager.CurrentClassInst;
				if (classInst.level >= 4 && InnerScreenShop.instance) {
					bool isChestReady = InnerScreenShop.instance.IsFreeChestReady();
					if (isChestReady == true) {
						TipManager.Check(TipType.FreeChestReady);
					}
				}
			}
			
			// Also checked without a seen-check, whenever gold is maxed and the town is unlocked.
			if (PlayerManager.IsGoldMaxed() && PlayerManager.IsDashTownUnlocked()) {
				TipManager.Check(TipType.MaxGold);
			}
			
			// For the first equipped tool, compares the next upgrade cost against gems when the
			// currency is Gem and against gold otherwise. The tool must also be below the maximum
			// tool level.
			if (!TipManager.HasSeenTip(TipType.ToolUpgrading)) {
				var tools = PlayerManager.GetAllTools();
				for (int i = 0; i < tools.Count; i++) {
					var toolInst = tools[i];
					if (toolInst.IsEquipped(PlayerManager.CurrentClassInst)) {
						var upgrade = toolInst.ToolDef.upgradeData;
						var cost = CurrencyType.None;
						int value = 0;
						upgrade.GetCurrencyAndCost(toolInst.level, out cost, out value);
						bool canPlayerAfford = cost == CurrencyType.Gem ? PlayerManager.Gems >= value : PlayerManager.Gold >= value;
						bool isMaxed = toolInst.level >= DefManager.toolDataFile.maxToolLevel;
						if (canPlayerAfford && !isMaxed) {
							TipManager.Check(TipType.ToolUpgrading, context: toolInst);
							break;
						}
					}
				}
			}

			// Needs class level 6 or more. Looks for an equipped ability below the maximum ability
			// level whose next upgrade, priced in gems or gold, the player can afford.
			if (!TipManager.HasSeenTip(TipType.AbilityUpgrading)) {
				var classInst = PlayerManager.CurrentClassInst;
				if (classInst.level >= 6) {
					var availableAbilities = classInst.GetAllAbilityInventoryItems();
					for (int i = 0; i < availableAbilities.Count; i++) {
						var availableAbility = availableAbilities[i];
						var abilityInst = classInst.GetAbilityInstance(availableAbility.def.id);
						if (abilityInst != null && availableAbility.IsEquipped(classInst) && abilityInst.level < DefManager.abilityDataFile.maxAbilityLevel) {
							var upgrade = availableAbility.availableAbility.upgradeData;
							var cost = CurrencyType.None;
							int value = 0;
							upgrade.GetCurrencyAndCost(abilityInst.level, out cost, out value);
							bool canPlayerAfford = cost == CurrencyType.Gem ? PlayerManager.Gems >= value : PlayerManager.Gold >= value;
							if (canPlayerAfford) {
								TipManager.Check(TipType.AbilityUpgrading, context: abilityInst);
								break;
							}
						}
					}
				}
			}
			
			// Checked only when the inventory screen instance exists; it uses the first
			// achievement ready to collect.
			if (!TipManager.HasSeenTip(TipType.AchievementReady)) {
				if (InnerScreenInventory.instance != null) {
					PlayerAchievementInst achievementInst;
					if (PlayerManager.playerAchievements.AreAnyAchievementsReadyToCollect(out achievementInst) == true) {
						TipManager.Check(TipType.AchievementReady, context: achievementInst);
					}
				}
			}
		}

        /// <summary>
        /// Creates an empty object named after the screen with a Container suffix, parents and
        /// resets it, and sizes a UIWidget to one padded screen (fractions truncated to int).
        /// OnCenter relies on that suffix to step into the screen inside. Call it only after
        /// finalLocalInnerScreenSize has been computed.
        /// </summary>
        public UnityEngine.Transform MakeInnerScreenContainer(string prefabName, UnityEngine.Transform containerParent) {
			UnityEngine.Transform container = new GameObject(prefabName + "Container").transform;
			container.SetParent(containerParent);
            container.Reset();
			UIWidget widget = container.gameObject.AddComponent<UIWidget>();
			widget.SetDimensions((int)finalLocalInnerScreenSize.x, (int)finalLocalInnerScreenSize.y);
            return container;
		}

		/// <summary>
		/// The empty override keeps the base implementation from running for this screen.
		/// </summary>
		public override void SetAlternateSortOrder() {}

        /// <summary>
        /// The IAP shortcut banner on the top bar shows only for the shop. When the top bar has
        /// been killed, nothing happens.
        /// </summary>
        private void RefreshIAPShortcutBarVisibility(InnerScreenType toCheck) {
            if(topInfoBar != null) {
                if(toCheck == InnerScreenType.InnerScreenShop) {
                    topInfoBar.ShowIAPShortcutBanner();
                } else {
                    topInfoBar.HideIAPShortcutBanner();
                }
            }
        }

		public void OnCenterFinished() {}

		/// <summary>
		/// Called by UICenterOnChild each time the grid centers an object. A null object is
		/// ignored. Containers are unwrapped to their first child, the inner screen itself. The
		/// five tab checks must run before the selected screen is looked up, because they set
		/// selectedInnerScreenType. If no main screen matches, the previous type stays selected.
		/// </summary>
		public void OnCenter(GameObject centeredObj) {
			if (centeredObj == null) {
				return;
			}

			if (centeredObj.transform.name.Contains("Container")) {
				centeredObj = centeredObj.GetFirstChild();
				if (centeredObj == null) {
					return;
				}
			}

            Audio.PlaySound(SoundFXType.UiSwipeHorizontal);
            
			if (centeredObj.activeInHierarchy == false) {
				centeredObj.gameObject.SetActive(true);
			}            

            isBookTab = IsCenteredTab(centeredObj, InnerScreenType.InnerScreenBook, HandbookTab_TinyButton);
			isInvTab = IsCenteredTab(centeredObj, InnerScreenType.InnerScreenInventory, CharTab_TinyButton);
			isBattleTab = IsCenteredTab(centeredObj, InnerScreenType.InnerScreenBattle, null);
			isPlayerTab = IsCenteredTab(centeredObj, InnerScreenType.InnerScreenPlayer, PlayerTab_TinyButton);
			isShopTab = IsCenteredTab(centeredObj, InnerScreenType.InnerScreenShop, ShopTab_TinyButton);

            // Init runs only when the selected screen actually changed, or after Init cleared the
            // selection.
            var prevInnerScreen = selectedInnerScreen;
			selectedInnerScreen = innerScreens[(int)selectedInnerScreenType];
            if(prevInnerScreen != selectedInnerScreen) {
                selectedInnerScreen.Init();
            }

			// Pops the battle tab highlight and label, flashes the play highlight and sparkles the
			// highlight sprite.
			if (isBattleTab) {
                BattleTabHighlight_T.Pop(0.2f, 0.2f);
				BattleTabLBL_T.Pop(0.2f, 0.2f);
				playHighlight.Highlight(Game.def.playClickHighlight);
				BattleTabHighlight_UISprite.Sparkle(2, 5, 0.05f);
            }

            RefreshIAPShortcutBarVisibility(selectedInnerScreenType);
            // Happens once per instance: the first centering is followed by another centering on
            // the player's saved default screen.
            if(!initialCenterFinished) {
                initialCenterFinished = true;
                InnerScreenType defaultScreen = DefManager.globalPlayerDataFile.defaultScreen;
                UIInnerScreen innerScreen = innerScreens[(int)defaultScreen];
                UnityEngine.Transform defaultScreenTransform = innerScreen.cachedTransform;
                InnerScreenGrid_UICenterOnChild.CenterOn(defaultScreenTransform);
            }
		}

		/// <summary>
		/// A tab is active when the centered object is that screen's own transform. The battle tab
		/// passes no button, so its look is not changed through Select.
		/// </summary>
		private bool IsCenteredTab(GameObject selectedObj, InnerScreenType type, TinyButton button) {
			bool isTabActive = selectedObj.transform == innerScreens[(int)type].transform;
			if (isTabActive) {
				selectedInnerScreenType = type;
			}
			if (button != null) {
				button.Select(isTabActive, selectedSprite, unSelectedSprite);
			}
			return isTabActive;
		}

        private void CenteredTo(UIInnerScreen prevInnerScreen) {}

		/// <summary>
		/// Intersects against the padded bounds computed in Preload, so content inside the padding
		/// counts as visible.
		/// </summary>
		public static bool IsVisible(Bounds other) {
		    return bounds.Intersects(other);
		}

		/// <summary>
		/// Ignored during a side-screen transition. Pressing battle again while it is selected
		/// slides any side screen away. Leaving battle fades any side screen out instead. Both do
		/// nothing when no side screen is active. The grid is then centered on the requested
		/// screen's transform.
		/// </summary>
		public void CenterTo(InnerScreenType innerScreen) {
            if(inSideScreenTransition) {
                return;
            }

            RefreshIAPShortcutBarVisibility(innerScreen);
            EnableReturnButton(false);
            
            if(selectedInnerScreenType == InnerScreenType.InnerScreenBattle && innerScreen == InnerScreenType.InnerScreenBattle) {
                RecenterBattle();
            } else if(selectedInnerScreenType == InnerScreenType.InnerScreenBattle) {
                FadeSideScreenBattle();
            }

			InnerScreenGrid_UICenterOnChild.CenterOn(innerScreens[(int)innerScreen].transform);
		}

        /// <summary>
        /// The return button and the character tab replace each other. Each pops only when it newly
        /// appears. Example: enabling the return button when it was hidden pops it, and disabling
        /// it when it was shown pops the character tab.
        /// </summary>
        public void EnableReturnButton(bool enable) {
            bool wasActive = ReturnButton_T.IsActive();
            ReturnButton_T.SetActive(enable);
            if(enable && !wasActive) {
                ReturnButton_T.Pop(0.1f, 0.1f);
            }

            CharTab_T.SetActive(!enable);
            if(!enable && wasActive) {
                CharTab_T.Pop(0.1f, 0.1f);
            }
        }

		/// <summary>
		/// Ticks all seven inner screens, active or not. Escape, with focus and no transition
		/// running, returns to the default screen, or on the default screen asks to quit the
		/// application.
		/// </summary>
		public override void Tick(float dt) {
            base.Tick(dt);
			for (int i = 0; i < innerScreens.Count; i++) {
				innerScreens[i].Tick(dt);
			}

			bool escapeKey = Input.GetKeyDown(KeyCode.Escape);
			if (hasFocus && escapeKey && !inSideScreenTransition && !inTransition) {
				InnerScreenType defaultScreen = DefManager.globalPlayerDataFile.defaultScreen;
				if (selectedInnerScreenType != defaultScreen) {
					CenterTo(defaultScreen);
				} else {
				    UI.ShowConfirmation(new ConfirmRequest() {title = Game.TEXT("ui_close_title"), body = Game.TEXT("ui_close_body"), confirmCallBack = Application.Quit});
				}
			}
		}

		public void RefreshUI() {
			CmpTopInfo.RefreshAll();
		}

		public void CheckForNewNotifications() {
			CheckInnerScreensForNewNotifications();
		}

        /// <summary>
        /// Limits the new-bundle check to once per visit; TransOutCR clears it.
        /// </summary>
        bool checkedForNewBundles;
		/// <summary>
		/// Refreshes the shop's bundles and asks again whether one is new. The bundle popup is
		/// shown and local data saved only when a bundle exists, Unity services are initialized and
		/// this screen is active. The bubble follows the result and stays hidden when no shop
		/// instance exists.
		/// </summary>
		private void CheckForNewIAPShopBundles() {
            if(checkedForNewBundles == false) {
                checkedForNewBundles = true;
                var haveNewBundle = false;
                if(InnerScreenShop.instance != null) {
                    InnerScreenShop.instance.RefreshBundles();
                    IAPShopBundleDef newBundle = null;
                    haveNewBundle = Game.localDataInstance.HasNewBundle(out newBundle);
                    if(newBundle != null && UnityServices.IsInitialized() && UI.activeScreen != null && UI.activeScreen.subType == UISubType.ScreenGame) {
                        UI.ShowNewBundlePopup(newBundle);
                        Game.SaveLocalDataToDisk();
                    }
                }
                ShopNewBundleContainer_T.gameObject.SetActive(haveNewBundle);
            }
		}

        public void HideNewBundleBubble() {
            ShopNewBundleContainer_T.gameObject.SetActive(false);
        }

		/// <summary>
		/// Each main screen reports its own new-content state. Its tab animation plays the
		/// new-notification animation when there is new content, and its object is deactivated
		/// otherwise.
		/// </summary>
		private void CheckInnerScreensForNewNotifications() {
			for (int i = 0; i < mainInnerScreens.Length; i++) {
				InnerScreenType screenType = mainInnerScreens[i];
				UIInnerScreen innerScreen = innerScreens[(int)screenType];
				bool hasNew = innerScreen.CheckForNewNotifications();
				TinyUIAnim anim = null;
				if (innerScreenNewNotifications.TryGetValue(screenType, out anim)) {
					if (hasNew) {
						anim.PlayAnimation(UIAnimationType.NewNotification);
					} else {
						anim.gameObject.SetActive(false);
					}
				}
			}
		}

        public override bool SceneCanBeClicked() {
            return false;
        }

        /// <summary>
        /// The transition in only waits one frame.
        /// </summary>
        public override IEnumerator TransInCR() {
            yield return null;
        }

        /// <summary>
        /// When a side screen is showing, the battle screen is slid back first and awaited. Then
        /// the top bar is destroyed and the bundle check is re-armed for the next visit.
        /// </summary>
        public override IEnumerator TransOutCR() {
            if(activeSideScreen == ActiveSideScreen.Dungeons || activeSideScreen == ActiveSideScreen.MiniGames) {
                yield return RecenterBattle();
            }

            CmpTopInfo.Kill(ref topInfoBar);
            checkedForNewBundles = false;
        }

		public static void ShowIAPShop() {
			instance.CenterTo(InnerScreenType.InnerScreenShop);
		}

		/// <summary>
		/// Starts only when no slide is running and no side screen is already active.
		/// </summary>
		public static void ShowDungeons() {
		    if (!inTransition && activeSideScreen == ActiveSideScreen.None) {
                instance.StartCoroutine(ShowDungeonsCR());
            }
		}

		public static void ShowMiniGames() {
		    if (!inTransition && activeSideScreen == ActiveSideScreen.None) {
                instance.StartCoroutine(ShowMiniGamesCR());
            }
		}

		/// <summary>
		/// Slides the screen at index 0 back to the centre, and only when a side screen is showing
		/// and no slide runs.
		/// </summary>
		public static void RecenterInventory() {
            if (!inTransition && activeSideScreen != ActiveSideScreen.None) {
                instance.StartCoroutine(RecenterInnerScreenCR(innerScreens[0]));
            }
		}

		/// <summary>
		/// Returns the started coroutine so TransOutCR can wait on it, or null when there is
		/// nothing to slide back.
		/// </summary>
		public static Coroutine RecenterBattle() {
            if (!inTransition && activeSideScreen != ActiveSideScreen.None) {
                return instance.StartCoroutine(RecenterInnerScreenCR(innerScreens[2]));
            }
            return null;
		}

        /// <summary>
        /// Activates the screen to bring back and works out where the side screen leaves to:
        /// dungeons exit downward, mini games upward. activeSideScreen is cleared before the slide
        /// starts. Both moves share one duration, so waiting on the side screen's move covers both.
        /// Afterwards the side screen is deactivated and swiping re-enabled.
        /// </summary>
        private static IEnumerator RecenterInnerScreenCR(UIInnerScreen screenToCenter) {            
			screenToCenter.gameObject.SetActive(true);

            UIInnerScreen screenOther = innerScreens[(int)activeSideScreen];
            Vector3 gotToPos = Vector3.zero;            
            if(activeSideScreen == ActiveSideScreen.Dungeons) {
                gotToPos = screenOther.transform.localPosition.SetY(BOT_SCREEN_SLIDE_POSY);
            } else if(activeSideScreen == ActiveSideScreen.MiniGames) {
                gotToPos = screenOther.transform.localPosition.SetY(TOP_SCREEN_SLIDE_POSY);
            }
            activeSideScreen = ActiveSideScreen.None;

			inTransition = true;
            screenToCenter.Init();
			// C : yield won't actually work here in one statement since SetActive() gets called straight away, so need to start a separate CR
			instance.StartCoroutine(Coroutines.Move(screenToCenter.transform, screenToCenter.transform.localPosition, screenToCenter.transform.localPosition.SetY(0), innerSideScreenTransTime, UI.curves.sideScreenSlide));
            yield return Coroutines.Move(screenOther.transform, screenOther.transform.localPosition, gotToPos, innerSideScreenTransTime, UI.curves.sideScreenSlide);
            screenOther.gameObject.SetActive(false);
			inTransition = false;
			MakeScrollable(true);
		}

		/// <summary>
		/// Instant alternative to RecenterBattle, used by CenterTo when the player leaves the
		/// battle tab while a side screen is showing.
		/// </summary>
		public static void FadeSideScreenBattle() {
		    if (activeSideScreen != ActiveSideScreen.None) {
				instance.StartCoroutine(FadeOutSideScreen(innerScreens[2]));
            }
		}

		/// <summary>
		/// Fades the side screen's main widget from 1 to 0 over 0.2 seconds, then snaps the battle
		/// screen to Y 0 and re-enables swiping. The side screen stays active at zero alpha;
		/// SideScreenTransitionCR sets its alpha back to 1 the next time it is shown.
		/// </summary>
		private static IEnumerator FadeOutSideScreen(UIInnerScreen screenToCenter) {
			inSideScreenTransition = true;			
			UIInnerScreen screenOther = innerScreens[(int)activeSideScreen];						
			yield return Coroutines.Fade(screenOther.main, 1, 0, innerSideScreenFadeTime);
			activeSideScreen = ActiveSideScreen.None;

			screenToCenter.transform.localPosition = screenToCenter.transform.localPosition.SetY(0);
			screenToCenter.gameObject.SetActive(true);
			MakeScrollable(true);
			inSideScreenTransition = false;
		}			

		/// <summary>
		/// Battle slides up out of view while the dungeon screen rises from below to the centre.
		/// </summary>
		private static IEnumerator ShowDungeonsCR() {            
			UIInnerScreen screenBattle = innerScreens[2];
			yield return SideScreenTransitionCR(screenBattle, ActiveSideScreen.Dungeons, TOP_SCREEN_SLIDE_POSY, BOT_SCREEN_SLIDE_POSY);
		}

		/// <summary>
		/// Mirror of ShowDungeonsCR: battle slides down while the mini-game screen drops in from
		/// above.
		/// </summary>
		private static IEnumerator ShowMiniGamesCR() {
			UIInnerScreen screenBattle = innerScreens[2];
			yield return SideScreenTransitionCR(screenBattle, ActiveSideScreen.MiniGames, BOT_SCREEN_SLIDE_POSY, TOP_SCREEN_SLIDE_POSY);
		}

		/// <summary>
		/// activeSideScreen is set before the side screen is looked up, because its value is the
		/// index. Swiping is disabled first and stays off after this finishes, until a recenter or
		/// fade turns it back on. The main screen's move runs separately; waiting on the side
		/// screen's equal-length move covers both. Then the main screen is deactivated and both
		/// flags cleared.
		/// </summary>
		private static IEnumerator SideScreenTransitionCR(UIInnerScreen mainInnerScreen, ActiveSideScreen newActiveSideScreen, float mainToY, float sideFromY) {
            inSideScreenTransition = true;
			MakeScrollable(false);

			activeSideScreen = newActiveSideScreen;
			UIInnerScreen sideScreen = innerScreens[(int)activeSideScreen];
			inTransition = true;
			sideScreen.gameObject.SetActive(true);
			sideScreen.Init();

            sideScreen.SetAlpha(1);
			instance.StartCoroutine(
                Coroutines.Move(
                    mainInnerScreen.transform, 
                    mainInnerScreen.transform.localPosition, 
                    mainInnerScreen.transform.localPosition.SetY(mainToY), 
                    innerSideScreenTransTime, 
                    UI.curves.sideScreenSlide
                )
            );
			yield return Coroutines.Move(
                sideScreen.transform, 
                sideScreen.transform.localPosition.SetY(sideFromY), 
                sideScreen.transform.localPosition.SetY(0), 
                innerSideScreenTransTime, 
                UI.curves.sideScreenSlide
            );

            
			mainInnerScreen.gameObject.SetActive(false);
			inTransition = false;
            inSideScreenTransition = false;
		}

		/// <summary>
		/// Turns the grid layout and scroll view on or off together through the static instance.
		/// </summary>
		public static void MakeScrollable(bool active) {
			ScreenGame.instance.InnerScreenGrid_UIGrid.enabled = active;
			ScreenGame.instance.InnerScreens_UIScrollView.enabled = active;
		}

		/// <summary>
		/// Draws the padded and unpadded bounds as wire boxes in the editor scene view.
		/// </summary>
		void OnDrawGizmos() {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(bounds.center, bounds.size);
            Gizmos.DrawWireCube(boundsNoPad.center, boundsNoPad.size);
		}
    }
}
