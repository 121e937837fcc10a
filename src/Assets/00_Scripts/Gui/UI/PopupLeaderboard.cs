/*
 * Shows a leaderboard popup with Overall and Weekly tabs for the leaderboard type and definition
 * id given in a UIShowLeaderboardRequest. SetContent saves and overrides the display cameras'
 * orthographic sizes, stores the type and id, and selects the Overall tab. Each tab change goes
 * through SetSelectedTimeframe to LoadLeaderboard. LoadLeaderboard either reuses cached data
 * updated within five minutes, or shows a spinner and asks the server, and
 * OnGetLeaderboardCallback caches the reply. ShowLeaderboardData rebuilds the scrolling rows and
 * the player's own row. TransOutCR puts the saved camera sizes back and resumes play if the game
 * is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL {
	/// <summary>
	/// Awake must run before SetContent, because it creates the cache, the entry list, the spacer
	/// and the camera-size array that the later paths use.
	/// </summary>
	public class PopupLeaderboard : UIBase {
		/// <summary>
		/// Height of the invisible widget placed after the last row. Awake sizes the spacer widget
		/// 1 by this value, and ShowLeaderboardData offsets the spacer by the same amount.
		/// </summary>
		private const int SPACER_HEIGHT = 10;
		/// <summary>
		/// Orthographic size forced on every display camera while the popup is open. The earlier
		/// sizes are kept in previousDisplayCameraSize.
		/// </summary>
		private const float DISPLAY_CAMERA_OTHRO_SIZE = 1f;
		/// <summary>
		/// Cached data is reused only while its server update time is at most this many minutes
		/// old. LoadLeaderboard uses a strict greater-than, so data exactly 5 minutes old still
		/// comes from the cache.
		/// </summary>
		private const int CACHE_TIME_MINUTES = 5;

		/// <summary>
		/// The fields from here to BGDim_UISprite are not serialized by Unity. Awake fills each of
		/// them by name from the child components.
		/// </summary>
		[NonSerialized] public BoxCollider2D Close_BoxCollider2D;
		[NonSerialized] public BoxCollider2D TabOverall_BoxCollider2D;
		[NonSerialized] public BoxCollider2D TabWeekly_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ScrollBar_FG_BoxCollider2D;
		[NonSerialized] public PopupLeaderboard PopupLeaderboard_PopupLeaderboard;
		[NonSerialized] public TinyButton Close_TinyButton;
		[NonSerialized] public TinyButton TabOverall_TinyButton;
		[NonSerialized] public TinyButton TabWeekly_TinyButton;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public TinyLabel TopLabel_TinyLabel;
		[NonSerialized] public TinyLabel YourRank_TinyLabel;
		[NonSerialized] public TinyLabel YourName_TinyLabel;
		[NonSerialized] public TinyLabel YourScore_TinyLabel;
		[NonSerialized] public TinyLabel RequiresRenownedStone_TinyLabel;
		[NonSerialized] public TinyLabel RefreshTime_TinyLabel;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized] public Transform PopupLeaderboard_T;
		[NonSerialized] public Transform Container_T;
		[NonSerialized] public Transform Banner_T;
		[NonSerialized] public Transform Name_T;
		[NonSerialized] public Transform Close_T;
		[NonSerialized] public Transform TabGrid_T;
		[NonSerialized] public Transform TabOverall_T;
		[NonSerialized] public Transform TabOverallIcon_T;
		[NonSerialized] public Transform TabWeekly_T;
		[NonSerialized] public Transform TabWeeklyIcon_T;
		[NonSerialized] public Transform TopContainer_T;
		[NonSerialized] public Transform TopContainerBg_T;
		[NonSerialized] public Transform TopContainerFrame_T;
		[NonSerialized] public Transform TopDecorLeft_T;
		[NonSerialized] public Transform TopDecorRight_T;
		[NonSerialized] public Transform TopContainerContent_T;
		[NonSerialized] public Transform TopLabel_T;
		[NonSerialized] public Transform YourInfoContainer_T;
		[NonSerialized] public Transform YourRank_T;
		[NonSerialized] public Transform YourRankArrow_T;
		[NonSerialized] public Transform YourClassIcon_T;
		[NonSerialized] public Transform YourName_T;
		[NonSerialized] public Transform YourScore_T;
		[NonSerialized] public Transform RequiresRenownedStone_T;
		[NonSerialized] public Transform ListContainer_T;
		[NonSerialized] public Transform ListBg_T;
		[NonSerialized] public Transform ScrollBar_T;
		[NonSerialized] public Transform ScrollFrameFadeTop_T;
		[NonSerialized] public Transform ScrollFrameFadeBottom_T;
		[NonSerialized] public Transform ScrollBar_BG_T;
		[NonSerialized] public Transform ScrollBar_FG_T;
		[NonSerialized] public Transform TabBg_T;
		[NonSerialized] public Transform RefreshTime_T;
		[NonSerialized] public Transform Scroll_T;
		[NonSerialized] public Transform Spinner_T;
		[NonSerialized] public Transform BGDim_T;
		[NonSerialized] public TweenPosition YourRankArrow_TweenPosition;
		[NonSerialized] public UIDragScrollView TabOverall_UIDragScrollView;
		[NonSerialized] public UIDragScrollView TabWeekly_UIDragScrollView;
		[NonSerialized] public UIGrid TabGrid_UIGrid;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UILabel TopLabel_UILabel;
		[NonSerialized] public UILabel YourRank_UILabel;
		[NonSerialized] public UILabel YourName_UILabel;
		[NonSerialized] public UILabel YourScore_UILabel;
		[NonSerialized] public UILabel RequiresRenownedStone_UILabel;
		[NonSerialized] public UILabel RefreshTime_UILabel;
		[NonSerialized] public UIPanel PopupLeaderboard_UIPanel;
		[NonSerialized] public UIPanel ScrollBar_UIPanel;
		[NonSerialized] public UIPanel Scroll_UIPanel;
		[NonSerialized] public UIScrollBar ScrollBar_UIScrollBar;
		[NonSerialized] public UIScrollView Scroll_UIScrollView;
		[NonSerialized] public UISprite Banner_UISprite;
		[NonSerialized] public UISprite Close_UISprite;
		[NonSerialized] public UISprite TabOverall_UISprite;
		[NonSerialized] public UISprite TabOverallIcon_UISprite;
		[NonSerialized] public UISprite TabWeekly_UISprite;
		[NonSerialized] public UISprite TabWeeklyIcon_UISprite;
		[NonSerialized] public UISprite TopContainerBg_UISprite;
		[NonSerialized] public UISprite TopContainerFrame_UISprite;
		[NonSerialized] public UISprite TopDecorLeft_UISprite;
		[NonSerialized] public UISprite TopDecorRight_UISprite;
		[NonSerialized] public UISprite YourRankArrow_UISprite;
		[NonSerialized] public UISprite YourClassIcon_UISprite;
		[NonSerialized] public UISprite ListBg_UISprite;
		[NonSerialized] public UISprite ScrollFrameFadeTop_UISprite;
		[NonSerialized] public UISprite ScrollFrameFadeBottom_UISprite;
		[NonSerialized] public UISprite ScrollBar_BG_UISprite;
		[NonSerialized] public UISprite ScrollBar_FG_UISprite;
		[NonSerialized] public UISprite TabBg_UISprite;
		[NonSerialized] public UISprite Spinner_UISprite;
		[NonSerialized] public UISprite BGDim_UISprite;
		/// <summary>
		/// Holds one saved size per entry in Game.displayCameras, with the same indexing.
		/// SetContent writes it and TransOutCR reads it back, so the camera array must keep its
		/// length while the popup is open.
		/// </summary>
		private float[] previousDisplayCameraSize;
		/// <summary>
		/// Cache of server replies keyed by GetLeaderboardCacheKey. It lives as long as this
		/// component, so switching tabs back and forth within five minutes does not call the server
		/// again.
		/// </summary>
		private Dictionary<string, LeaderboardData> _allLeaderboardData;
		/// <summary>
		/// The tab currently shown. SetContent resets it to None so that its first
		/// SetSelectedTimeframe call is not skipped as a repeat.
		/// </summary>
		private LeaderboardTimeframe _selectedTimeframe;
		/// <summary>
		/// Row components spawned under Scroll_T for the current list. They are passed to
		/// UIComponents.CleanupTinyCmpList before each rebuild.
		/// </summary>
		private List<CmpLeaderboardEntry> _leaderboardComponents;
		/// <summary>
		/// Created once in Awake and kept out of _leaderboardComponents, so the row cleanup does
		/// not receive it.
		/// </summary>
		private Transform _spacer;
		/// <summary>
		/// Icon tweens made in Awake. UI.SetTabSelected receives each one together with its tab's
		/// sprites.
		/// </summary>
		private TweenPosition _overallIconTweenPos;
		private TweenPosition _weeklyIconTweenPos;
		/// <summary>
		/// The arrow's layout position captured in Awake. Both the tween start and the up or down
		/// target are derived from it, so repeated renders do not drift.
		/// </summary>
		private Vector3 _arrowLocalStartPosition;
		// Need to track these to know where to load the leaderboard from - ex through functions like UpdateOverallLeaderboardRank()
		private LeaderboardType _leaderboardType;
		/// <summary>
		/// Definition id of the minigame, dungeon or fishing nook, depending on _leaderboardType.
		/// SetTitleForLeaderboardData ignores it for Distance, but it still goes into the cache key
		/// and the server request.
		/// </summary>
		private int _defId;

		/// <summary>
		/// Joins the enum names and the id with underscores. For example, Dungeon, 3 and Weekly
		/// give "Dungeon_3_Weekly". LoadLeaderboard builds the key from its arguments, while
		/// OnGetLeaderboardCallback builds it from the reply's own fields, so both must produce the
		/// same string for the cache to hit.
		/// </summary>
		public static string GetLeaderboardCacheKey( LeaderboardType type, int defId, LeaderboardTimeframe timeframe ) {
			return type + "_" + defId + "_" + timeframe;
		}

		/// <summary>
		/// Wires the popup together. It finds every named child component, hooks the close and tab
		/// buttons, and creates the tab icon tweens, the empty cache and row list, the bottom
		/// spacer and the camera-size array. Last, it records the rank arrow's rest position.
		/// </summary>
		public void Awake() {
			Dictionary<string, Component> nameToComponent;
			// Collects the components under this GameObject into a name lookup, which each
			// SetField call below reads from.
			InstaFinderUtils.DicAll( gameObject, out nameToComponent );

			Close_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>( "PopupLeaderboard", "Close_BoxCollider2D", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverall_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>( "PopupLeaderboard", "TabOverall_BoxCollider2D", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeekly_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>( "PopupLeaderboard", "TabWeekly_BoxCollider2D", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>( "PopupLeaderboard", "ScrollBar_FG_BoxCollider2D", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			PopupLeaderboard_PopupLeaderboard = InstaFinderUtils.SetField<PopupLeaderboard>( "PopupLeaderboard", "PopupLeaderboard_PopupLeaderboard", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Close_TinyButton = InstaFinderUtils.SetField<TinyButton>( "PopupLeaderboard", "Close_TinyButton", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverall_TinyButton = InstaFinderUtils.SetField<TinyButton>( "PopupLeaderboard", "TabOverall_TinyButton", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeekly_TinyButton = InstaFinderUtils.SetField<TinyButton>( "PopupLeaderboard", "TabWeekly_TinyButton", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Name_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "Name_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "TopLabel_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourRank_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "YourRank_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "YourName_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourScore_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "YourScore_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			RequiresRenownedStone_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "RequiresRenownedStone_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			RefreshTime_TinyLabel = InstaFinderUtils.SetField<TinyLabel>( "PopupLeaderboard", "RefreshTime_TinyLabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>( "PopupLeaderboard", "Spinner_TinyUIAnim", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			PopupLeaderboard_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "PopupLeaderboard_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Container_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "Container_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Banner_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "Banner_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Name_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "Name_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Close_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "Close_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabGrid_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TabGrid_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverall_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TabOverall_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverallIcon_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TabOverallIcon_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeekly_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TabWeekly_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeeklyIcon_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TabWeeklyIcon_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopContainer_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopContainer_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopContainerBg_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopContainerBg_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopContainerFrame_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopContainerFrame_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopDecorLeft_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopDecorLeft_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopDecorRight_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopDecorRight_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopContainerContent_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopContainerContent_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopLabel_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TopLabel_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourInfoContainer_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "YourInfoContainer_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourRank_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "YourRank_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourRankArrow_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "YourRankArrow_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourClassIcon_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "YourClassIcon_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourName_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "YourName_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourScore_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "YourScore_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			RequiresRenownedStone_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "RequiresRenownedStone_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ListContainer_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ListContainer_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ListBg_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ListBg_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ScrollBar_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollFrameFadeTop_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ScrollFrameFadeTop_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollFrameFadeBottom_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ScrollFrameFadeBottom_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_BG_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ScrollBar_BG_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_FG_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "ScrollBar_FG_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabBg_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "TabBg_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			RefreshTime_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "RefreshTime_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Scroll_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "Scroll_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Spinner_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "Spinner_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			BGDim_T = InstaFinderUtils.SetField<Transform>( "PopupLeaderboard", "BGDim_T", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourRankArrow_TweenPosition = InstaFinderUtils.SetField<TweenPosition>( "PopupLeaderboard", "YourRankArrow_TweenPosition", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverall_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>( "PopupLeaderboard", "TabOverall_UIDragScrollView", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeekly_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>( "PopupLeaderboard", "TabWeekly_UIDragScrollView", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>( "PopupLeaderboard", "TabGrid_UIGrid", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Name_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "Name_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopLabel_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "TopLabel_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourRank_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "YourRank_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourName_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "YourName_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourScore_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "YourScore_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			RequiresRenownedStone_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "RequiresRenownedStone_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			RefreshTime_UILabel = InstaFinderUtils.SetField<UILabel>( "PopupLeaderboard", "RefreshTime_UILabel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			PopupLeaderboard_UIPanel = InstaFinderUtils.SetField<UIPanel>( "PopupLeaderboard", "PopupLeaderboard_UIPanel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>( "PopupLeaderboard", "ScrollBar_UIPanel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Scroll_UIPanel = InstaFinderUtils.SetField<UIPanel>( "PopupLeaderboard", "Scroll_UIPanel", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>( "PopupLeaderboard", "ScrollBar_UIScrollBar", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Scroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>( "PopupLeaderboard", "Scroll_UIScrollView", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Banner_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "Banner_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Close_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "Close_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverall_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TabOverall_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabOverallIcon_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TabOverallIcon_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeekly_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TabWeekly_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabWeeklyIcon_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TabWeeklyIcon_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopContainerBg_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TopContainerBg_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopContainerFrame_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TopContainerFrame_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopDecorLeft_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TopDecorLeft_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TopDecorRight_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TopDecorRight_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourRankArrow_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "YourRankArrow_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			YourClassIcon_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "YourClassIcon_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ListBg_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "ListBg_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollFrameFadeTop_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "ScrollFrameFadeTop_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollFrameFadeBottom_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "ScrollFrameFadeBottom_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "ScrollBar_BG_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			ScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "ScrollBar_FG_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			TabBg_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "TabBg_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			Spinner_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "Spinner_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>( "PopupLeaderboard", "BGDim_UISprite", nameToComponent ); // Instant finder version 0.3 - 741bd2c

			// The close button hands control to the inherited Close.
			Close_TinyButton.clickCallback = Close;

			// Both transitions use the middle right. Any value other than None makes TransInCR and
			// TransOutCR run the dim fade and the container slide.
			transInPos = UIPosition.MidRight;
			transOutPos = UIPosition.MidRight;


			// Each tab icon gets a position tween between y 10 and y 12 on the shared stat-arrow
			// curve. SetTabSelected receives these tweens, so they must exist before the first tab
			// selection.
			var fromPos = new Vector3( 0, 10 );
			var toPos = new Vector3( 0, 12 );
			var curve = Game.Def.curves.playerStatArrow;
			UI.AddTweenFromTo( TabOverallIcon_UISprite.gameObject, fromPos, toPos, curve, out _overallIconTweenPos );
			UI.AddTweenFromTo( TabWeeklyIcon_UISprite.gameObject, fromPos, toPos, curve, out _weeklyIconTweenPos );

			// Tab clicks call SetSelectedTimeframe without init, so tapping the tab already shown
			// does nothing.
			TabOverall_TinyButton.clickCallback = () => { SetSelectedTimeframe( LeaderboardTimeframe.Overall ); };
			TabWeekly_TinyButton.clickCallback = () => { SetSelectedTimeframe( LeaderboardTimeframe.Weekly ); };

			_leaderboardComponents = new List<CmpLeaderboardEntry>();
			_allLeaderboardData = new Dictionary<string, LeaderboardData>();

			// The spacer sits under Scroll_T alongside the rows. Its 1-wide widget adds
			// SPACER_HEIGHT of extent for the scroll view to measure.
			_spacer = GameObjects.Create( "Spacer", Scroll_T );
			_spacer.Reset();
			var widget = _spacer.AddComponent<UIWidget>();
			widget.SetDimensions( 1, SPACER_HEIGHT );

			// Sized once here from the camera count at wake time.
			previousDisplayCameraSize = new float[Game.displayCameras.Length];

			// Reads the arrow's position before any tween has moved it. The tween then takes the
			// same curve as the tab icons and this fixed start point; only its target changes from
			// one render to the next.
			_arrowLocalStartPosition = YourRankArrow_T.localPosition;
			YourRankArrow_TweenPosition.animationCurve = Game.Def.curves.playerStatArrow;
			YourRankArrow_TweenPosition.from = _arrowLocalStartPosition;
		}

		/// <summary>
		/// Switches the displayed tab and loads its data. With init false, selecting the current
		/// tab again returns early. Both tabs are refreshed every time, so the old tab is cleared
		/// and the new one marked. Then the stored type and id are loaded for the new timeframe.
		/// </summary>
		public void SetSelectedTimeframe(LeaderboardTimeframe timeframe, bool init = false) {
			if( !init && _selectedTimeframe == timeframe ) // Don't do it if we're just initing the leaderboard, or if this button was already selected
				return;

			_selectedTimeframe = timeframe;

			var overallSelected = _selectedTimeframe == LeaderboardTimeframe.Overall;
			var weeklySelected = _selectedTimeframe == LeaderboardTimeframe.Weekly;

			UI.SetTabSelected( overallSelected, 
				TabOverall_UISprite, TabOverallIcon_UISprite, _overallIconTweenPos );

			UI.SetTabSelected( weeklySelected, 
				TabWeekly_UISprite, TabWeeklyIcon_UISprite, _weeklyIconTweenPos );

			// Relies on _leaderboardType and _defId having been stored by SetContent.
			LoadLeaderboard( _leaderboardType, _defId, _selectedTimeframe);
		}

		/// <summary>
		/// Renders one leaderboard reply. It sets the heading, rebuilds the rows from scratch,
		/// fills the player's own row or the key-item notice, and writes how long ago the server
		/// updated the data. It runs for both cached and fresh data, so it resets everything it
		/// shows.
		/// </summary>
		void ShowLeaderboardData( LeaderboardData leaderboardData ) {
			string labelLocKey = string.Empty;
			// Every type other than Fishing uses the dungeon wording and class icons below,
			// including Minigame and Distance.
			var isDungeonLeaderboard = leaderboardData.type != LeaderboardType.Fishing;

			// For example, a Fishing board on the Weekly tab takes the angler key. A None
			// timeframe leaves the key empty.
			if( leaderboardData.timeframe == LeaderboardTimeframe.Overall ) {
				labelLocKey = isDungeonLeaderboard ? "ui_leaderboard_top_overall" : "ui_leaderboard_top_nook";
			} else if( leaderboardData.timeframe == LeaderboardTimeframe.Weekly ) {
				labelLocKey = isDungeonLeaderboard ? "ui_leaderboard_top_week" : "ui_leaderboard_top_angler";
			}

			// {NUM_PLAYERS} is replaced with maxEntries, the list cap, not with the number of
			// entries actually received.
			TopLabel_UILabel.text = LocalizationManager.GetText( labelLocKey ).Replace( "{NUM_PLAYERS}", leaderboardData.maxEntries.ToString() );

			// Old rows are cleared before new ones are spawned, so switching tabs never stacks two
			// lists.
			UIComponents.CleanupTinyCmpList( _leaderboardComponents );

			// Running total of row heights. It is used both to stack the rows downward and to
			// place the spacer.
			var entriesHeight = 0;
			LeaderboardEntryData playerEntryData = null;

			// Just to make sure...
			System.Array.Sort( leaderboardData.entries, ( a, b ) => {
				// Sorts ascending by rank, so rank 1 lands at the top. The sort works in place on
				// the reply's array, which for cached data is the same object stored in
				// _allLeaderboardData.
				return a.rank - b.rank;
			});


			// A player whose rank is above maxEntries still becomes playerEntryData for the own
			// row but gets no list row. For example, with maxEntries 100, rank 250 is skipped here
			// yet still shows as 250 below.
			for( int i = 0; i < leaderboardData.entries.Length; i++ ) {
				var data = leaderboardData.entries[i];
				// Matches the entry against the logged-in player's id. If several entries match,
				// the last one wins the own row.
				if( data.playerId == CALNEVEL.PlayerManager.PlayerId ) {
					playerEntryData = data;
					if( playerEntryData.rank > leaderboardData.maxEntries ) { // Off leaderboard, so don't add that entry
						continue;
					}
				}

				var cmpEntry = CmpLeaderboardEntry.Spawn( Scroll_T );
				cmpEntry.SetContent( leaderboardData.type, data );
				// Rows hang downward from y 0. With two rows 40 high, the first sits at 0, the
				// second at -40, and entriesHeight ends at 80.
				cmpEntry.transform.SetLocalY( -entriesHeight ); // we'll arrange these manually
				entriesHeight += cmpEntry.Height;
				_leaderboardComponents.Add( cmpEntry );
			}


			// Set a spacer at the bottom of the scroll view
			_spacer.transform.SetLocalY( -entriesHeight + SPACER_HEIGHT );

			// Runs after all rows and the spacer are placed, so the scroll view measures the new
			// content rather than the previous list.
			Scroll_UIScrollView.ResetPosition();

			// Just in case there isn't enough entries to fill
			Scroll_UIScrollView.RestrictWithinBounds( true );

			// Fills the own-rank row from the player's entry when the reply contains one.
			if( playerEntryData != null ) {
				// Ranks from 1 to 999 show as the number. Zero, negatives and anything above 999
				// show as "999+"; for example, rank 1200 shows "999+".
				YourRank_UILabel.text = playerEntryData.rank >= 1 && playerEntryData.rank <= 999 ? playerEntryData.rank.ToString() : "999+";
				YourScore_UILabel.text = playerEntryData.GetScoreString( leaderboardData.type );
				// The class icon is used for dungeon-style boards and for the weekly fishing
				// board. Only the overall fishing board shows the fish icon for the entry's defId,
				// and a negative defId leaves the icon blank.
				if( isDungeonLeaderboard || leaderboardData.timeframe == LeaderboardTimeframe.Weekly ) {
					YourClassIcon_UISprite.spriteName = ( (CharacterClass)playerEntryData.displayData.classDefId ).SmallIconName();
				} else {
					// fish leaderboard
					YourClassIcon_UISprite.spriteName = playerEntryData.defId >= 0 ? DefManager.GetFishDefById( playerEntryData.defId ).ItemDef.IconSpriteName : string.Empty;
				}
				YourName_UILabel.text = playerEntryData.displayData.name;
				// Only overall replies are written back to player data. Weekly ranks are shown but
				// not stored.
				if( leaderboardData.timeframe == LeaderboardTimeframe.Overall ) { // Update player data leaderboard rank to match what the server says
					PlayerManager.UpdateOverallLeaderboardRank( leaderboardData.type,
						                                        leaderboardData.defId,
						                                        playerEntryData );
				}

				// A larger rank number is a worse place. Rank 5 after prevRank 3 gets the decrease
				// icon with the tween target 2 below rest; rank 3 after 5 gets the increase icon 2
				// above.
				if( playerEntryData.rank > playerEntryData.prevRank ) {
					YourRankArrow_UISprite.spriteName = "icon_attr_decrease";
					YourRankArrow_TweenPosition.to = _arrowLocalStartPosition.ModY( -2 );
				} else if( playerEntryData.rank < playerEntryData.prevRank ) {
					YourRankArrow_UISprite.spriteName = "icon_attr_increase";
					YourRankArrow_TweenPosition.to = _arrowLocalStartPosition.ModY( 2 );
				}

				// The arrow is shown only when the rank changed since prevRank.
				YourRankArrow_T.gameObject.SetActive( playerEntryData.rank != playerEntryData.prevRank );
			} else {
				// The reply has no entry for this player, so rank and score show dashes. The class
				// icon and name come from local player data instead.
				YourRank_UILabel.text = "---";
				YourScore_UILabel.text = "---";
				YourClassIcon_UISprite.spriteName = PlayerManager.CurrentCharacterClass.SmallIconName();
				YourName_UILabel.text = PlayerManager.displayData.name;

				YourRankArrow_T.gameObject.SetActive( false );
			}

			// The own-row block and the key-item notice never show together. Without the key item,
			// the notice replaces the row even when the reply contains the player's entry.
			var hasRenownedStone = PlayerManager.keyItems.HasKeyItem( KeyItemDefId.RenownedStone );
			YourInfoContainer_T.gameObject.SetActive( hasRenownedStone );
			RequiresRenownedStone_T.gameObject.SetActive( !hasRenownedStone );
			
			var renownedStoneDef = DefManager.GetKeyItemDef( KeyItemDefId.RenownedStone );
			// {NAME} is replaced with the key item's display name.
			RequiresRenownedStone_UILabel.text = LocalizationManager.GetText( "ui_common_requires_item" ).Replace( "{NAME}", renownedStoneDef.Name );

			// -1 marks a reply without an update time, and in that case the label is emptied.
			if( leaderboardData.lastUpdateTimeUnix != -1 ) {
				var span = CALNEVEL.ServerManager.GetTimeSpanFrom( leaderboardData.lastUpdateTimeUnix );
				RefreshTime_UILabel.text = LocalizationManager.GetText( "ui_leaderboard_updated_ago" ).Replace( "{TIMESPAN}", span.LocalizedFormattedSpan() );
			} else {
				RefreshTime_UILabel.text = string.Empty;
			}
		}

		/// <summary>
		/// Sets the popup title from the definition that matches the type. The timeframe is not
		/// used, and a type not listed here leaves the title empty.
		/// </summary>
		void SetTitleForLeaderboardData( LeaderboardType type, int defId, LeaderboardTimeframe timeframe ) {
			var name = string.Empty;
			switch( type ) {
			case LeaderboardType.Minigame:
				var minigameDef = DefManager.GetMiniGameDef( defId );
				name = minigameDef.Name;
				break;
			case LeaderboardType.Dungeon:
				// Dungeon lookups take the id as a DungeonId, while the other lookups take it as a
				// plain int.
				var dungeonDef = DefManager.GetDungeonDef( (DungeonId)defId );
				name = dungeonDef.Name;
				break;
			case LeaderboardType.Fishing:
				var nookDef = DefManager.GetFishingNookDefById( defId );
				name = nookDef.NookName;
				break;
			// Distance has one shared title, so defId is not looked up.
			case LeaderboardType.Distance:
				name = LocalizationManager.GetText( "ui_leaderboard_distance_title" );
				break;

			default:
				break;
			}

			Name_UILabel.text = name;
		}

		/// <summary>
		/// Handles only UIShowLeaderboardRequest; other requests leave the popup unchanged. Camera
		/// sizes are saved here, so TransOutCR restores the right values only if this ran first.
		/// </summary>
		public override void SetContent( UIRequest request ) {
			if( request is UIShowLeaderboardRequest ) {
				var showLeaderboardRequest = request as UIShowLeaderboardRequest;

				// Zoom the display cameras OOOUUUTTT
				for( int i = 0; i < Game.displayCameras.Length; i++ ) {
					var displayCamera = Game.displayCameras[i];
					// Each size is saved at its index before being overwritten, so TransOutCR can
					// restore each camera.
					previousDisplayCameraSize[i] = displayCamera.orthographicSize;
					displayCamera.orthographicSize = DISPLAY_CAMERA_OTHRO_SIZE;
				}


				_leaderboardType = showLeaderboardRequest.leaderboardType;
				_defId = showLeaderboardRequest.defId;


				// Resetting to None makes the next call see a change even if Overall was last
				// shown, so every show reloads the Overall tab.
				_selectedTimeframe = LeaderboardTimeframe.None;
				SetSelectedTimeframe( LeaderboardTimeframe.Overall );
			}
		}

		/// <summary>
		/// Sets the title first, then shows cached data if it was updated within
		/// CACHE_TIME_MINUTES; otherwise it shows a spinner and sends a server request. For
		/// example, data updated 3 minutes ago is shown at once, while data 6 minutes old is
		/// treated as missing and fetched again.
		/// </summary>
		void LoadLeaderboard( LeaderboardType type, int defId, LeaderboardTimeframe timeframe ) {
			SetTitleForLeaderboardData( type, defId, timeframe );

			var key = GetLeaderboardCacheKey( type, defId, timeframe );
			LeaderboardData leaderboardData = null;

			if( _allLeaderboardData.ContainsKey( key ) ) {
				leaderboardData = _allLeaderboardData[key];

				// Check to see if we need to update
				var span = CALNEVEL.ServerManager.GetTimeSpanFrom( leaderboardData.lastUpdateTimeUnix );
				// A stale entry is not removed here. OnGetLeaderboardCallback replaces it when the
				// reply arrives.
				if( span.TotalMinutes > CACHE_TIME_MINUTES ) {
					leaderboardData = null; // Reset to null to force an update
				}
			}

			if( leaderboardData != null ) {
				ShowLeaderboardData( leaderboardData );
			} else {
				// Hides the content while waiting. OnGetLeaderboardCallback shows these three
				// objects again.
				UIComponents.ShowSpinner( Spinner_TinyUIAnim );
				TopContainerContent_T.gameObject.SetActive( false );
				Scroll_T.gameObject.SetActive( false );
				ScrollBar_T.gameObject.SetActive( false );

				// The service function name and the three fields together select the board on the
				// server. The reply goes to OnGetLeaderboardCallback as a JSON string.
				var request = new GetLeaderboardRequest() {
					function = "LeaderboardService.GetLeaderboard",
					type = type,
					defId = defId,
					timeframe = timeframe,
				};
				CALNEVEL.ServerManager.SendRequest( request, OnGetLeaderboardCallback );
			}
		}

		/// <summary>
		/// Parses the reply with Unity's JsonUtility and restores the hidden content whether or not
		/// the request succeeded. On success it caches and shows the data; on failure the earlier
		/// rows stay as they were.
		/// </summary>
		void OnGetLeaderboardCallback( string jsonData ) {
			var response = JsonUtility.FromJson<GetLeaderboardResponse>( jsonData );
			// Hide spinner
			UIComponents.HideSpinner( Spinner_TinyUIAnim );
			TopContainerContent_T.gameObject.SetActive( true );
			Scroll_T.gameObject.SetActive( true );
			ScrollBar_T.gameObject.SetActive( true );

			if( response.success ) {
				var leaderboardData = response.leaderboardData;
				// The key is built from the reply's own type, id and timeframe, not from the
				// request.
				var key = GetLeaderboardCacheKey( leaderboardData.type, leaderboardData.defId, leaderboardData.timeframe );

				// Add or replace leaderboard data
				if( _allLeaderboardData.ContainsKey( key ) ) {
					// Removing first lets Add replace an older entry, since Dictionary.Add throws
					// on a duplicate key.
					_allLeaderboardData.Remove( key );
				}

				_allLeaderboardData.Add( key, leaderboardData );
				ShowLeaderboardData( leaderboardData );
			}
		}

		/// <summary>
		/// Pauses only from Playing. TransOutCR resumes only from Paused, so any other state is
		/// left alone.
		/// </summary>
		public override void Init() {
			base.Init();

			if( Game.state == GameState.Playing ) {
				Game.SetGameState( GameState.Paused );
			}
		}

		/// <summary>
		/// Adds nothing to the base tick.
		/// </summary>
		public override void Tick(float dt) {
			base.Tick(dt);
		}

		/// <summary>
		/// With a slide position set, starts the dim fade-in alongside the slide and waits only for
		/// the container to finish moving.
		/// </summary>
		public override IEnumerator TransInCR() {
			if (transInPos != UIPosition.None) {
				StartCoroutine(FadeInDimCR(BGDim_UISprite));
				yield return StartCoroutine(MoveInCR(Container_T));
			}
		}

		/// <summary>
		/// Restores the cameras before the slide out, using the sizes saved in SetContent.
		/// </summary>
		public override IEnumerator TransOutCR() {
			// Reset cameras
			for(int i = 0; i < Game.displayCameras.Length; i++) {
				Game.displayCameras[i].orthographicSize = previousDisplayCameraSize[i];
			}


			if (transOutPos != UIPosition.None) {
				StartCoroutine(FadeOutDimCR(BGDim_UISprite));
				yield return StartCoroutine(MoveOutCR(Container_T));
			}

			// Resumes play only after the slide out has finished.
			if( Game.state == GameState.Paused ) {
				Game.SetGameState( GameState.Playing );
			}
		}
	}
}
