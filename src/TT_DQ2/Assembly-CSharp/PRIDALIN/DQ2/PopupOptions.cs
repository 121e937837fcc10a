/*
 * Drives the in-game options popup. Awake looks up every child component into the fields below by
 * name from a dictionary built over this GameObject, then wires the button callbacks. SetContent
 * spawns the additional-setting rows and the language selector and fills the labels, and Cleanup
 * destroys them again so the next SetContent can rebuild them. Init pauses a running game and
 * adapts the Credits and Quit buttons to the current focus. TransOutCR restores play when the
 * popup closes. Sign-in runs as SignInClick, then a platform link or unlink request, then
 * FinishedLinking, then SetSignInDetails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A UIBase popup. All the component fields are filled in Awake, so they are unusable before
	/// Awake runs. The base class drives the later calls to SetContent, Init, Tick, the transition
	/// coroutines and Cleanup.
	/// </summary>
	public class PopupOptions : UIBase
	{
		/// <summary>
		/// Each field in this block is marked NonSerialized, so Unity neither saves nor shows it in
		/// the inspector. Awake assigns each one from the component dictionary, using the field's
		/// own name as the lookup key.
		/// </summary>
		[NonSerialized]
		public BoxCollider2D CancelButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D CreditsButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D SoundVolumeButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D MusicVolumeButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D RateButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D LeaderBoardButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D MoreGamesButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D FacebookButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D CurrentLanguageButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D SupportButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D SignInButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D AdditionalOptionsScrollBar_FG_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D QuitButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D TOSButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D PrivacyButton_BoxCollider2D;
		[NonSerialized]
		public BoxCollider2D Popover_BGDim_BoxCollider2D;
		/// <summary>
		/// Typed as this class itself and filled by the same lookup as the other fields; no other
		/// code here reads it.
		/// </summary>
		[NonSerialized]
		public PopupOptions PopupOptions_PopupOptions;
		[NonSerialized]
		public SpringPanel AdditionalOptionsScroll_SpringPanel;
		[NonSerialized]
		public TinyButton CancelButton_TinyButton;
		[NonSerialized]
		public TinyButton CreditsButton_TinyButton;
		[NonSerialized]
		public TinyButton SoundVolumeButton_TinyButton;
		[NonSerialized]
		public TinyButton MusicVolumeButton_TinyButton;
		[NonSerialized]
		public TinyButton RateButton_TinyButton;
		[NonSerialized]
		public TinyButton LeaderBoardButton_TinyButton;
		[NonSerialized]
		public TinyButton MoreGamesButton_TinyButton;
		[NonSerialized]
		public TinyButton FacebookButton_TinyButton;
		[NonSerialized]
		public TinyButton CurrentLanguageButton_TinyButton;
		[NonSerialized]
		public TinyButton SupportButton_TinyButton;
		[NonSerialized]
		public TinyButton SignInButton_TinyButton;
		[NonSerialized]
		public TinyButton QuitButton_TinyButton;
		[NonSerialized]
		public TinyButton TOSButton_TinyButton;
		[NonSerialized]
		public TinyButton PrivacyButton_TinyButton;
		[NonSerialized]
		public TinyButton Popover_BGDim_TinyButton;
		[NonSerialized]
		public TinyCenterOnChild AdditionalOptionsGrid_TinyCenterOnChild;
		[NonSerialized]
		public TinyLabel Title_TinyLabel;
		[NonSerialized]
		public TinyLabel CreditsLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel RateLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel MoreGamesLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel FacebookLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel FacebookButtonLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel LanguageLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel CurrentLanguageLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel SupportLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel SignInStatusLbl_TinyLabel;
		[NonSerialized]
		public TinyLabel SignInLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel AdditionalSettingsLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel QuitLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel TOSLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel PrivacyLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel CreatedByLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel PlayerIdLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel VersionLabel_TinyLabel;
		/// <summary>
		/// Shown while a sign-in link or unlink request is pending, and hidden again in Awake and
		/// in FinishedLinking.
		/// </summary>
		[NonSerialized]
		public TinyUIAnim SignInSpinner_TinyUIAnim;
		[NonSerialized]
		public Transform PopupOptions_T;
		[NonSerialized]
		public Transform Window_T;
		[NonSerialized]
		public Transform HeaderBar_T;
		[NonSerialized]
		public Transform Header_BG_T;
		[NonSerialized]
		public Transform Title_T;
		[NonSerialized]
		public Transform CancelButton_T;
		[NonSerialized]
		public Transform CancelSprite_T;
		[NonSerialized]
		public Transform Detail_T;
		[NonSerialized]
		public Transform Detail002_T;
		[NonSerialized]
		public Transform MainSection_T;
		[NonSerialized]
		public Transform Window_BG_T;
		[NonSerialized]
		public Transform MainSettingSubPanel_T;
		[NonSerialized]
		public Transform CreditsButton_T;
		[NonSerialized]
		public Transform CreditsLabel_T;
		[NonSerialized]
		public Transform SoundVolumeButton_T;
		[NonSerialized]
		public Transform SoundSprite_T;
		[NonSerialized]
		public Transform MusicVolumeButton_T;
		[NonSerialized]
		public Transform MusicSprite_T;
		[NonSerialized]
		public Transform RateButton_T;
		[NonSerialized]
		public Transform RateSprite_T;
		[NonSerialized]
		public Transform RateLabel_T;
		[NonSerialized]
		public Transform LeaderBoardButton_T;
		[NonSerialized]
		public Transform LeaderBoardSprite_T;
		[NonSerialized]
		public Transform MoreGamesButton_T;
		[NonSerialized]
		public Transform MoreGamesSprite_T;
		[NonSerialized]
		public Transform MoreGamesLabel_T;
		[NonSerialized]
		public Transform FacebookButton_T;
		[NonSerialized]
		public Transform Facebook_BG_T;
		[NonSerialized]
		public Transform FacebookLabel_T;
		[NonSerialized]
		public Transform FacebookSprite_T;
		[NonSerialized]
		public Transform FacebookButtonLabel_T;
		[NonSerialized]
		public Transform CurrentLanguageButton_T;
		[NonSerialized]
		public Transform FlagIcon_T;
		[NonSerialized]
		public Transform Language_BG_T;
		[NonSerialized]
		public Transform LanguageLabel_T;
		[NonSerialized]
		public Transform CurrentLanguageLabel_T;
		[NonSerialized]
		public Transform SupportButton_T;
		[NonSerialized]
		public Transform SupportLabel_T;
		/// <summary>
		/// Parent of the sign-in button, status label and spinner. SetSignInDetails hides the whole
		/// group on platforms other than Android.
		/// </summary>
		[NonSerialized]
		public Transform SignInContainer_T;
		[NonSerialized]
		public Transform SignInStatusLbl_T;
		[NonSerialized]
		public Transform SignInSpinner_T;
		[NonSerialized]
		public Transform SignInButton_T;
		[NonSerialized]
		public Transform SignInLabel_T;
		[NonSerialized]
		public Transform AdditionalOptionsSection_T;
		[NonSerialized]
		public Transform AdditionalSettingsLabel_T;
		[NonSerialized]
		public Transform AdditionalOptionsScroll_T;
		[NonSerialized]
		public Transform AdditionalOptionsGrid_T;
		[NonSerialized]
		public Transform AdditionalOptionsScrollBar_T;
		[NonSerialized]
		public Transform AdditionalOptionsScrollBar_BG_T;
		[NonSerialized]
		public Transform AdditionalOptionsScrollBar_FG_T;
		[NonSerialized]
		public Transform AdditionalOptionsFade_T;
		[NonSerialized]
		public Transform AdditionalOptionsFade1_T;
		[NonSerialized]
		public Transform AdditionalOptions_BG_T;
		[NonSerialized]
		public Transform BottomButtonSection_T;
		[NonSerialized]
		public Transform QuitButton_T;
		[NonSerialized]
		public Transform QuitLabel_T;
		[NonSerialized]
		public Transform TOSButton_T;
		[NonSerialized]
		public Transform TOSLabel_T;
		[NonSerialized]
		public Transform PrivacyButton_T;
		[NonSerialized]
		public Transform PrivacyLabel_T;
		[NonSerialized]
		public Transform CreatedByLabel_T;
		[NonSerialized]
		public Transform PlayerIdLabel_T;
		[NonSerialized]
		public Transform VersionLabel_T;
		/// <summary>
		/// Deactivated in Awake. The popover is later shown and hidden through
		/// LanguagePopover_UIPanel's GameObject rather than through this Transform.
		/// </summary>
		[NonSerialized]
		public Transform LanguagePopover_T;
		[NonSerialized]
		public Transform Popover_BGDim_T;
		[NonSerialized]
		public Transform LanguageSelectorContainer_T;
		/// <summary>
		/// Background dimmer behind the window. Its sprite fades in during TransInCR and out during
		/// TransOutCR.
		/// </summary>
		[NonSerialized]
		public Transform BGDim_T;
		[NonSerialized]
		public UIEventListener AdditionalOptionsScrollBar_UIEventListener;
		[NonSerialized]
		public UIGrid AdditionalOptionsGrid_UIGrid;
		[NonSerialized]
		public UIGrid BottomButtonSection_UIGrid;
		[NonSerialized]
		public UILabel Title_UILabel;
		[NonSerialized]
		public UILabel CreditsLabel_UILabel;
		[NonSerialized]
		public UILabel RateLabel_UILabel;
		[NonSerialized]
		public UILabel MoreGamesLabel_UILabel;
		[NonSerialized]
		public UILabel FacebookLabel_UILabel;
		[NonSerialized]
		public UILabel FacebookButtonLabel_UILabel;
		[NonSerialized]
		public UILabel LanguageLabel_UILabel;
		[NonSerialized]
		public UILabel CurrentLanguageLabel_UILabel;
		[NonSerialized]
		public UILabel SupportLabel_UILabel;
		[NonSerialized]
		public UILabel SignInStatusLbl_UILabel;
		[NonSerialized]
		public UILabel SignInLabel_UILabel;
		[NonSerialized]
		public UILabel AdditionalSettingsLabel_UILabel;
		[NonSerialized]
		public UILabel QuitLabel_UILabel;
		[NonSerialized]
		public UILabel TOSLabel_UILabel;
		[NonSerialized]
		public UILabel PrivacyLabel_UILabel;
		[NonSerialized]
		public UILabel CreatedByLabel_UILabel;
		[NonSerialized]
		public UILabel PlayerIdLabel_UILabel;
		[NonSerialized]
		public UILabel VersionLabel_UILabel;
		[NonSerialized]
		public UIPanel PopupOptions_UIPanel;
		[NonSerialized]
		public UIPanel AdditionalOptionsScroll_UIPanel;
		[NonSerialized]
		public UIPanel AdditionalOptionsScrollBar_UIPanel;
		/// <summary>
		/// Its sortingOrder is the base for the language selector's sort order in
		/// ShowLanguageSelector.
		/// </summary>
		[NonSerialized]
		public UIPanel LanguagePopover_UIPanel;
		[NonSerialized]
		public UIScrollBar AdditionalOptionsScrollBar_UIScrollBar;
		[NonSerialized]
		public UIScrollView AdditionalOptionsScroll_UIScrollView;
		[NonSerialized]
		public UISprite Header_BG_UISprite;
		[NonSerialized]
		public UISprite CancelButton_UISprite;
		[NonSerialized]
		public UISprite CancelSprite_UISprite;
		[NonSerialized]
		public UISprite Detail_UISprite;
		[NonSerialized]
		public UISprite Detail002_UISprite;
		[NonSerialized]
		public UISprite Window_BG_UISprite;
		[NonSerialized]
		public UISprite CreditsButton_UISprite;
		/// <summary>
		/// Swapped between green and red sprites by RefreshSound to show whether sound effects are
		/// on.
		/// </summary>
		[NonSerialized]
		public UISprite SoundVolumeButton_UISprite;
		[NonSerialized]
		public UISprite SoundSprite_UISprite;
		/// <summary>
		/// Swapped between green and red sprites by RefreshMusic to show whether music is on.
		/// </summary>
		[NonSerialized]
		public UISprite MusicVolumeButton_UISprite;
		[NonSerialized]
		public UISprite MusicSprite_UISprite;
		[NonSerialized]
		public UISprite RateButton_UISprite;
		[NonSerialized]
		public UISprite RateSprite_UISprite;
		[NonSerialized]
		public UISprite LeaderBoardButton_UISprite;
		[NonSerialized]
		public UISprite LeaderBoardSprite_UISprite;
		/// <summary>
		/// Its colour and sprite are not changed by this class.
		/// </summary>
		[NonSerialized]
		public UISprite MoreGamesButton_UISprite;
		[NonSerialized]
		public UISprite MoreGamesSprite_UISprite;
		[NonSerialized]
		public UISprite FacebookButton_UISprite;
		[NonSerialized]
		public UISprite Facebook_BG_UISprite;
		[NonSerialized]
		public UISprite FacebookSprite_UISprite;
		[NonSerialized]
		public UISprite CurrentLanguageButton_UISprite;
		/// <summary>
		/// Set in Refresh to a sprite name built from the selected language.
		/// </summary>
		[NonSerialized]
		public UISprite FlagIcon_UISprite;
		[NonSerialized]
		public UISprite Language_BG_UISprite;
		[NonSerialized]
		public UISprite SupportButton_UISprite;
		[NonSerialized]
		public UISprite SignInSpinner_UISprite;
		[NonSerialized]
		public UISprite SignInButton_UISprite;
		[NonSerialized]
		public UISprite AdditionalOptionsScrollBar_BG_UISprite;
		[NonSerialized]
		public UISprite AdditionalOptionsScrollBar_FG_UISprite;
		[NonSerialized]
		public UISprite AdditionalOptionsFade_UISprite;
		[NonSerialized]
		public UISprite AdditionalOptionsFade1_UISprite;
		[NonSerialized]
		public UISprite AdditionalOptions_BG_UISprite;
		[NonSerialized]
		public UISprite QuitButton_UISprite;
		[NonSerialized]
		public UISprite TOSButton_UISprite;
		[NonSerialized]
		public UISprite PrivacyButton_UISprite;
		[NonSerialized]
		public UISprite Popover_BGDim_UISprite;
		[NonSerialized]
		public UISprite BGDim_UISprite;
		[NonSerialized]
		public UIWidget HeaderBar_UIWidget;
		[NonSerialized]
		public UIWidget MainSection_UIWidget;
		/// <summary>
		/// The window that slides in during TransInCR and out during TransOutCR.
		/// </summary>
		[NonSerialized]
		public UIWidgetContainer Window_UIWidgetContainer;
		/// <summary>
		/// Rows spawned into the additional-options grid. Awake sets it to an empty list so the
		/// loop in LocalizationChanged is safe before SetContent runs. SetContent replaces the
		/// list, and Cleanup releases its rows.
		/// </summary>
		private List<CmpAdditionalSetting> _additionalSettings;
		/// <summary>
		/// Reset to false in Init. TransOutCR only restores Playing while this is false.
		/// </summary>
		private bool _dontUnpause;
		/// <summary>
		/// Created lazily by the first SetContent. Cleanup destroys it and sets it to null, so the
		/// next SetContent spawns a fresh one. ShowLanguageSelector assumes it already exists.
		/// </summary>
		private CmpLanguageSelector _languageSelector;

		public PopupOptions()
			: base()
		{
		}
		/// <unity />
		/// <summary>See <see cref="https://docs.unity3d.com/ScriptReference/MonoBehaviour.Awake.html">the Unity documentation for MonoBehaviour.Awake.</see></summary>
		public void Awake()
		{
			// Filled by DicAll with the components found under this GameObject. Each SetField call
			// below reads from it by field name.
			Dictionary<string, Component> dictionary;
			InstaFinderUtils.DicAll(base.gameObject, out dictionary);
			// Every lookup must finish before the wiring further down, because that code
			// dereferences these fields directly.
			CancelButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "CancelButton_BoxCollider2D", dictionary);
			CreditsButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "CreditsButton_BoxCollider2D", dictionary);
			SoundVolumeButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "SoundVolumeButton_BoxCollider2D", dictionary);
			MusicVolumeButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "MusicVolumeButton_BoxCollider2D", dictionary);
			RateButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "RateButton_BoxCollider2D", dictionary);
			LeaderBoardButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "LeaderBoardButton_BoxCollider2D", dictionary);
			MoreGamesButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "MoreGamesButton_BoxCollider2D", dictionary);
			FacebookButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "FacebookButton_BoxCollider2D", dictionary);
			CurrentLanguageButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "CurrentLanguageButton_BoxCollider2D", dictionary);
			SupportButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "SupportButton_BoxCollider2D", dictionary);
			SignInButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "SignInButton_BoxCollider2D", dictionary);
			AdditionalOptionsScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "AdditionalOptionsScrollBar_FG_BoxCollider2D", dictionary);
			QuitButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "QuitButton_BoxCollider2D", dictionary);
			TOSButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "TOSButton_BoxCollider2D", dictionary);
			PrivacyButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "PrivacyButton_BoxCollider2D", dictionary);
			Popover_BGDim_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("PopupOptions", "Popover_BGDim_BoxCollider2D", dictionary);
			PopupOptions_PopupOptions = InstaFinderUtils.SetField<PopupOptions>("PopupOptions", "PopupOptions_PopupOptions", dictionary);
			AdditionalOptionsScroll_SpringPanel = InstaFinderUtils.SetField<SpringPanel>("PopupOptions", "AdditionalOptionsScroll_SpringPanel", dictionary);
			CancelButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "CancelButton_TinyButton", dictionary);
			CreditsButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "CreditsButton_TinyButton", dictionary);
			SoundVolumeButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "SoundVolumeButton_TinyButton", dictionary);
			MusicVolumeButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "MusicVolumeButton_TinyButton", dictionary);
			RateButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "RateButton_TinyButton", dictionary);
			LeaderBoardButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "LeaderBoardButton_TinyButton", dictionary);
			MoreGamesButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "MoreGamesButton_TinyButton", dictionary);
			FacebookButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "FacebookButton_TinyButton", dictionary);
			CurrentLanguageButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "CurrentLanguageButton_TinyButton", dictionary);
			SupportButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "SupportButton_TinyButton", dictionary);
			SignInButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "SignInButton_TinyButton", dictionary);
			QuitButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "QuitButton_TinyButton", dictionary);
			TOSButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "TOSButton_TinyButton", dictionary);
			PrivacyButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "PrivacyButton_TinyButton", dictionary);
			Popover_BGDim_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupOptions", "Popover_BGDim_TinyButton", dictionary);
			AdditionalOptionsGrid_TinyCenterOnChild = InstaFinderUtils.SetField<TinyCenterOnChild>("PopupOptions", "AdditionalOptionsGrid_TinyCenterOnChild", dictionary);
			Title_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "Title_TinyLabel", dictionary);
			CreditsLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "CreditsLabel_TinyLabel", dictionary);
			RateLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "RateLabel_TinyLabel", dictionary);
			MoreGamesLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "MoreGamesLabel_TinyLabel", dictionary);
			FacebookLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "FacebookLabel_TinyLabel", dictionary);
			FacebookButtonLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "FacebookButtonLabel_TinyLabel", dictionary);
			LanguageLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "LanguageLabel_TinyLabel", dictionary);
			CurrentLanguageLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "CurrentLanguageLabel_TinyLabel", dictionary);
			SupportLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "SupportLabel_TinyLabel", dictionary);
			SignInStatusLbl_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "SignInStatusLbl_TinyLabel", dictionary);
			SignInLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "SignInLabel_TinyLabel", dictionary);
			AdditionalSettingsLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "AdditionalSettingsLabel_TinyLabel", dictionary);
			QuitLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "QuitLabel_TinyLabel", dictionary);
			TOSLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "TOSLabel_TinyLabel", dictionary);
			PrivacyLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "PrivacyLabel_TinyLabel", dictionary);
			CreatedByLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "CreatedByLabel_TinyLabel", dictionary);
			PlayerIdLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "PlayerIdLabel_TinyLabel", dictionary);
			VersionLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("PopupOptions", "VersionLabel_TinyLabel", dictionary);
			SignInSpinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("PopupOptions", "SignInSpinner_TinyUIAnim", dictionary);
			PopupOptions_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "PopupOptions_T", dictionary);
			Window_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Window_T", dictionary);
			HeaderBar_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "HeaderBar_T", dictionary);
			Header_BG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Header_BG_T", dictionary);
			Title_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Title_T", dictionary);
			CancelButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CancelButton_T", dictionary);
			CancelSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CancelSprite_T", dictionary);
			Detail_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Detail_T", dictionary);
			Detail002_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Detail002_T", dictionary);
			MainSection_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MainSection_T", dictionary);
			Window_BG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Window_BG_T", dictionary);
			MainSettingSubPanel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MainSettingSubPanel_T", dictionary);
			CreditsButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CreditsButton_T", dictionary);
			CreditsLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CreditsLabel_T", dictionary);
			SoundVolumeButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SoundVolumeButton_T", dictionary);
			SoundSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SoundSprite_T", dictionary);
			MusicVolumeButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MusicVolumeButton_T", dictionary);
			MusicSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MusicSprite_T", dictionary);
			RateButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "RateButton_T", dictionary);
			RateSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "RateSprite_T", dictionary);
			RateLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "RateLabel_T", dictionary);
			LeaderBoardButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "LeaderBoardButton_T", dictionary);
			LeaderBoardSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "LeaderBoardSprite_T", dictionary);
			MoreGamesButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MoreGamesButton_T", dictionary);
			MoreGamesSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MoreGamesSprite_T", dictionary);
			MoreGamesLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "MoreGamesLabel_T", dictionary);
			FacebookButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "FacebookButton_T", dictionary);
			Facebook_BG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Facebook_BG_T", dictionary);
			FacebookLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "FacebookLabel_T", dictionary);
			FacebookSprite_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "FacebookSprite_T", dictionary);
			FacebookButtonLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "FacebookButtonLabel_T", dictionary);
			CurrentLanguageButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CurrentLanguageButton_T", dictionary);
			FlagIcon_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "FlagIcon_T", dictionary);
			Language_BG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Language_BG_T", dictionary);
			LanguageLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "LanguageLabel_T", dictionary);
			CurrentLanguageLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CurrentLanguageLabel_T", dictionary);
			SupportButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SupportButton_T", dictionary);
			SupportLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SupportLabel_T", dictionary);
			SignInContainer_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SignInContainer_T", dictionary);
			SignInStatusLbl_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SignInStatusLbl_T", dictionary);
			SignInSpinner_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SignInSpinner_T", dictionary);
			SignInButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SignInButton_T", dictionary);
			SignInLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "SignInLabel_T", dictionary);
			AdditionalOptionsSection_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsSection_T", dictionary);
			AdditionalSettingsLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalSettingsLabel_T", dictionary);
			AdditionalOptionsScroll_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsScroll_T", dictionary);
			AdditionalOptionsGrid_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsGrid_T", dictionary);
			AdditionalOptionsScrollBar_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsScrollBar_T", dictionary);
			AdditionalOptionsScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsScrollBar_BG_T", dictionary);
			AdditionalOptionsScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsScrollBar_FG_T", dictionary);
			AdditionalOptionsFade_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsFade_T", dictionary);
			AdditionalOptionsFade1_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptionsFade1_T", dictionary);
			AdditionalOptions_BG_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "AdditionalOptions_BG_T", dictionary);
			BottomButtonSection_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "BottomButtonSection_T", dictionary);
			QuitButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "QuitButton_T", dictionary);
			QuitLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "QuitLabel_T", dictionary);
			TOSButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "TOSButton_T", dictionary);
			TOSLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "TOSLabel_T", dictionary);
			PrivacyButton_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "PrivacyButton_T", dictionary);
			PrivacyLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "PrivacyLabel_T", dictionary);
			CreatedByLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "CreatedByLabel_T", dictionary);
			PlayerIdLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "PlayerIdLabel_T", dictionary);
			VersionLabel_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "VersionLabel_T", dictionary);
			LanguagePopover_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "LanguagePopover_T", dictionary);
			Popover_BGDim_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "Popover_BGDim_T", dictionary);
			LanguageSelectorContainer_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "LanguageSelectorContainer_T", dictionary);
			BGDim_T = InstaFinderUtils.SetField<Transform>("PopupOptions", "BGDim_T", dictionary);
			AdditionalOptionsScrollBar_UIEventListener = InstaFinderUtils.SetField<UIEventListener>("PopupOptions", "AdditionalOptionsScrollBar_UIEventListener", dictionary);
			AdditionalOptionsGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("PopupOptions", "AdditionalOptionsGrid_UIGrid", dictionary);
			BottomButtonSection_UIGrid = InstaFinderUtils.SetField<UIGrid>("PopupOptions", "BottomButtonSection_UIGrid", dictionary);
			Title_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "Title_UILabel", dictionary);
			CreditsLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "CreditsLabel_UILabel", dictionary);
			RateLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "RateLabel_UILabel", dictionary);
			MoreGamesLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "MoreGamesLabel_UILabel", dictionary);
			FacebookLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "FacebookLabel_UILabel", dictionary);
			FacebookButtonLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "FacebookButtonLabel_UILabel", dictionary);
			LanguageLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "LanguageLabel_UILabel", dictionary);
			CurrentLanguageLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "CurrentLanguageLabel_UILabel", dictionary);
			SupportLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "SupportLabel_UILabel", dictionary);
			SignInStatusLbl_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "SignInStatusLbl_UILabel", dictionary);
			SignInLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "SignInLabel_UILabel", dictionary);
			AdditionalSettingsLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "AdditionalSettingsLabel_UILabel", dictionary);
			QuitLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "QuitLabel_UILabel", dictionary);
			TOSLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "TOSLabel_UILabel", dictionary);
			PrivacyLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "PrivacyLabel_UILabel", dictionary);
			CreatedByLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "CreatedByLabel_UILabel", dictionary);
			PlayerIdLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "PlayerIdLabel_UILabel", dictionary);
			VersionLabel_UILabel = InstaFinderUtils.SetField<UILabel>("PopupOptions", "VersionLabel_UILabel", dictionary);
			PopupOptions_UIPanel = InstaFinderUtils.SetField<UIPanel>("PopupOptions", "PopupOptions_UIPanel", dictionary);
			AdditionalOptionsScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("PopupOptions", "AdditionalOptionsScroll_UIPanel", dictionary);
			AdditionalOptionsScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("PopupOptions", "AdditionalOptionsScrollBar_UIPanel", dictionary);
			LanguagePopover_UIPanel = InstaFinderUtils.SetField<UIPanel>("PopupOptions", "LanguagePopover_UIPanel", dictionary);
			AdditionalOptionsScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("PopupOptions", "AdditionalOptionsScrollBar_UIScrollBar", dictionary);
			AdditionalOptionsScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("PopupOptions", "AdditionalOptionsScroll_UIScrollView", dictionary);
			Header_BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Header_BG_UISprite", dictionary);
			CancelButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "CancelButton_UISprite", dictionary);
			CancelSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "CancelSprite_UISprite", dictionary);
			Detail_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Detail_UISprite", dictionary);
			Detail002_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Detail002_UISprite", dictionary);
			Window_BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Window_BG_UISprite", dictionary);
			CreditsButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "CreditsButton_UISprite", dictionary);
			SoundVolumeButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "SoundVolumeButton_UISprite", dictionary);
			SoundSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "SoundSprite_UISprite", dictionary);
			MusicVolumeButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "MusicVolumeButton_UISprite", dictionary);
			MusicSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "MusicSprite_UISprite", dictionary);
			RateButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "RateButton_UISprite", dictionary);
			RateSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "RateSprite_UISprite", dictionary);
			LeaderBoardButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "LeaderBoardButton_UISprite", dictionary);
			LeaderBoardSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "LeaderBoardSprite_UISprite", dictionary);
			MoreGamesButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "MoreGamesButton_UISprite", dictionary);
			MoreGamesSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "MoreGamesSprite_UISprite", dictionary);
			FacebookButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "FacebookButton_UISprite", dictionary);
			Facebook_BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Facebook_BG_UISprite", dictionary);
			FacebookSprite_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "FacebookSprite_UISprite", dictionary);
			CurrentLanguageButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "CurrentLanguageButton_UISprite", dictionary);
			FlagIcon_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "FlagIcon_UISprite", dictionary);
			Language_BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Language_BG_UISprite", dictionary);
			SupportButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "SupportButton_UISprite", dictionary);
			SignInSpinner_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "SignInSpinner_UISprite", dictionary);
			SignInButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "SignInButton_UISprite", dictionary);
			AdditionalOptionsScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "AdditionalOptionsScrollBar_BG_UISprite", dictionary);
			AdditionalOptionsScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "AdditionalOptionsScrollBar_FG_UISprite", dictionary);
			AdditionalOptionsFade_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "AdditionalOptionsFade_UISprite", dictionary);
			AdditionalOptionsFade1_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "AdditionalOptionsFade1_UISprite", dictionary);
			AdditionalOptions_BG_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "AdditionalOptions_BG_UISprite", dictionary);
			QuitButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "QuitButton_UISprite", dictionary);
			TOSButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "TOSButton_UISprite", dictionary);
			PrivacyButton_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "PrivacyButton_UISprite", dictionary);
			Popover_BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "Popover_BGDim_UISprite", dictionary);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("PopupOptions", "BGDim_UISprite", dictionary);
			HeaderBar_UIWidget = InstaFinderUtils.SetField<UIWidget>("PopupOptions", "HeaderBar_UIWidget", dictionary);
			MainSection_UIWidget = InstaFinderUtils.SetField<UIWidget>("PopupOptions", "MainSection_UIWidget", dictionary);
			Window_UIWidgetContainer = InstaFinderUtils.SetField<UIWidgetContainer>("PopupOptions", "Window_UIWidgetContainer", dictionary);
			// Any value other than UIPosition.None makes TransInCR and TransOutCR play their dim
			// and slide animations. Both directions use the top centre.
			transInPos = UIPosition.TopCenter;
			transOutPos = UIPosition.TopCenter;
			// The Credits button is not wired here. Init sets or clears its callback each time the
			// popup opens, depending on the game focus.
			CancelButton_TinyButton.clickCallback = new Action(Exit);
			CurrentLanguageButton_TinyButton.clickCallback = new Action(ShowLanguageSelector);
			SoundVolumeButton_TinyButton.clickCallback = new Action(ToggleSound);
			MusicVolumeButton_TinyButton.clickCallback = new Action(ToggleMusic);
			TOSButton_TinyButton.clickCallback = new Action(TermsOfService);
			PrivacyButton_TinyButton.clickCallback = new Action(Privacy);
			FacebookButton_TinyButton.clickCallback = new Action(Facebook);
			LeaderBoardButton_TinyButton.clickCallback = new Action(Leaderboard);
			MoreGamesButton_TinyButton.clickCallback = new Action(MoreGames);
			RateButton_TinyButton.clickCallback = new Action(Rate);
			QuitButton_TinyButton.clickCallback = new Action(Quit);
			SupportButton_TinyButton.clickCallback = new Action(EmailSupport);
			// An empty list rather than null, so LocalizationChanged can loop over it before
			// SetContent fills it.
			_additionalSettings = new List<CmpAdditionalSetting>();
			// Forced on first, so that SetSignInDetails alone decides the final visibility: it
			// hides the container again on any platform other than Android.
			SignInContainer_T.gameObject.SetActive(true);
			SignInButton_TinyButton.clickCallback = new Action(SignInClick);
			// The spinner starts hidden. SignInClick shows it only while a request is in flight.
			UIComponents.HideSpinner(SignInSpinner_TinyUIAnim);
			// Keeps the language popover closed until the current-language button calls
			// ShowLanguageSelector.
			LanguagePopover_T.gameObject.SetActive(false);
			SetSignInDetails();
		}
		/// <summary>
		/// Opens the language popover. The selector's sort order is set 10 above the popover panel
		/// so it draws on top. For example, a panel at order 5 puts the selector at 15. This needs
		/// SetContent to have spawned _languageSelector first; otherwise the call throws on null.
		/// </summary>
		private void ShowLanguageSelector()
		{
			_languageSelector.SetSortOrder(LanguagePopover_UIPanel.sortingOrder + 10);
			LanguagePopover_UIPanel.gameObject.SetActive(true);
		}
		/// <summary>
		/// Passed to CmpLanguageSelector.Spawn and called with the chosen language. The change is
		/// forwarded to the UI system before the popover is hidden.
		/// </summary>
		private void LanguageSelectedCallback(LocalizedLanguage newLanguage)
		{
			UI.LocalizationChanged(newLanguage);
			LanguagePopover_UIPanel.gameObject.SetActive(false);
		}
		/// <summary>
		/// Sign-in only acts on Android and ignores clicks while a link request is already running.
		/// When the player is both linked and authenticated, the click unlinks; otherwise it links.
		/// Both paths report back through FinishedLinking.
		/// </summary>
		private void SignInClick()
		{
			PlatformType platformType = PlatformManager.GetPlatformType();
			if (platformType != PlatformType.Android)
			{
				return;
			}
			if (AndroidPlatformLinkSocialRequest.inRequest)
			{
				return;
			}
			// The status label is hidden while the spinner shows, and FinishedLinking shows it
			// again on both success and failure.
			UIComponents.ShowSpinner(SignInSpinner_TinyUIAnim);
			SignInStatusLbl_T.SetActive(false);
			// Uses the same test as SetSignInDetails, so the action always matches the sign-in or
			// sign-out text on the button.
			if (PlatformManager.saveData.linked && PlatformManager.Authenticated())
			{
				PlatformManager.UnLinkSocial(new Action<bool>(FinishedLinking));
			}
			else
			{
				PlatformManager.LinkSocial(new Action<bool>(FinishedLinking));
			}
		}
		/// <summary>
		/// Finishes a link or unlink request. On failure the labels keep their previous text,
		/// because the state is unchanged. On success SetSignInDetails reads the new state again.
		/// In both cases the spinner hides and the status label returns.
		/// </summary>
		public void FinishedLinking(bool success)
		{
			if (!success)
			{
				UIComponents.HideSpinner(SignInSpinner_TinyUIAnim);
				SignInStatusLbl_T.SetActive(true);
				return;
			}
			SetSignInDetails();
			UIComponents.HideSpinner(SignInSpinner_TinyUIAnim);
			SignInStatusLbl_T.SetActive(true);
		}
		/// <summary>
		/// Sets the sign-in section from platform state. Off Android the container is hidden and
		/// nothing else changes. On Android, a linked and authenticated player sees sign-out text
		/// and a signed-in status; every other case sees sign-in text and a signed-out status.
		/// </summary>
		public void SetSignInDetails()
		{
			PlatformType platformType = PlatformManager.GetPlatformType();
			if (platformType != PlatformType.Android)
			{
				SignInContainer_T.gameObject.SetActive(false);
				return;
			}
			SignInContainer_T.gameObject.SetActive(true);
			if (PlatformManager.saveData.linked && PlatformManager.Authenticated())
			{
				SignInLabel_UILabel.text = Game.TEXT("ui_sign_out");
				SignInStatusLbl_UILabel.text = Game.TEXT("ui_signed_into_google_play");
			}
			else
			{
				SignInLabel_UILabel.text = Game.TEXT("ui_sign_in");
				SignInStatusLbl_UILabel.text = Game.TEXT("ui_signed_out_google_play");
			}
		}
		/// <summary>
		/// Fills the popup each time it opens. The grid is repositioned after spawning so the
		/// scroll view resets and clamps against the laid-out rows; doing it the other way round
		/// would use stale bounds. The language selector is spawned only when Cleanup has left it
		/// null.
		/// </summary>
		public override void SetContent(UIRequest request)
		{
			// Replaces the list. The previous rows were already released by Cleanup when the popup
			// last closed.
			_additionalSettings = Game.gameSettings.SpawnAdditionalSettings(AdditionalOptionsGrid_UIGrid.transform);
			AdditionalOptionsGrid_UIGrid.Reposition();
			AdditionalOptionsScroll_UIScrollView.ResetPosition();
			AdditionalOptionsScroll_UIScrollView.RestrictWithinBounds(true);
			if (_languageSelector == null)
			{
				_languageSelector = CmpLanguageSelector.Spawn(LanguageSelectorContainer_T, new Action<LocalizedLanguage>(LanguageSelectedCallback));
			}
			VersionLabel_UILabel.text = BuildVersion.VersionString;
			Refresh();
		}
		/// <summary>
		/// Refreshes the state-dependent parts of the popup. The player-id label is the localized
		/// template with {ID} replaced by the current player id. The flag sprite name is
		/// "icon_flag_" plus the lower-cased enum name of the selected language, so an enum member
		/// named Xyz maps to "icon_flag_xyz". A sprite with that exact name must exist.
		/// </summary>
		public void Refresh()
		{
			RefreshSound();
			RefreshMusic();
			PlayerIdLabel_UILabel.text = LocalizationManager.GetText("ui_common_playerId").Replace("{ID}", PlayerManager.PlayerId.ToString());
			LocalizedLanguage selectedLanguage = Game.gameSettings.selectedLanguage;
			FlagIcon_UISprite.spriteName = "icon_flag_" + selectedLanguage.ToString().ToLower();
		}
		/// <summary>
		/// Leaves the current activity and then always closes the popup. A running fishing session
		/// is ended first. When the game is already over or already quitting, only Close runs.
		/// </summary>
		public void Quit()
		{
			if (FishingManager.fishing)
			{
				FishingManager.EndFishing(false);
			}
			if (Game.state != GameState.GameOver && Game.state != GameState.Quitting)
			{
				// The area type is nullable. A null area fails both the Minigame and the Rush
				// tests, so it takes the last branch, the voluntary adventure exit.
				MapAreaType? currentAreaType = Map.GetCurrentAreaType();
				MapAreaType? mapAreaType = currentAreaType;
				if (mapAreaType.HasValue && mapAreaType.GetValueOrDefault() == MapAreaType.Minigame)
				{
					// The minigame's Quit only runs when the sanity check passes. If Quit returns
					// false, the state stays as it is, no ad shows, and the popup still closes.
					if (Game.SanityCheck(Game.currentMinigame != null, "In minigame area but currentMinigame is not set!") && Game.currentMinigame.Quit())
					{
						Game.state = GameState.Quitting;
						if (DefManager.globalPlayerDataFile.adOnMinigameQuitEnabled)
						{
							// Passes a null network, the default for AdNetworkType?.
							AdManager.ShowInterstitial(default(AdNetworkType?));
						}
					}
				}
				else
				{
					currentAreaType = Map.GetCurrentAreaType();
					mapAreaType = currentAreaType;
					if (mapAreaType.HasValue && mapAreaType.GetValueOrDefault() == MapAreaType.Rush)
					{
						// Records the quit with the rush id cast to int, then ends the rush.
						// Unlike the other branches, this one does not set GameState.Quitting
						// here.
						MetricManager.Submit(MetricType.RushQuit, "RushId", (int)Rushes.currentActiveRush.rushId);
						Rushes.EndRush(false, false, true, null);
					}
					else
					{
						// Setting Quitting first blocks a second Quit from running these steps
						// again. It also means TransOutCR does not return the game to Playing,
						// because the state is no longer Paused.
						Game.state = GameState.Quitting;
						Game.SpawnLootDroplets();
						// The exit coroutine starts only when StopWalking invokes its callback,
						// and it receives the flag that decides whether an ad shows on an
						// adventure quit.
						Game.player.StopWalking(0f, () => Game.StartCR(Game.VoluntaryExitCR(DefManager.globalPlayerDataFile.adOnAdventureQuitEnabled)));
					}
				}
			}
			Close();
		}
		public void MoreGames()
		{
			PlatformManager.ShowMoreGames();
		}
		/// <summary>
		/// Static, so it can run without a popup instance. It opens a mail client with a subject
		/// that ends in the player id. EscapeURL encodes spaces as '+', which mail clients would
		/// show literally, so they are turned into %20. For player id 42 the subject ends in
		/// "%20-%2042".
		/// </summary>
		public static void EmailSupport()
		{
			string str = "support@gamestudio.example";
			string str2 = WWW.EscapeURL("DQH Support Request - " + PlayerManager.PlayerId).Replace("+", "%20");
			Application.OpenURL("mailto:" + str + "?subject=" + str2);
		}
		/// <summary>
		/// Init wires this callback only when the focus is the menu. The popup and the game screen
		/// both close before the credits start.
		/// </summary>
		public void Credits()
		{
			Close();
			ScreenGame.instance.Close();
			Game.StartCredits();
		}
		/// <summary>
		/// The never-rate flag is set and written to disk before the platform rating flow opens, so
		/// it persists even if the app goes to the background.
		/// </summary>
		public void Rate()
		{
			Game.localDataInstance.neverRateUs = true;
			Game.SaveLocalDataToDisk();
			PlatformManager.Rate();
		}
		public void Facebook()
		{
		}
		/// <summary>
		/// Closes this popup first so the leaderboard popup replaces it rather than stacking on top
		/// of it.
		/// </summary>
		public void Leaderboard()
		{
			Close();
			UI.ShowLeaderboardPopup(LeaderboardType.Distance, -1, LeaderboardTimeframe.Overall);
		}
		/// <summary>
		/// Opens the policy text in an external viewer through Application.OpenURL; this popup
		/// stays open.
		/// </summary>
		public void Privacy()
		{
			Application.OpenURL("http://gamestudio.example/legal/PrivacyPolicy.txt");
		}
		/// <summary>
		/// Opens the terms text through Application.OpenURL; this popup stays open.
		/// </summary>
		public void TermsOfService()
		{
			Application.OpenURL("http://gamestudio.example/legal/TermsOfService.txt");
		}
		/// <summary>
		/// The Cancel button's handler. It saves game settings, which the sound and music toggles
		/// change, before closing. The Escape key in Tick calls Close directly and skips this save.
		/// </summary>
		public void Exit()
		{
			Game.SaveGameSettingsToDisk();
			Close();
		}
		/// <summary>
		/// Releases what SetContent spawned. The selector is set to null after it is destroyed, so
		/// the next SetContent spawns a new one instead of reusing a destroyed object. The base
		/// cleanup runs last.
		/// </summary>
		public override void Cleanup()
		{
			UIComponents.CleanupTinyCmpList(_additionalSettings);
			if (_languageSelector != null)
			{
				_languageSelector.Destroy();
				_languageSelector = null;
			}
			base.Cleanup();
		}
		/// <summary>
		/// Inverts the sound-effects setting through gameSettings, then updates the button sprites
		/// to match the new value.
		/// </summary>
		public void ToggleSound()
		{
			Game.gameSettings.ChangeSoundEnabled(!Game.gameSettings.sFXEnabled);
			RefreshSound();
		}
		/// <summary>
		/// Inverts the music setting through gameSettings, then updates the button sprites to match
		/// the new value.
		/// </summary>
		public void ToggleMusic()
		{
			Game.gameSettings.ChangeMusicEnabled(!Game.gameSettings.musicEnabled);
			RefreshMusic();
		}
		/// <summary>
		/// Enabled sound shows a green button with the sound icon. Disabled sound shows a red
		/// button with the sound-off icon.
		/// </summary>
		public void RefreshSound()
		{
			SoundVolumeButton_UISprite.spriteName = Game.gameSettings.sFXEnabled ? "button_small_green" : "button_small_red";
			SoundSprite_UISprite.spriteName = Game.gameSettings.sFXEnabled ? "icon_sound" : "icon_sound_off";
		}
		/// <summary>
		/// Same scheme as RefreshSound: green with the music icon when on, red with the music-off
		/// icon when off.
		/// </summary>
		public void RefreshMusic()
		{
			MusicVolumeButton_UISprite.spriteName = Game.gameSettings.musicEnabled ? "button_small_green" : "button_small_red";
			MusicSprite_UISprite.spriteName = Game.gameSettings.musicEnabled ? "icon_music" : "icon_music_off";
		}
		/// <summary>
		/// Reapplies text after a language change. Refresh rebuilds the player-id text and the
		/// flag. The selector receives LocalizationManager.currentLanguage, while each
		/// additional-setting row receives newLanguage. The loop is safe before SetContent because
		/// Awake sets the list to an empty list.
		/// </summary>
		public override void LocalizationChanged(LocalizedLanguage newLanguage)
		{
			base.LocalizationChanged(newLanguage);
			Refresh();
			if (_languageSelector != null)
			{
				_languageSelector.LocalizationChanged(LocalizationManager.currentLanguage);
			}
			for (int i = 0; i < _additionalSettings.Count; i++)
			{
				CmpAdditionalSetting cmpAdditionalSetting = _additionalSettings[i];
				cmpAdditionalSetting.LocalizationChanged(newLanguage);
			}
		}
		/// <summary>
		/// Runs each time the popup opens. It clears _dontUnpause and pauses a game that is in
		/// Playing, so TransOutCR can resume it later. From the menu, Quit is hidden and Credits is
		/// enabled with white colours. Otherwise Credits gets a null callback, a dark tint and a
		/// gray label, and Quit shows only outside game over, the shop and the town view.
		/// </summary>
		public override void Init()
		{
			_dontUnpause = false;
			if (Game.state == GameState.Playing)
			{
				Game.SetGameState(GameState.Paused);
			}
			if (Game.focus == GameFocus.Menu)
			{
				QuitButton_TinyButton.gameObject.SetActive(false);
				CreditsButton_TinyButton.clickCallback = new Action(Credits);
				CreditsButton_UISprite.color = Color.white;
				CreditsLabel_TinyLabel.Color = UILabelColorType.White;
			}
			else
			{
				CreditsButton_TinyButton.clickCallback = null;
				CreditsButton_UISprite.color = new Color(0.14509805f, 0.27058825f, 0.12941177f);
				CreditsLabel_TinyLabel.Color = UILabelColorType.Gray;
				// For example, a paused game whose active screen is the town view gives false, so
				// the Quit button is hidden.
				bool active = Game.state != GameState.GameOver && UI.activeScreen.subType != UISubType.ScreenShop && !(UI.activeScreen.subType == UISubType.ScreenTownView);
				QuitButton_TinyButton.SetActive(active);
			}
			base.Init();
		}
		/// <summary>
		/// The Escape key, which is also the Android back key in Unity, closes the popup on the
		/// frame it is pressed, after the base tick has run.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Close();
			}
		}
		/// <summary>
		/// The dim fade starts without being awaited, so it runs alongside the window slide. The
		/// coroutine finishes when the slide does.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			if (transInPos != UIPosition.None)
			{
				StartCoroutine(FadeInDimCR(BGDim_UISprite, 0f));
				yield return StartCoroutine(MoveInCR(Window_UIWidgetContainer.transform));
			}
		}
		/// <summary>
		/// After the window slides out, the game returns to Playing only if it is still Paused and
		/// _dontUnpause is false. A Quit that set the state to Quitting is therefore left alone.
		/// The unpause check runs even when transOutPos is None.
		/// </summary>
		public override IEnumerator TransOutCR()
		{
			if (transOutPos != UIPosition.None)
			{
				StartCoroutine(FadeOutDimCR(BGDim_UISprite, 0f));
				yield return StartCoroutine(MoveOutCR(Window_UIWidgetContainer.transform));
			}
			if (Game.state == GameState.Paused && !_dontUnpause)
			{
				Game.SetGameState(GameState.Playing);
			}
		}
	}
}
