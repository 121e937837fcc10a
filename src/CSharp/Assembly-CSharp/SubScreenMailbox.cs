/*
 * Shows the player's mailbox as a sliding sub-screen: a list of mail rows, a viewer for the
 * selected message, and an action section for collecting attached rewards or answering a guild
 * invite. Awake fills every component field and wires the cancel and news buttons. SetContent then
 * builds one row per entry of PlayerManager.MailBox, sorted by SortOrder from high to low, and
 * clicking a row runs CheckMessage, which marks it read, fills the viewer and configures the
 * action buttons through SetAction. The action buttons send a server request guarded by each
 * mail's makingServerRequest flag, and the reply either marks the mail managed or clears every
 * pending flag. _mailItems, _newCount and _selectedMessage are shared by all of these, so Awake
 * must run before SetContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Mailbox sub-screen built on UIBase; the overrides below plug it into the base class's open,
	/// tick, transition and cleanup flow.
	/// </summary>
	public class SubScreenMailbox : UIBase
	{
		/// <summary>
		/// None of these component references is serialized by Unity; each one is assigned at
		/// runtime in Awake.
		/// </summary>
		[NonSerialized]
		public BoxCollider2D CancelButton_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D NewsIcon_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D MailListingScrollBar_FG_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D MessageBody_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D MailBodyScrollBar_FG_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D Action2Button_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D Action1Button_BoxCollider2D;

		[NonSerialized]
		public SpringPanel MailListingScroll_SpringPanel;

		/// <summary>
		/// Filled in Awake the same way as the other fields, with a component of this same class
		/// type.
		/// </summary>
		[NonSerialized]
		public SubScreenMailbox SubScreenMailbox_SubScreenMailbox;

		[NonSerialized]
		public TinyButton CancelButton_TinyButton;

		[NonSerialized]
		public TinyButton NewsIcon_TinyButton;

		[NonSerialized]
		public TinyButton Action2Button_TinyButton;

		[NonSerialized]
		public TinyButton Action1Button_TinyButton;

		[NonSerialized]
		public TinyCenterOnChild MailListingGrid_TinyCenterOnChild;

		[NonSerialized]
		public TinyLabel TitleLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel NewMessagesLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel NewMessagesAmountLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel AgeLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel ItemLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel SubjectLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel MessageTitleLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel ActionDescriptionLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel Action2Label_TinyLabel;

		[NonSerialized]
		public TinyLabel Action1Label_TinyLabel;

		[NonSerialized]
		public TinyLabel RetentionWarningLabel_TinyLabel;

		[NonSerialized]
		public TinyUIAnim StatusNotification_TinyUIAnim;

		[NonSerialized]
		public TinyUIAnim Spinner_TinyUIAnim;

		[NonSerialized]
		public Transform SubScreenMailbox_T;

		[NonSerialized]
		public Transform BGDim_T;

		[NonSerialized]
		public Transform Main_T;

		[NonSerialized]
		public Transform HeaderFrame_T;

		[NonSerialized]
		public Transform MailIcon_T;

		[NonSerialized]
		public Transform TitleLabel_T;

		[NonSerialized]
		public Transform CancelButton_T;

		[NonSerialized]
		public Transform Sprite_T;

		[NonSerialized]
		public Transform NewsIcon_T;

		[NonSerialized]
		public Transform StatusNotification_T;

		[NonSerialized]
		public Transform BodyFrame_T;

		[NonSerialized]
		public Transform NewMessagesSection_T;

		[NonSerialized]
		public Transform NewMessagesLabel_T;

		[NonSerialized]
		public Transform NewMessagesAmountLabel_T;

		[NonSerialized]
		public Transform MailColumnsFrame_T;

		[NonSerialized]
		public Transform AgeLabel_T;

		[NonSerialized]
		public Transform ItemLabel_T;

		[NonSerialized]
		public Transform SubjectLabel_T;

		[NonSerialized]
		public Transform MailboxInset_T;

		[NonSerialized]
		public Transform MailListingScroll_T;

		[NonSerialized]
		public Transform MailListingGrid_T;

		[NonSerialized]
		public Transform MailListingScrollBar_T;

		[NonSerialized]
		public Transform MailListingScrollBar_BG_T;

		[NonSerialized]
		public Transform MailListingScrollBar_FG_T;

		[NonSerialized]
		public Transform LeftFiligree_T;

		[NonSerialized]
		public Transform RightFiligree_T;

		[NonSerialized]
		public Transform Fade_T;

		[NonSerialized]
		public Transform Fade1_T;

		[NonSerialized]
		public Transform MailViewerSection_T;

		[NonSerialized]
		public Transform MessageTitle_T;

		[NonSerialized]
		public Transform MessageTitleLabel_T;

		[NonSerialized]
		public Transform MessageBody_T;

		[NonSerialized]
		public Transform MessageBodyLabel_T;

		[NonSerialized]
		public Transform MailBodyScrollBar_T;

		[NonSerialized]
		public Transform MailBodyScrollBar_BG_T;

		[NonSerialized]
		public Transform MailBodyScrollBar_FG_T;

		[NonSerialized]
		public Transform Overlay_0_T;

		[NonSerialized]
		public Transform Overlay_1_T;

		[NonSerialized]
		public Transform ActionSection_T;

		[NonSerialized]
		public Transform ActionDescriptionLabel_T;

		[NonSerialized]
		public Transform LeftChest_T;

		[NonSerialized]
		public Transform RightChest_T;

		[NonSerialized]
		public Transform Spinner_T;

		[NonSerialized]
		public Transform ActionsGrid_T;

		[NonSerialized]
		public Transform Action2Button_T;

		[NonSerialized]
		public Transform Action2Label_T;

		[NonSerialized]
		public Transform Action1Button_T;

		[NonSerialized]
		public Transform Action1Label_T;

		[NonSerialized]
		public Transform RetentionWarningLabel_T;

		[NonSerialized]
		public UIEventListener MailListingScrollBar_UIEventListener;

		[NonSerialized]
		public UIEventListener MailBodyScrollBar_UIEventListener;

		[NonSerialized]
		public UIGrid MailListingGrid_UIGrid;

		[NonSerialized]
		public UIGrid ActionsGrid_UIGrid;

		[NonSerialized]
		public UILabel TitleLabel_UILabel;

		[NonSerialized]
		public UILabel NewMessagesLabel_UILabel;

		[NonSerialized]
		public UILabel NewMessagesAmountLabel_UILabel;

		[NonSerialized]
		public UILabel AgeLabel_UILabel;

		[NonSerialized]
		public UILabel ItemLabel_UILabel;

		[NonSerialized]
		public UILabel SubjectLabel_UILabel;

		[NonSerialized]
		public UILabel MessageTitleLabel_UILabel;

		[NonSerialized]
		public UILabel MessageBodyLabel_UILabel;

		[NonSerialized]
		public UILabel ActionDescriptionLabel_UILabel;

		[NonSerialized]
		public UILabel Action2Label_UILabel;

		[NonSerialized]
		public UILabel Action1Label_UILabel;

		[NonSerialized]
		public UILabel RetentionWarningLabel_UILabel;

		[NonSerialized]
		public UIPanel SubScreenMailbox_UIPanel;

		[NonSerialized]
		public UIPanel MailListingScroll_UIPanel;

		[NonSerialized]
		public UIPanel MailListingScrollBar_UIPanel;

		[NonSerialized]
		public UIPanel MailBodyScrollBar_UIPanel;

		[NonSerialized]
		public UIScrollBar MailListingScrollBar_UIScrollBar;

		[NonSerialized]
		public UIScrollBar MailBodyScrollBar_UIScrollBar;

		[NonSerialized]
		public UIScrollView MailListingScroll_UIScrollView;

		[NonSerialized]
		public UISprite BGDim_UISprite;

		[NonSerialized]
		public UISprite HeaderFrame_UISprite;

		[NonSerialized]
		public UISprite MailIcon_UISprite;

		[NonSerialized]
		public UISprite CancelButton_UISprite;

		[NonSerialized]
		public UISprite Sprite_UISprite;

		[NonSerialized]
		public UISprite NewsIcon_UISprite;

		[NonSerialized]
		public UISprite StatusNotification_UISprite;

		[NonSerialized]
		public UISprite BodyFrame_UISprite;

		[NonSerialized]
		public UISprite MailColumnsFrame_UISprite;

		[NonSerialized]
		public UISprite MailboxInset_UISprite;

		[NonSerialized]
		public UISprite MailListingScrollBar_BG_UISprite;

		[NonSerialized]
		public UISprite MailListingScrollBar_FG_UISprite;

		[NonSerialized]
		public UISprite LeftFiligree_UISprite;

		[NonSerialized]
		public UISprite RightFiligree_UISprite;

		[NonSerialized]
		public UISprite Fade_UISprite;

		[NonSerialized]
		public UISprite Fade1_UISprite;

		[NonSerialized]
		public UISprite MailViewerSection_UISprite;

		[NonSerialized]
		public UISprite MessageBody_UISprite;

		[NonSerialized]
		public UISprite MailBodyScrollBar_BG_UISprite;

		[NonSerialized]
		public UISprite MailBodyScrollBar_FG_UISprite;

		[NonSerialized]
		public UISprite Overlay_0_UISprite;

		[NonSerialized]
		public UISprite Overlay_1_UISprite;

		[NonSerialized]
		public UISprite ActionSection_UISprite;

		[NonSerialized]
		public UISprite LeftChest_UISprite;

		[NonSerialized]
		public UISprite RightChest_UISprite;

		[NonSerialized]
		public UISprite Spinner_UISprite;

		[NonSerialized]
		public UISprite Action2Button_UISprite;

		[NonSerialized]
		public UISprite Action1Button_UISprite;

		[NonSerialized]
		public UITextList MessageBody_UITextList;

		/// <summary>
		/// Of these three, only 272 and 284 appear in the code below, written as literals in
		/// SetActionSectionDisplay, which also uses 233 and 245, each 39 less than them.
		/// </summary>
		private const float RETENTION_YOFFSET = 272f;

		private const float ACTION_MISSING_YOFFSET = 39f;

		private const float BODY_HEIGHT = 284f;

		/// <summary>
		/// Rows spawned by SetContent, one per mail, kept so that selection highlights, request
		/// checks and managed-state updates can walk them; the list is created in Awake and handed
		/// to UIComponents.CleanupTinyCmpList in Cleanup.
		/// </summary>
		private List<CmpMailItem> _mailItems;

		/// <summary>
		/// Unread count shown in NewMessagesAmountLabel; SetContent counts it up from isNew and
		/// CheckMessage lowers it by one for each message read for the first time.
		/// </summary>
		private int _newCount;

		/// <summary>
		/// Message shown in the viewer, or null before any row is clicked; RefreshSelected matches
		/// rows to it by reference, and LootAction and RSVPAction take the mail id from it.
		/// </summary>
		private MailInstance _selectedMessage;

		/// <summary>
		/// Collects the screen's components once into a dictionary, then assigns every field from
		/// it by passing the class name and the field's own name, before wiring the fixed buttons.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, Component> all;
			InstaFinderUtils.DicAll(base.gameObject, out all);
			CancelButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "CancelButton_BoxCollider2D", all);
			NewsIcon_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "NewsIcon_BoxCollider2D", all);
			MailListingScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "MailListingScrollBar_FG_BoxCollider2D", all);
			MessageBody_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "MessageBody_BoxCollider2D", all);
			MailBodyScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "MailBodyScrollBar_FG_BoxCollider2D", all);
			Action2Button_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "Action2Button_BoxCollider2D", all);
			Action1Button_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenMailbox", "Action1Button_BoxCollider2D", all);
			MailListingScroll_SpringPanel = InstaFinderUtils.SetField<SpringPanel>("SubScreenMailbox", "MailListingScroll_SpringPanel", all);
			SubScreenMailbox_SubScreenMailbox = InstaFinderUtils.SetField<SubScreenMailbox>("SubScreenMailbox", "SubScreenMailbox_SubScreenMailbox", all);
			CancelButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenMailbox", "CancelButton_TinyButton", all);
			NewsIcon_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenMailbox", "NewsIcon_TinyButton", all);
			Action2Button_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenMailbox", "Action2Button_TinyButton", all);
			Action1Button_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenMailbox", "Action1Button_TinyButton", all);
			MailListingGrid_TinyCenterOnChild = InstaFinderUtils.SetField<TinyCenterOnChild>("SubScreenMailbox", "MailListingGrid_TinyCenterOnChild", all);
			TitleLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "TitleLabel_TinyLabel", all);
			NewMessagesLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "NewMessagesLabel_TinyLabel", all);
			NewMessagesAmountLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "NewMessagesAmountLabel_TinyLabel", all);
			AgeLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "AgeLabel_TinyLabel", all);
			ItemLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "ItemLabel_TinyLabel", all);
			SubjectLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "SubjectLabel_TinyLabel", all);
			MessageTitleLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "MessageTitleLabel_TinyLabel", all);
			ActionDescriptionLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "ActionDescriptionLabel_TinyLabel", all);
			Action2Label_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "Action2Label_TinyLabel", all);
			Action1Label_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "Action1Label_TinyLabel", all);
			RetentionWarningLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenMailbox", "RetentionWarningLabel_TinyLabel", all);
			StatusNotification_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenMailbox", "StatusNotification_TinyUIAnim", all);
			Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenMailbox", "Spinner_TinyUIAnim", all);
			SubScreenMailbox_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "SubScreenMailbox_T", all);
			BGDim_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "BGDim_T", all);
			Main_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Main_T", all);
			HeaderFrame_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "HeaderFrame_T", all);
			MailIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailIcon_T", all);
			TitleLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "TitleLabel_T", all);
			CancelButton_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "CancelButton_T", all);
			Sprite_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Sprite_T", all);
			NewsIcon_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "NewsIcon_T", all);
			StatusNotification_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "StatusNotification_T", all);
			BodyFrame_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "BodyFrame_T", all);
			NewMessagesSection_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "NewMessagesSection_T", all);
			NewMessagesLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "NewMessagesLabel_T", all);
			NewMessagesAmountLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "NewMessagesAmountLabel_T", all);
			MailColumnsFrame_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailColumnsFrame_T", all);
			AgeLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "AgeLabel_T", all);
			ItemLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "ItemLabel_T", all);
			SubjectLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "SubjectLabel_T", all);
			MailboxInset_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailboxInset_T", all);
			MailListingScroll_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailListingScroll_T", all);
			MailListingGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailListingGrid_T", all);
			MailListingScrollBar_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailListingScrollBar_T", all);
			MailListingScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailListingScrollBar_BG_T", all);
			MailListingScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailListingScrollBar_FG_T", all);
			LeftFiligree_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "LeftFiligree_T", all);
			RightFiligree_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "RightFiligree_T", all);
			Fade_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Fade_T", all);
			Fade1_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Fade1_T", all);
			MailViewerSection_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailViewerSection_T", all);
			MessageTitle_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MessageTitle_T", all);
			MessageTitleLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MessageTitleLabel_T", all);
			MessageBody_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MessageBody_T", all);
			MessageBodyLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MessageBodyLabel_T", all);
			MailBodyScrollBar_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailBodyScrollBar_T", all);
			MailBodyScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailBodyScrollBar_BG_T", all);
			MailBodyScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "MailBodyScrollBar_FG_T", all);
			Overlay_0_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Overlay_0_T", all);
			Overlay_1_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Overlay_1_T", all);
			ActionSection_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "ActionSection_T", all);
			ActionDescriptionLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "ActionDescriptionLabel_T", all);
			LeftChest_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "LeftChest_T", all);
			RightChest_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "RightChest_T", all);
			Spinner_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Spinner_T", all);
			ActionsGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "ActionsGrid_T", all);
			Action2Button_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Action2Button_T", all);
			Action2Label_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Action2Label_T", all);
			Action1Button_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Action1Button_T", all);
			Action1Label_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "Action1Label_T", all);
			RetentionWarningLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenMailbox", "RetentionWarningLabel_T", all);
			MailListingScrollBar_UIEventListener = InstaFinderUtils.SetField<UIEventListener>("SubScreenMailbox", "MailListingScrollBar_UIEventListener", all);
			MailBodyScrollBar_UIEventListener = InstaFinderUtils.SetField<UIEventListener>("SubScreenMailbox", "MailBodyScrollBar_UIEventListener", all);
			MailListingGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenMailbox", "MailListingGrid_UIGrid", all);
			ActionsGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenMailbox", "ActionsGrid_UIGrid", all);
			TitleLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "TitleLabel_UILabel", all);
			NewMessagesLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "NewMessagesLabel_UILabel", all);
			NewMessagesAmountLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "NewMessagesAmountLabel_UILabel", all);
			AgeLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "AgeLabel_UILabel", all);
			ItemLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "ItemLabel_UILabel", all);
			SubjectLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "SubjectLabel_UILabel", all);
			MessageTitleLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "MessageTitleLabel_UILabel", all);
			MessageBodyLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "MessageBodyLabel_UILabel", all);
			ActionDescriptionLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "ActionDescriptionLabel_UILabel", all);
			Action2Label_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "Action2Label_UILabel", all);
			Action1Label_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "Action1Label_UILabel", all);
			RetentionWarningLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenMailbox", "RetentionWarningLabel_UILabel", all);
			SubScreenMailbox_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenMailbox", "SubScreenMailbox_UIPanel", all);
			MailListingScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenMailbox", "MailListingScroll_UIPanel", all);
			MailListingScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenMailbox", "MailListingScrollBar_UIPanel", all);
			MailBodyScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenMailbox", "MailBodyScrollBar_UIPanel", all);
			MailListingScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("SubScreenMailbox", "MailListingScrollBar_UIScrollBar", all);
			MailBodyScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("SubScreenMailbox", "MailBodyScrollBar_UIScrollBar", all);
			MailListingScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("SubScreenMailbox", "MailListingScroll_UIScrollView", all);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "BGDim_UISprite", all);
			HeaderFrame_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "HeaderFrame_UISprite", all);
			MailIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailIcon_UISprite", all);
			CancelButton_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "CancelButton_UISprite", all);
			Sprite_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Sprite_UISprite", all);
			NewsIcon_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "NewsIcon_UISprite", all);
			StatusNotification_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "StatusNotification_UISprite", all);
			BodyFrame_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "BodyFrame_UISprite", all);
			MailColumnsFrame_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailColumnsFrame_UISprite", all);
			MailboxInset_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailboxInset_UISprite", all);
			MailListingScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailListingScrollBar_BG_UISprite", all);
			MailListingScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailListingScrollBar_FG_UISprite", all);
			LeftFiligree_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "LeftFiligree_UISprite", all);
			RightFiligree_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "RightFiligree_UISprite", all);
			Fade_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Fade_UISprite", all);
			Fade1_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Fade1_UISprite", all);
			MailViewerSection_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailViewerSection_UISprite", all);
			MessageBody_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MessageBody_UISprite", all);
			MailBodyScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailBodyScrollBar_BG_UISprite", all);
			MailBodyScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "MailBodyScrollBar_FG_UISprite", all);
			Overlay_0_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Overlay_0_UISprite", all);
			Overlay_1_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Overlay_1_UISprite", all);
			ActionSection_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "ActionSection_UISprite", all);
			LeftChest_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "LeftChest_UISprite", all);
			RightChest_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "RightChest_UISprite", all);
			Spinner_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Spinner_UISprite", all);
			Action2Button_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Action2Button_UISprite", all);
			Action1Button_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenMailbox", "Action1Button_UISprite", all);
			MessageBody_UITextList = InstaFinderUtils.SetField<UITextList>("SubScreenMailbox", "MessageBody_UITextList", all);
			// Created here rather than in SetContent, so SetContent adds to a list that already
			// exists and must not run before Awake.
			_mailItems = new List<CmpMailItem>();
			// Cancel closes the screen through the same Close that Escape triggers in Tick.
			CancelButton_TinyButton.clickCallback = Close;
			// Both transition positions are set to something other than None, which is the
			// condition TransInCR and TransOutCR check before fading the dim and sliding Main_T.
			transInPos = UIPosition.BottomCenter;
			transOutPos = UIPosition.BottomCenter;
			// Opens the news popup and hides the status notification, which SetContent shows only
			// when DefManager.NewNews() returns true.
			NewsIcon_TinyButton.clickCallback = delegate
			{
				UI.ShowPopup(UISubType.PopupNews);
				StatusNotification_T.SetActive(false);
			};
		}

		/// <summary>
		/// Rebuilds the screen from PlayerManager.MailBox: it resets selection and unread count,
		/// spawns a row per mail, leaves the viewer empty and the action section hidden, then lays
		/// out and clamps the list.
		/// </summary>
		public override void SetContent(UIRequest request)
		{
			_newCount = 0;
			_selectedMessage = null;
			MailInstance[] array = PlayerManager.MailBox.ToArray();
			// Subtracting a from b sorts from high to low: with a.SortOrder 5 and b.SortOrder 2
			// the comparer returns 2 - 5 = -3, so the mail with 5 is placed first.
			Array.Sort(array, (MailInstance a, MailInstance b) => b.SortOrder - a.SortOrder);
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].isNew)
				{
					_newCount++;
				}
				// Each row is parented under the listing grid, so the Reposition call below lays
				// it out together with the others.
				CmpMailItem cmpMailItem = CmpMailItem.Spawn(MailListingGrid_T);
				cmpMailItem.SetContent(array[i]);
				// cmpMailItem is declared inside the loop body, so each row's callback captures
				// its own row rather than the last one spawned.
				cmpMailItem.BG_TinyButton.clickCallback = delegate
				{
					CheckMessage(cmpMailItem.mailItem);
					cmpMailItem.SetIsNew();
				};
				_mailItems.Add(cmpMailItem);
			}
			// With _selectedMessage just set to null this clears every row highlight, hides the
			// message title and empties the body text.
			RefreshSelected();
			NewMessagesAmountLabel_UILabel.text = _newCount.ToString();
			// The action section stays hidden until a message with an action is selected, which
			// also puts the retention label and body frame into their shorter layout.
			SetActionSectionDisplay(false);
			// The grid is repositioned before the scroll view is reset and clamped, so the scroll
			// bounds are computed from the rows in their final places.
			MailListingGrid_UIGrid.Reposition();
			MailListingScroll_UIScrollView.ResetPosition();
			MailListingScroll_UIScrollView.RestrictWithinBounds(instant: true);
			Action1Button_TinyButton.Initialize();
			Action2Button_TinyButton.Initialize();
			// Fills the {DAYS} placeholder of the localized warning with the retention day count
			// from DefManager.
			RetentionWarningLabel_UILabel.text = LocalizationManager.GetText("ui_mail_retention_warning").Replace("{DAYS}", DefManager.GetMailRetentionDays().ToString());
			StatusNotification_T.SetActive(DefManager.NewNews());
		}

		/// <summary>
		/// Shows a message in the viewer and marks it read; reached from a row's click callback.
		/// </summary>
		public void CheckMessage(MailInstance thisMessage)
		{
			// Only a message still flagged new lowers the count, so reopening a read message
			// leaves _newCount unchanged; for example, with two unread, reading one gives 1 and
			// reading it again still gives 1.
			if (thisMessage.isNew)
			{
				thisMessage.isNew = false;
				_newCount--;
				// When the last unread message is read, the game screen is asked to recheck its
				// notifications.
				if (_newCount == 0)
				{
					ScreenGame.instance.CheckForNewNotifications();
				}
			}
			// The selection is stored before RefreshSelected runs, so the highlight moves to this
			// row and the title becomes visible.
			_selectedMessage = thisMessage;
			MessageTitleLabel_UILabel.text = thisMessage.Subject;
			MessageBody_UITextList.Clear();
			MessageBody_UITextList.Add(thisMessage.Body);
			NewMessagesAmountLabel_UILabel.text = _newCount.ToString();
			SetAction(thisMessage);
			RefreshSelected();
			// Follows the message's own pending-request flag, so returning to a message whose
			// request is still in flight shows the spinner and hides the action buttons again.
			ShowActionSpinner(thisMessage.makingServerRequest);
		}

		/// <summary>
		/// Sets labels, callbacks and visibility of the two action buttons for one message; the
		/// guild invite branch takes precedence over rewards, and any other mail falls to the last
		/// branch.
		/// </summary>
		private void SetAction(MailInstance thisMessage)
		{
			bool hasAction = thisMessage.HasAction;
			SetActionSectionDisplay(hasAction);
			if (thisMessage.mailType == MailType.GuildInvite)
			{
				// True when the player has no guild; an invite can be answered only then, and only
				// while the mail still has an action.
				bool flag = PlayerManager.GuildData == null;
				Action1Label_UILabel.text = LocalizationManager.GetText("ui_common_accept");
				Action2Label_UILabel.text = LocalizationManager.GetText("ui_common_decline");
				ActionDescriptionLabel_UILabel.text = LocalizationManager.GetText("ui_mail_invite_ready");
				// When the invite can't be answered both callbacks are null and both buttons
				// disabled, so a click does nothing; for example, a player already in a guild sees
				// greyed Accept and Decline even on an unanswered invite.
				Action1Button_TinyButton.clickCallback = ((hasAction && flag) ? delegate
				{
					RSVPAction(accepted: true);
				} : null);
				Action2Button_TinyButton.clickCallback = ((hasAction && flag) ? delegate
				{
					RSVPAction(accepted: false);
				} : null);
				Action2Button_T.gameObject.SetActive(value: true);
				Action1Button_T.gameObject.SetActive(value: true);
				RightChest_T.gameObject.SetActive(value: false);
				LeftChest_T.gameObject.SetActive(value: false);
				Action1Button_TinyButton.EnableButton(hasAction && flag);
				Action2Button_TinyButton.EnableButton(hasAction && flag);
				// The grey stroke and Grey2 colour depend only on guild membership, not on
				// hasAction, so an answered invite for a guildless player keeps the normal colours
				// on disabled buttons.
				Action1Label_TinyLabel.Stroke = (flag ? UILabelStrokeType.DarkOverlayNoBlur : UILabelStrokeType.GreyOverlayNoBlur);
				Action2Label_TinyLabel.Stroke = (flag ? UILabelStrokeType.RedOverlayNoBlur : UILabelStrokeType.GreyOverlayNoBlur);
				Action1Label_TinyLabel.Color = (flag ? UILabelColorType.White : UILabelColorType.Grey2);
				Action2Label_TinyLabel.Color = (flag ? UILabelColorType.White : UILabelColorType.Grey2);
			}
			else if (thisMessage.MailDef.rewards.Length > 0)
			{
				Action1Button_TinyButton.EnableButton(hasAction);
				Action1Label_UILabel.text = LocalizationManager.GetText("ui_common_collect");
				ActionDescriptionLabel_UILabel.text = LocalizationManager.GetText("ui_mail_loot_ready");
				// The callback is cleared once the mail no longer has an action, which is how a
				// collected mail stops sending further requests.
				Action1Button_TinyButton.clickCallback = ((!hasAction) ? null : new Action(LootAction));
				Action2Button_T.gameObject.SetActive(value: false);
				Action1Button_T.gameObject.SetActive(value: true);
				RightChest_T.gameObject.SetActive(value: true);
				LeftChest_T.gameObject.SetActive(value: true);
			}
			else
			{
				Action1Label_UILabel.text = string.Empty;
				Action1Button_TinyButton.clickCallback = null;
				Action2Label_UILabel.text = string.Empty;
				Action2Button_TinyButton.clickCallback = null;
			}
			// The grid is repositioned after the buttons are shown or hidden, so the visible
			// button or buttons are laid out again.
			ActionsGrid_UIGrid.Reposition();
		}

		/// <summary>
		/// Switches between the layout with and without the action section: shown puts the
		/// retention label 272 units below its parent's origin and makes the body frame 284 high,
		/// hidden gives 233 and 245, each 39 less.
		/// </summary>
		private void SetActionSectionDisplay(bool show)
		{
			ActionSection_T.gameObject.SetActive(show);
			RetentionWarningLabel_T.localPosition = ((!show) ? (Vector3.down * 233f) : (Vector3.down * 272f));
			BodyFrame_UISprite.height = (show ? 284 : 245);
		}

		/// <summary>
		/// Highlights only the row whose mail is the selected instance, compared by reference, and
		/// shows the title only when something is selected.
		/// </summary>
		public void RefreshSelected()
		{
			for (int i = 0; i < _mailItems.Count; i++)
			{
				_mailItems[i].MailSelectedFG_T.gameObject.SetActive(_selectedMessage == _mailItems[i].mailItem);
			}
			MessageTitleLabel_T.gameObject.SetActive(_selectedMessage != null);
			// With nothing selected the body text is also cleared, so no text from an earlier
			// selection stays in the viewer.
			if (_selectedMessage == null)
			{
				MessageBody_UITextList.Clear();
			}
		}

		/// <summary>
		/// While the spinner shows, the actions grid is hidden, so no action button can be clicked
		/// until it is hidden again.
		/// </summary>
		private void ShowActionSpinner(bool show)
		{
			if (show)
			{
				UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			}
			else
			{
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
			}
			ActionsGrid_T.gameObject.SetActive(!show);
		}

		/// <summary>
		/// Returns true if any row's mail has a request in flight, so at most one mail request is
		/// started at a time across the whole mailbox.
		/// </summary>
		private bool IsMakingServerRequest()
		{
			for (int i = 0; i < _mailItems.Count; i++)
			{
				CmpMailItem cmpMailItem = _mailItems[i];
				if (cmpMailItem.mailItem.makingServerRequest)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Asks the server for the selected mail's rewards; a click while any request is pending
		/// does nothing.
		/// </summary>
		private void LootAction()
		{
			if (!IsMakingServerRequest())
			{
				ShowActionSpinner(show: true);
				// The flag is set before sending, so a second click before the reply is turned
				// away by IsMakingServerRequest.
				_selectedMessage.makingServerRequest = true;
				RetrieveMailRewardsRequest retrieveMailRewardsRequest = new RetrieveMailRewardsRequest
				{
					function = "MailService.RetrieveReward",
					mailId = _selectedMessage.id
				};
				// The reply arrives in RewardsRetrievedResponse, which reads the mail id from the
				// reply rather than from the current selection.
				ServerManager.SendRequest(retrieveMailRewardsRequest, RewardsRetrievedResponse);
			}
		}

		/// <summary>
		/// Sends the player's accept or decline for the selected guild invite, under the same
		/// one-request-at-a-time guard as LootAction.
		/// </summary>
		public void RSVPAction(bool accepted)
		{
			if (!IsMakingServerRequest())
			{
				ShowActionSpinner(show: true);
				_selectedMessage.makingServerRequest = true;
				RSVPToGuildInviteRequest message = new RSVPToGuildInviteRequest
				{
					function = "GuildService.RSVPToInvite",
					mailId = _selectedMessage.id,
					accept = accepted
				};
				ServerManager.SendRequest(message, RSVPSentResponse);
			}
		}

		/// <summary>
		/// Handles the invite reply: on success it stores the new guild data and marks the mail
		/// managed by the id in the reply; on failure it clears every pending flag.
		/// </summary>
		public void RSVPSentResponse(string responseJSON)
		{
			RSVPToGuildInviteResponse rSVPToGuildInviteResponse = JsonUtility.FromJson<RSVPToGuildInviteResponse>(responseJSON);
			if (rSVPToGuildInviteResponse.success)
			{
				ShowActionSpinner(show: false);
				// Guild data is set before SetMailManaged, whose SetAction call reads
				// PlayerManager.GuildData to decide whether the invite buttons stay enabled.
				PlayerManager.SetGuildData(rSVPToGuildInviteResponse.guildData, rSVPToGuildInviteResponse.guildMemberData);
				SetMailManaged(rSVPToGuildInviteResponse.mailId);
			}
			else
			{
				ClearServerRequest();
			}
		}

		/// <summary>
		/// Handles the reward reply: on success the mail is marked managed and the rewards are
		/// passed to Game.HandleRewards; on failure every pending flag is cleared.
		/// </summary>
		public void RewardsRetrievedResponse(string responseJSON)
		{
			RetrieveMailRewardsResponse retrieveMailRewardsResponse = JsonUtility.FromJson<RetrieveMailRewardsResponse>(responseJSON);
			if (retrieveMailRewardsResponse.success)
			{
				ShowActionSpinner(show: false);
				SetMailManaged(retrieveMailRewardsResponse.mailId);
				Action onTransferShow = null;
				Action onTransferClose = null;
				// Only when gear is pending are the transfer callbacks passed, which close this
				// screen while the item transfer is shown and reopen the mailbox afterwards;
				// otherwise both are null.
				if (retrieveMailRewardsResponse.rewardData.pendingGear != null && retrieveMailRewardsResponse.rewardData.pendingGear.Length > 0)
				{
					onTransferShow = OnItemTransferShow;
					onTransferClose = OnItemTransferClose;
				}
				Game.HandleRewards(retrieveMailRewardsResponse.rewardData, null, onTransferShow, onTransferClose);
			}
			else
			{
				ClearServerRequest();
			}
		}

		/// <summary>
		/// Hides the spinner and clears the pending flag of every mail in PlayerManager.MailBox,
		/// not only the selected one.
		/// </summary>
		private void ClearServerRequest()
		{
			ShowActionSpinner(show: false);
			for (int i = 0; i < PlayerManager.MailBox.Count; i++)
			{
				// MailInstance can be set to null, so it is a reference type; the rows built in
				// SetContent hold these same instances, so clearing the flags here also clears
				// them for IsMakingServerRequest.
				PlayerManager.MailBox[i].makingServerRequest = false;
			}
		}

		/// <summary>
		/// Passed to Game.HandleRewards as the show callback for pending gear; closes the mailbox
		/// so the item transfer can take over.
		/// </summary>
		private void OnItemTransferShow()
		{
			Close();
		}

		/// <summary>
		/// Passed to Game.HandleRewards as the close callback for pending gear; reopens the mailbox
		/// sub-screen through the UI manager.
		/// </summary>
		private void OnItemTransferClose()
		{
			UI.ShowSubScreen(UISubType.SubScreenMailbox);
		}

		/// <summary>
		/// Finds the row with the given mail id, marks its mail managed and not pending, and
		/// refreshes both the row and the action buttons; a search stops at the first match and an
		/// unknown id changes nothing.
		/// </summary>
		private void SetMailManaged(long mailId)
		{
			for (int i = 0; i < _mailItems.Count; i++)
			{
				CmpMailItem cmpMailItem = _mailItems[i];
				if (cmpMailItem.mailItem.id == mailId)
				{
					cmpMailItem.mailItem.dataManaged = true;
					cmpMailItem.mailItem.makingServerRequest = false;
					cmpMailItem.CheckAction();
					SetAction(cmpMailItem.mailItem);
					break;
				}
			}
		}

		/// <summary>
		/// Opening and closing play the same vertical swipe sound.
		/// </summary>
		public override void OpenSound()
		{
			Audio.PlaySound(SoundFXType.UiSwipeVertical);
		}

		public override void CloseSound()
		{
			Audio.PlaySound(SoundFXType.UiSwipeVertical);
		}

		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Escape closes the screen only while it has focus, so a popup opened on top, such as the
		/// news popup, keeps the key.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (hasFocus && Input.GetKeyDown(KeyCode.Escape))
			{
				Close();
			}
		}

		/// <summary>
		/// The background dim fades in as a separate coroutine while this one waits on the slide of
		/// Main_T, so the transition ends when the panel has finished moving.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			if (transInPos != UIPosition.None)
			{
				StartCoroutine(FadeInDimCR(BGDim_UISprite));
				yield return StartCoroutine(MoveInCR(Main_T));
			}
		}

		/// <summary>
		/// Mirrors TransInCR: the dim fades out alongside, and the coroutine waits only for Main_T
		/// to slide out.
		/// </summary>
		public override IEnumerator TransOutCR()
		{
			if (transOutPos != UIPosition.None)
			{
				StartCoroutine(FadeOutDimCR(BGDim_UISprite));
				yield return StartCoroutine(MoveOutCR(Main_T));
			}
		}

		/// <summary>
		/// Runs the base cleanup, then passes the spawned mail rows to
		/// UIComponents.CleanupTinyCmpList.
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
			UIComponents.CleanupTinyCmpList(_mailItems);
		}
	}
}
