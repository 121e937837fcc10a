/*
 * Shows one guild member's details in a popup and lets a Leader or Commander promote, demote or
 * kick that member through the game server. Awake looks up every child component by name once, and
 * later code uses those fields. SetContent hands the requested member to DisplayMember, which
 * fills the labels, chooses which buttons show, lays out the window and attaches click callbacks.
 * Rank clicks build ChangeMemberRankRequestData arrays in _stashedChanges and either send them at
 * once or first show a confirmation dialog. When a confirmation is shown, this popup closes, and a
 * confirm, a cancel or a server response reopens or refreshes the details. Cleanup resets the
 * shared display character and re-queues any popup that opened this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// Overrides the UIBase hooks SetContent, Cleanup, Init, Tick and the two transition
    /// coroutines; DisplayMember can run more than once on the same instance when a rank change
    /// comes back.
    /// </summary>
    public class PopupMemberDetails : UIBase
    {
        #region Fields

        #region PopupMemberDetails

        /// <summary>
        /// Every field in this region starts empty because of NonSerialized and is filled only in
        /// Awake. Code that reads them before Awake gets null.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D CustomizeButton_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D GiftButton_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D DemoteButton_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D PromoteButton_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D KickButton_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D OkayButton_BoxCollider2D;

        /// <summary>
        /// Holds whatever component is registered under this key, typed as this same class.
        /// </summary>
        [NonSerialized]
        public PopupMemberDetails PopupMemberDetails_PopupMemberDetails;

        [NonSerialized]
        public TinyButton CustomizeButton_TinyButton;

        [NonSerialized]
        public TinyButton GiftButton_TinyButton;

        [NonSerialized]
        public TinyButton DemoteButton_TinyButton;

        [NonSerialized]
        public TinyButton PromoteButton_TinyButton;

        [NonSerialized]
        public TinyButton KickButton_TinyButton;

        [NonSerialized]
        public TinyButton OkayButton_TinyButton;

        [NonSerialized]
        public TinyLabel MemberName_TinyLabel;

        [NonSerialized]
        public TinyLabel MemberDescription_TinyLabel;

        [NonSerialized]
        public TinyLabel MemberForLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel MembershipLengthLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel TrophyLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel ContributionsLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel PowerUpsLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel RaidsLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel RecentMomentsTitle_TinyLabel;

        [NonSerialized]
        public TinyLabel AdminTitle_TinyLabel;

        [NonSerialized]
        public TinyLabel DemoteLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel PromoteLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel KickLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel OkayLabel_TinyLabel;

        [NonSerialized]
        public Transform PopupMemberDetails_T;

        [NonSerialized]
        public Transform BGDim_T;

        [NonSerialized]
        public Transform Window_T;

        [NonSerialized]
        public Transform Window_BG_T;

        [NonSerialized]
        public Transform Content_T;

        [NonSerialized]
        public Transform MemberInformation_T;

        [NonSerialized]
        public Transform CustomizeButton_T;

        [NonSerialized]
        public Transform RankIcon_T;

        [NonSerialized]
        public Transform MemberName_T;

        [NonSerialized]
        public Transform MemberDescription_T;

        [NonSerialized]
        public Transform MemberInfo_BG_T;

        [NonSerialized]
        public Transform MemberForContainer_T;

        [NonSerialized]
        public Transform MemberForLabel_T;

        [NonSerialized]
        public Transform MembershipLengthLabel_T;

        [NonSerialized]
        public Transform MemberContent_T;

        [NonSerialized]
        public Transform TrophyIcon_T;

        [NonSerialized]
        public Transform TrophyLabel_T;

        [NonSerialized]
        public Transform MemberPortraitFrame_T;

        [NonSerialized]
        public Transform CharacterBG_T;

        [NonSerialized]
        public Transform MemberIcon_T;

        [NonSerialized]
        public Transform ContributionsLabel_T;

        [NonSerialized]
        public Transform ContributionsIcon_T;

        [NonSerialized]
        public Transform PowerUpsIcon_T;

        [NonSerialized]
        public Transform PowerUpsLabel_T;

        [NonSerialized]
        public Transform RaidsLabel_T;

        [NonSerialized]
        public Transform RaidsIcon_T;

        [NonSerialized]
        public Transform RecentMoments_T;

        [NonSerialized]
        public Transform RecentMomentsGrid_T;

        [NonSerialized]
        public Transform RecentMomentsScrollBar_T;

        [NonSerialized]
        public Transform RecentMomentsScrollBar_BG_T;

        [NonSerialized]
        public Transform RecentMomentsScrollBar_FG_T;

        [NonSerialized]
        public Transform RecentMomentsBg_T;

        [NonSerialized]
        public Transform RecentMomentsTitle_T;

        [NonSerialized]
        public Transform GiftButton_T;

        [NonSerialized]
        public Transform GiftIcon_T;

        [NonSerialized]
        public Transform AdminContent_T;

        [NonSerialized]
        public Transform AdminTitle_T;

        [NonSerialized]
        public Transform DemoteButton_T;

        [NonSerialized]
        public Transform DemoteLabel_T;

        [NonSerialized]
        public Transform PromoteButton_T;

        [NonSerialized]
        public Transform PromoteLabel_T;

        [NonSerialized]
        public Transform KickButton_T;

        [NonSerialized]
        public Transform KickLabel_T;

        [NonSerialized]
        public Transform Admin_Content_BG_T;

        [NonSerialized]
        public Transform OkayButton_T;

        [NonSerialized]
        public Transform OkayLabel_T;

        [NonSerialized]
        public UIEventListener RecentMomentsScrollBar_UIEventListener;

        [NonSerialized]
        public UIGrid RecentMomentsGrid_UIGrid;

        [NonSerialized]
        public UILabel MemberName_UILabel;

        [NonSerialized]
        public UILabel MemberDescription_UILabel;

        [NonSerialized]
        public UILabel MemberForLabel_UILabel;

        [NonSerialized]
        public UILabel MembershipLengthLabel_UILabel;

        [NonSerialized]
        public UILabel TrophyLabel_UILabel;

        [NonSerialized]
        public UILabel ContributionsLabel_UILabel;

        [NonSerialized]
        public UILabel PowerUpsLabel_UILabel;

        [NonSerialized]
        public UILabel RaidsLabel_UILabel;

        [NonSerialized]
        public UILabel RecentMomentsTitle_UILabel;

        [NonSerialized]
        public UILabel AdminTitle_UILabel;

        [NonSerialized]
        public UILabel DemoteLabel_UILabel;

        [NonSerialized]
        public UILabel PromoteLabel_UILabel;

        [NonSerialized]
        public UILabel KickLabel_UILabel;

        [NonSerialized]
        public UILabel OkayLabel_UILabel;

        [NonSerialized]
        public UIPanel PopupMemberDetails_UIPanel;

        [NonSerialized]
        public UIPanel RecentMomentsScrollBar_UIPanel;

        [NonSerialized]
        public UIScrollBar RecentMomentsScrollBar_UIScrollBar;

        [NonSerialized]
        public UISprite BGDim_UISprite;

        [NonSerialized]
        public UISprite Window_BG_UISprite;

        [NonSerialized]
        public UISprite CustomizeButton_UISprite;

        [NonSerialized]
        public UISprite RankIcon_UISprite;

        [NonSerialized]
        public UISprite MemberInfo_BG_UISprite;

        [NonSerialized]
        public UISprite TrophyIcon_UISprite;

        [NonSerialized]
        public UISprite MemberPortraitFrame_UISprite;

        [NonSerialized]
        public UISprite CharacterBG_UISprite;

        [NonSerialized]
        public UISprite ContributionsIcon_UISprite;

        [NonSerialized]
        public UISprite PowerUpsIcon_UISprite;

        [NonSerialized]
        public UISprite RaidsIcon_UISprite;

        [NonSerialized]
        public UISprite RecentMomentsScrollBar_BG_UISprite;

        [NonSerialized]
        public UISprite RecentMomentsScrollBar_FG_UISprite;

        [NonSerialized]
        public UISprite RecentMomentsBg_UISprite;

        [NonSerialized]
        public UISprite GiftButton_UISprite;

        [NonSerialized]
        public UISprite GiftIcon_UISprite;

        [NonSerialized]
        public UISprite DemoteButton_UISprite;

        [NonSerialized]
        public UISprite PromoteButton_UISprite;

        [NonSerialized]
        public UISprite KickButton_UISprite;

        [NonSerialized]
        public UISprite Admin_Content_BG_UISprite;

        [NonSerialized]
        public UISprite OkayButton_UISprite;

        [NonSerialized]
        public UITexture MemberIcon_UITexture;

        [NonSerialized]
        public UIWidget Window_UIWidget;

        [NonSerialized]
        public UIWidget Content_UIWidget;

        [NonSerialized]
        public UIWidget MemberInformation_UIWidget;

        [NonSerialized]
        public UIWidget AdminContent_UIWidget;
        #endregion

        #endregion
        /// <summary>
        /// The member shown right now. DisplayMember replaces it, and each click handler and server
        /// response reads it to know whom to act on.
        /// </summary>
        GuildMemberData _member;

        /// <summary>
        /// Full window height when the admin block is visible; DisplayMember subtracts the admin
        /// widget's height when that block is hidden.
        /// </summary>
        const int STARTING_HEIGHT = 233;
        /// <summary>
        /// Y position of the Okay button with the admin block visible; it moves up by the admin
        /// widget's height when that block is hidden.
        /// </summary>
        const float OKAY_Y = -120f;
        /// <summary>
        /// X position of the membership-length container when the viewer looks at their own entry;
        /// other members use x = 0.
        /// </summary>
        const float SELF_MEMBER_FOR_XOFFSET = -16f;

        /// <summary>
        /// Rank changes waiting for a confirmation answer. They are sent with wasWarned set to true
        /// on confirm and set to null on cancel. Each click handler replaces the array before use.
        /// </summary>
        ChangeMemberRankRequestData[] _stashedChanges;
        /// <summary>
        /// Request to enqueue again in Cleanup so that the popup that opened this one comes back.
        /// Null means nothing is queued.
        /// </summary>
        UIRequest _returnToData;

        #region Behaviour Functions

        /// <summary>
        /// Builds a name-to-component map of this object's hierarchy once and copies each entry
        /// into its typed field. A missing key throws KeyNotFoundException from the dictionary
        /// indexer. A component of another type becomes null through `as`.
        /// </summary>
        private void Awake()
        {
            Dictionary<string, Component> _UIComponents;
            InstaFinderUtils.DicAll(gameObject, out _UIComponents);

            CustomizeButton_BoxCollider2D = _UIComponents["CustomizeButton_BoxCollider2D"] as BoxCollider2D;
            GiftButton_BoxCollider2D = _UIComponents["GiftButton_BoxCollider2D"] as BoxCollider2D;
            DemoteButton_BoxCollider2D = _UIComponents["DemoteButton_BoxCollider2D"] as BoxCollider2D;
            PromoteButton_BoxCollider2D = _UIComponents["PromoteButton_BoxCollider2D"] as BoxCollider2D;
            KickButton_BoxCollider2D = _UIComponents["KickButton_BoxCollider2D"] as BoxCollider2D;
            OkayButton_BoxCollider2D = _UIComponents["OkayButton_BoxCollider2D"] as BoxCollider2D;
            PopupMemberDetails_PopupMemberDetails = _UIComponents["PopupMemberDetails_PopupMemberDetails"] as PopupMemberDetails;
            CustomizeButton_TinyButton = _UIComponents["CustomizeButton_TinyButton"] as TinyButton;
            GiftButton_TinyButton = _UIComponents["GiftButton_TinyButton"] as TinyButton;
            DemoteButton_TinyButton = _UIComponents["DemoteButton_TinyButton"] as TinyButton;
            PromoteButton_TinyButton = _UIComponents["PromoteButton_TinyButton"] as TinyButton;
            KickButton_TinyButton = _UIComponents["KickButton_TinyButton"] as TinyButton;
            OkayButton_TinyButton = _UIComponents["OkayButton_TinyButton"] as TinyButton;
            MemberName_TinyLabel = _UIComponents["MemberName_TinyLabel"] as TinyLabel;
            MemberDescription_TinyLabel = _UIComponents["MemberDescription_TinyLabel"] as TinyLabel;
            MemberForLabel_TinyLabel = _UIComponents["MemberForLabel_TinyLabel"] as TinyLabel;
            MembershipLengthLabel_TinyLabel = _UIComponents["MembershipLengthLabel_TinyLabel"] as TinyLabel;
            TrophyLabel_TinyLabel = _UIComponents["TrophyLabel_TinyLabel"] as TinyLabel;
            ContributionsLabel_TinyLabel = _UIComponents["ContributionsLabel_TinyLabel"] as TinyLabel;
            PowerUpsLabel_TinyLabel = _UIComponents["PowerUpsLabel_TinyLabel"] as TinyLabel;
            RaidsLabel_TinyLabel = _UIComponents["RaidsLabel_TinyLabel"] as TinyLabel;
            RecentMomentsTitle_TinyLabel = _UIComponents["RecentMomentsTitle_TinyLabel"] as TinyLabel;
            AdminTitle_TinyLabel = _UIComponents["AdminTitle_TinyLabel"] as TinyLabel;
            DemoteLabel_TinyLabel = _UIComponents["DemoteLabel_TinyLabel"] as TinyLabel;
            PromoteLabel_TinyLabel = _UIComponents["PromoteLabel_TinyLabel"] as TinyLabel;
            KickLabel_TinyLabel = _UIComponents["KickLabel_TinyLabel"] as TinyLabel;
            OkayLabel_TinyLabel = _UIComponents["OkayLabel_TinyLabel"] as TinyLabel;
            PopupMemberDetails_T = _UIComponents["PopupMemberDetails_T"] as Transform;
            BGDim_T = _UIComponents["BGDim_T"] as Transform;
            Window_T = _UIComponents["Window_T"] as Transform;
            Window_BG_T = _UIComponents["Window_BG_T"] as Transform;
            Content_T = _UIComponents["Content_T"] as Transform;
            MemberInformation_T = _UIComponents["MemberInformation_T"] as Transform;
            CustomizeButton_T = _UIComponents["CustomizeButton_T"] as Transform;
            RankIcon_T = _UIComponents["RankIcon_T"] as Transform;
            MemberName_T = _UIComponents["MemberName_T"] as Transform;
            MemberDescription_T = _UIComponents["MemberDescription_T"] as Transform;
            MemberInfo_BG_T = _UIComponents["MemberInfo_BG_T"] as Transform;
            MemberForContainer_T = _UIComponents["MemberForContainer_T"] as Transform;
            MemberForLabel_T = _UIComponents["MemberForLabel_T"] as Transform;
            MembershipLengthLabel_T = _UIComponents["MembershipLengthLabel_T"] as Transform;
            MemberContent_T = _UIComponents["MemberContent_T"] as Transform;
            TrophyIcon_T = _UIComponents["TrophyIcon_T"] as Transform;
            TrophyLabel_T = _UIComponents["TrophyLabel_T"] as Transform;
            MemberPortraitFrame_T = _UIComponents["MemberPortraitFrame_T"] as Transform;
            CharacterBG_T = _UIComponents["CharacterBG_T"] as Transform;
            MemberIcon_T = _UIComponents["MemberIcon_T"] as Transform;
            ContributionsLabel_T = _UIComponents["ContributionsLabel_T"] as Transform;
            ContributionsIcon_T = _UIComponents["ContributionsIcon_T"] as Transform;
            PowerUpsIcon_T = _UIComponents["PowerUpsIcon_T"] as Transform;
            PowerUpsLabel_T = _UIComponents["PowerUpsLabel_T"] as Transform;
            RaidsLabel_T = _UIComponents["RaidsLabel_T"] as Transform;
            RaidsIcon_T = _UIComponents["RaidsIcon_T"] as Transform;
            RecentMoments_T = _UIComponents["RecentMoments_T"] as Transform;
            RecentMomentsGrid_T = _UIComponents["RecentMomentsGrid_T"] as Transform;
            RecentMomentsScrollBar_T = _UIComponents["RecentMomentsScrollBar_T"] as Transform;
            RecentMomentsScrollBar_BG_T = _UIComponents["RecentMomentsScrollBar_BG_T"] as Transform;
            RecentMomentsScrollBar_FG_T = _UIComponents["RecentMomentsScrollBar_FG_T"] as Transform;
            RecentMomentsBg_T = _UIComponents["RecentMomentsBg_T"] as Transform;
            RecentMomentsTitle_T = _UIComponents["RecentMomentsTitle_T"] as Transform;
            GiftButton_T = _UIComponents["GiftButton_T"] as Transform;
            GiftIcon_T = _UIComponents["GiftIcon_T"] as Transform;
            AdminContent_T = _UIComponents["AdminContent_T"] as Transform;
            AdminTitle_T = _UIComponents["AdminTitle_T"] as Transform;
            DemoteButton_T = _UIComponents["DemoteButton_T"] as Transform;
            DemoteLabel_T = _UIComponents["DemoteLabel_T"] as Transform;
            PromoteButton_T = _UIComponents["PromoteButton_T"] as Transform;
            PromoteLabel_T = _UIComponents["PromoteLabel_T"] as Transform;
            KickButton_T = _UIComponents["KickButton_T"] as Transform;
            KickLabel_T = _UIComponents["KickLabel_T"] as Transform;
            Admin_Content_BG_T = _UIComponents["Admin_Content_BG_T"] as Transform;
            OkayButton_T = _UIComponents["OkayButton_T"] as Transform;
            OkayLabel_T = _UIComponents["OkayLabel_T"] as Transform;
            RecentMomentsScrollBar_UIEventListener = _UIComponents["RecentMomentsScrollBar_UIEventListener"] as UIEventListener;
            RecentMomentsGrid_UIGrid = _UIComponents["RecentMomentsGrid_UIGrid"] as UIGrid;
            MemberName_UILabel = _UIComponents["MemberName_UILabel"] as UILabel;
            MemberDescription_UILabel = _UIComponents["MemberDescription_UILabel"] as UILabel;
            MemberForLabel_UILabel = _UIComponents["MemberForLabel_UILabel"] as UILabel;
            MembershipLengthLabel_UILabel = _UIComponents["MembershipLengthLabel_UILabel"] as UILabel;
            TrophyLabel_UILabel = _UIComponents["TrophyLabel_UILabel"] as UILabel;
            ContributionsLabel_UILabel = _UIComponents["ContributionsLabel_UILabel"] as UILabel;
            PowerUpsLabel_UILabel = _UIComponents["PowerUpsLabel_UILabel"] as UILabel;
            RaidsLabel_UILabel = _UIComponents["RaidsLabel_UILabel"] as UILabel;
            RecentMomentsTitle_UILabel = _UIComponents["RecentMomentsTitle_UILabel"] as UILabel;
            AdminTitle_UILabel = _UIComponents["AdminTitle_UILabel"] as UILabel;
            DemoteLabel_UILabel = _UIComponents["DemoteLabel_UILabel"] as UILabel;
            PromoteLabel_UILabel = _UIComponents["PromoteLabel_UILabel"] as UILabel;
            KickLabel_UILabel = _UIComponents["KickLabel_UILabel"] as UILabel;
            OkayLabel_UILabel = _UIComponents["OkayLabel_UILabel"] as UILabel;
            PopupMemberDetails_UIPanel = _UIComponents["PopupMemberDetails_UIPanel"] as UIPanel;
            RecentMomentsScrollBar_UIPanel = _UIComponents["RecentMomentsScrollBar_UIPanel"] as UIPanel;
            RecentMomentsScrollBar_UIScrollBar = _UIComponents["RecentMomentsScrollBar_UIScrollBar"] as UIScrollBar;
            BGDim_UISprite = _UIComponents["BGDim_UISprite"] as UISprite;
            Window_BG_UISprite = _UIComponents["Window_BG_UISprite"] as UISprite;
            CustomizeButton_UISprite = _UIComponents["CustomizeButton_UISprite"] as UISprite;
            RankIcon_UISprite = _UIComponents["RankIcon_UISprite"] as UISprite;
            MemberInfo_BG_UISprite = _UIComponents["MemberInfo_BG_UISprite"] as UISprite;
            TrophyIcon_UISprite = _UIComponents["TrophyIcon_UISprite"] as UISprite;
            MemberPortraitFrame_UISprite = _UIComponents["MemberPortraitFrame_UISprite"] as UISprite;
            CharacterBG_UISprite = _UIComponents["CharacterBG_UISprite"] as UISprite;
            ContributionsIcon_UISprite = _UIComponents["ContributionsIcon_UISprite"] as UISprite;
            PowerUpsIcon_UISprite = _UIComponents["PowerUpsIcon_UISprite"] as UISprite;
            RaidsIcon_UISprite = _UIComponents["RaidsIcon_UISprite"] as UISprite;
            RecentMomentsScrollBar_BG_UISprite = _UIComponents["RecentMomentsScrollBar_BG_UISprite"] as UISprite;
            RecentMomentsScrollBar_FG_UISprite = _UIComponents["RecentMomentsScrollBar_FG_UISprite"] as UISprite;
            RecentMomentsBg_UISprite = _UIComponents["RecentMomentsBg_UISprite"] as UISprite;
            GiftButton_UISprite = _UIComponents["GiftButton_UISprite"] as UISprite;
            GiftIcon_UISprite = _UIComponents["GiftIcon_UISprite"] as UISprite;
            DemoteButton_UISprite = _UIComponents["DemoteButton_UISprite"] as UISprite;
            PromoteButton_UISprite = _UIComponents["PromoteButton_UISprite"] as UISprite;
            KickButton_UISprite = _UIComponents["KickButton_UISprite"] as UISprite;
            Admin_Content_BG_UISprite = _UIComponents["Admin_Content_BG_UISprite"] as UISprite;
            OkayButton_UISprite = _UIComponents["OkayButton_UISprite"] as UISprite;
            MemberIcon_UITexture = _UIComponents["MemberIcon_UITexture"] as UITexture;
            Window_UIWidget = _UIComponents["Window_UIWidget"] as UIWidget;
            Content_UIWidget = _UIComponents["Content_UIWidget"] as UIWidget;
            MemberInformation_UIWidget = _UIComponents["MemberInformation_UIWidget"] as UIWidget;
            AdminContent_UIWidget = _UIComponents["AdminContent_UIWidget"] as UIWidget;
        }

        #endregion

        #region UIRequest EXECUTE

        /// <summary>
        /// Only a UIMemberDetailsRequest changes the popup; any other request type is ignored, so
        /// the earlier content stays. The member is displayed before the return request is stored.
        /// </summary>
        public override void SetContent(UIRequest request)
        {
            if (request is UIMemberDetailsRequest)
            {
                UIMemberDetailsRequest memberRequest = request as UIMemberDetailsRequest;
                DisplayMember(memberRequest.member);
                _returnToData = memberRequest.returnTo;
            }
        }

        /// <summary>
        /// Redraws the whole popup for one member. It is also called again after a rank change
        /// succeeds, so every branch sets every callback it owns, and callbacks from the previous
        /// member do not carry over.
        /// </summary>
        void DisplayMember(GuildMemberData member)
        {
            _member = member;

            // Converts the stored seconds into a TimeSpan for the localized length label; for
            // example, 90000 seconds becomes 1 day and 1 hour.
            TimeSpan s = TimeSpan.FromSeconds(_member.membershipLengthInSeconds);

            // True when the viewer opened their own entry. It hides the admin block and swaps the
            // Gift button for the Customize button.
            bool isSelf = PlayerManager.PlayerId == _member.playerId;

            MemberName_UILabel.text = _member.displayData.name;
            MemberDescription_UILabel.text = LocalizationManager.GetLevelAndClassString(_member.displayData.level,
                                                                            _member.displayData.classDefId);
            RankIcon_UISprite.spriteName = _member.rank.GetRankIcon();
            TrophyLabel_UILabel.text = _member.trophies.ToString();
            ContributionsLabel_UILabel.text = _member.goldContributed.ToString();
            RaidsLabel_UILabel.text = _member.raidsStarted.ToString();
            PowerUpsLabel_UILabel.text = _member.powerupsBought.ToString();
            MembershipLengthLabel_UILabel.text = s.LocalizedFormattedSpan();
            MemberInfo_BG_UISprite.spriteName = _member.bannerSpriteName;

            // The viewer's own rank decides whether any admin action is offered.
            GuildRank selfRank = PlayerManager.GuildMemberData.rank;
            bool isLeaderOrCommander =  selfRank == GuildRank.Leader || selfRank == GuildRank.Commander;

            // The admin block is hidden for three cases: the viewer is neither Leader nor
            // Commander, the target is the Leader, or the target is the viewer. For example, a
            // Commander viewing a Captain gets the admin block, and a Commander viewing the Leader
            // does not.
            if (!isLeaderOrCommander || _member.rank == GuildRank.Leader || isSelf)
            {
                AdminContent_UIWidget.gameObject.SetActive(false);
                // Shrinks the window by the admin widget's height, which can still be read after
                // the object is turned off. For example, if that height were 80, the window would
                // become 233 − 80 = 153 tall.
                Window_BG_UISprite.SetDimensions(Window_BG_UISprite.width, STARTING_HEIGHT - AdminContent_UIWidget.height);
                // Moves the Okay button up by the same height so it stays at the bottom of the
                // shorter window; with a height of 80 it would sit at −120 + 80 = −40.
                OkayButton_T.localPosition = new Vector3(0, OKAY_Y + AdminContent_UIWidget.height);

                // Removes the admin callbacks so a hidden button cannot act on this member.
                PromoteButton_TinyButton.clickCallback = null;
                DemoteButton_TinyButton.clickCallback = null;
                KickButton_TinyButton.clickCallback = null;
            }
            else
            {
                // Restores the full height and the Okay position, because an earlier display may
                // have shrunk them.
                AdminContent_UIWidget.gameObject.SetActive(true);
                Window_BG_UISprite.SetDimensions(Window_BG_UISprite.width, STARTING_HEIGHT);
                OkayButton_T.localPosition = new Vector3(0, OKAY_Y);

                PromoteButton_TinyButton.clickCallback = PromoteMemberClick;
                KickButton_TinyButton.clickCallback = KickMemberClick;

                // A Member gets no demote action: the button is disabled and has no callback.
                // Captain and Commander get DemoteMemberClick.
                if (_member.rank == GuildRank.Member)
                {
                    DemoteButton_TinyButton.clickCallback = null;
                    DemoteButton_TinyButton.EnableButton(false);
                }
                else
                {
                    DemoteButton_TinyButton.clickCallback = DemoteMemberClick;
                    DemoteButton_TinyButton.EnableButton(true);
                }
            }

            // The viewer's own entry gets the Customize button and the shifted membership
            // container; everyone else gets the Gift button and x = 0.
            if (isSelf)
            {
                MemberForContainer_T.localPosition = new Vector3(SELF_MEMBER_FOR_XOFFSET, 0f, 0f);
                CustomizeButton_TinyButton.clickCallback = EditDetailsClick;

                CustomizeButton_T.gameObject.SetActive(true);
                GiftButton_TinyButton.gameObject.SetActive(false);
                GiftButton_TinyButton.clickCallback = null;
            }
            else
            {
                MemberForContainer_T.localPosition = Vector3.zero;
                CustomizeButton_TinyButton.clickCallback = null;

                CustomizeButton_T.gameObject.SetActive(false);
                GiftButton_TinyButton.gameObject.SetActive(true);
                GiftButton_TinyButton.clickCallback = GiftMember;
            }
            // Okay always closes the popup, which leads to Cleanup.
            OkayButton_TinyButton.clickCallback = Close;

            // Switches the shared display character to this member's appearance; Cleanup switches
            // it back to the viewer's own data.
            Game.displayPlayer.SetDisplayData(_member.displayData, "FrontIdle", 1, false, true);
        }

        /// <summary>
        /// Restores the viewer's own look on the shared display character after a 0.2 second delay
        /// instead of at once. It then re-queues the opening popup if one was given.
        /// </summary>
        public override void Cleanup()
        {
            Game.DelayedFunction(() => {
                Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "FrontIdle", 1, false, true);
            }, 0.2f);

            if(_returnToData != null)
            {
                UI.PopupRequests.Enqueue(_returnToData);
            }
        }

        /// <summary>
        /// Sends a single change with no confirmation, and only for a Commander or a Captain. The
        /// new rank is the current rank's integer value plus one; for example, a Captain is sent
        /// the Captain value + 1. Other ranks do nothing.
        /// </summary>
        void DemoteMemberClick()
        {
            GuildRank memberRank = _member.rank;
            if (memberRank == GuildRank.Commander || memberRank == GuildRank.Captain)
            {
                _stashedChanges = new ChangeMemberRankRequestData[1];
                _stashedChanges[0] = new ChangeMemberRankRequestData { memberId = _member.playerId, newMemberRank = (int)_member.rank + 1 };
                SendMemberRankChangeRequest(_stashedChanges);
            }
        }

        void PromoteMemberClick()
        {
            // Promotion depends on the target's current rank. Moving someone into the Leader or
            // Commander seat also moves that seat's holder down, so those cases need a
            // confirmation first. Other promotions go straight to the server.
            switch (_member.rank)
            {
                case GuildRank.Commander:
                    // The change holds two entries: the viewer becomes Commander and the target
                    // becomes Leader. The entries wait in _stashedChanges until the dialog
                    // answers.
                    _stashedChanges = new ChangeMemberRankRequestData[2];
                    _stashedChanges[0] = new ChangeMemberRankRequestData { memberId = PlayerManager.GuildMemberData.playerId, newMemberRank = (int)GuildRank.Commander };
                    _stashedChanges[1] = new ChangeMemberRankRequestData { memberId = _member.playerId, newMemberRank = (int)GuildRank.Leader };

                    // Fills the localized warning text by replacing its placeholders with the
                    // localized rank names and the target's name.
                    string body = LocalizationManager.GetText("ui_guild_member_details_derank_leader_warning_body");
                    body = body.Replace("{LEADER}", GuildRank.Leader.Localized());
                    body = body.Replace("{COMMANDER}", GuildRank.Commander.Localized());
                    body = body.Replace("{COMMANDERNAME}", _member.displayData.name);

                    ConfirmRequest confirmRequest = new ConfirmRequest
                    {
                        title = LocalizationManager.GetText("ui_guild_member_details_derank_title"),
                        body = body,
                        confirmCallBack = SendStashedRankChanges,
                        noCallBack = AbandonStashedChanges
                    };

                    UI.ShowConfirmation(confirmRequest);
                    // Closes this popup right after the dialog opens. Confirm sends the stash;
                    // cancel reopens a fresh popup through AbandonStashedChanges.
                    Close();
                    break;
                case GuildRank.Captain:
                    // When a Commander exists, promoting a Captain means two changes: the current
                    // Commander drops to Captain and the target becomes Commander. With no
                    // Commander, only the target changes and no confirmation is shown.
                    GuildMemberData commander = PlayerManager.GuildData.GetCommander();
                    if (commander != null)
                    {
                        _stashedChanges = new ChangeMemberRankRequestData[2];
                        _stashedChanges[0] = new ChangeMemberRankRequestData { memberId = commander.playerId, newMemberRank = (int)GuildRank.Captain };
                        _stashedChanges[1] = new ChangeMemberRankRequestData { memberId = _member.playerId, newMemberRank = (int)GuildRank.Commander };

                        string body2 = LocalizationManager.GetText("ui_guild_member_details_derank_commander_warning_body");
                        body2 = body2.Replace("{COMMANDER}", GuildRank.Commander.Localized());
                        body2 = body2.Replace("{COMMANDERNAME}", commander.displayData.name);
                        body2 = body2.Replace("{CAPTAINNAME}", _member.displayData.name);

                        confirmRequest = new ConfirmRequest
                        {
                            title = LocalizationManager.GetText("ui_guild_member_details_derank_title"),
                            body = body2,
                            confirmCallBack = SendStashedRankChanges,
                            noCallBack = AbandonStashedChanges
                        };

                        UI.ShowConfirmation(confirmRequest);
                        Close();
                    }
                    else
                    {
                        // No Commander to displace, so the single change is sent right away with
                        // wasWarned false, and the response redraws this popup in place.
                        _stashedChanges = new ChangeMemberRankRequestData[1];
                        _stashedChanges[0] = new ChangeMemberRankRequestData { memberId = _member.playerId, newMemberRank = (int)GuildRank.Commander };
                        SendMemberRankChangeRequest(_stashedChanges);
                    }
                    break;
                // Member to Captain displaces nobody, so it is sent at once.
                case GuildRank.Member:
                    _stashedChanges = new ChangeMemberRankRequestData[1];
                    _stashedChanges[0] = new ChangeMemberRankRequestData { memberId = _member.playerId, newMemberRank = (int)GuildRank.Captain };
                    SendMemberRankChangeRequest(_stashedChanges);
                    break;
                // The Leader has no higher rank, so nothing happens; DisplayMember hides the admin
                // block for a Leader target in any case.
                case GuildRank.Leader:
                    break;
            }
        }

        /// <summary>
        /// Confirm callback for a rank warning. Marking the request as warned makes the response
        /// path reopen the popup, because this instance was closed when the dialog opened.
        /// </summary>
        void SendStashedRankChanges()
        {
            SendMemberRankChangeRequest(_stashedChanges, true);
        }

        /// <summary>
        /// Confirm callback for the kick dialog. Despite the name, it reads _member and not the
        /// stash.
        /// </summary>
        void SendStashedMemberChanges()
        {
            SendMemberRemoveRequest(_member.playerId);
        }

        /// <summary>
        /// Cancel callback shared by the rank and kick dialogs. It drops the stash and reopens the
        /// details for the same member, with null as the return request.
        /// </summary>
        void AbandonStashedChanges()
        {
            _stashedChanges = null;
            UI.ShowMemberDetailsPopup(_member, null);
        }

        #endregion

        /// <summary>
        /// Wraps the changes, the current guild id and the warned flag into a call to the server's
        /// rank-change function. The result arrives in OnSendMemberRankChangeResponse.
        /// </summary>
        void SendMemberRankChangeRequest(ChangeMemberRankRequestData[] memberChanges, bool wasWarned = false)
        {
            var request = new ChangeMemberRankRequest
            {
                changedMembers = memberChanges,
                guildId = PlayerManager.GuildData.id,
                wasWarned = wasWarned,
                function = "GuildService.ChangeMembersRank",
            };

            ServerManager.SendRequest(request, OnSendMemberRankChangeResponse, null);
        }

        /// <summary>
        /// Does nothing unless the server reports success. On success, it first applies the changes
        /// to the local guild data and then finds the entry for the displayed member.
        /// </summary>
        void OnSendMemberRankChangeResponse(string responseJson)
        {
            var response = JsonUtility.FromJson<ChangeMemberRankResponse>(responseJson);
            if (response.success)
            {
                // updatedMembers is read with the same index i as response.changedMembers, so the
                // two arrays must line up entry by entry.
                GuildMemberData[] updatedMembers = PlayerManager.GuildData.UpdateGuildMemberRankDifferences(response.changedMembers);
                for (int i = 0; i < response.changedMembers.Length; i++)
                {
                    if (response.changedMembers[i].memberId == _member.playerId)
                    {
                        // A warned change came through a confirmation dialog that had closed this
                        // popup, so the details are shown again as a new popup. An unwarned change
                        // redraws this open instance.
                        if (response.wasWarned)
                        {
                            UI.ShowMemberDetailsPopup(updatedMembers[i], null);
                        }
                        else
                        {
                            DisplayMember(updatedMembers[i]);
                        }
                        break;
                    }
                }
                // Refreshes the guild screen on every successful change, including one where the
                // displayed member is not in the response.
                InnerScreenGuild.instance.RefreshMainContent();
            }
        }

        /// <summary>
        /// Asks the server to remove one member from the current guild. The result arrives in
        /// OnSendMemberRemoveResponse.
        /// </summary>
        void SendMemberRemoveRequest(int memberIdToRemove)
        {
            var request = new RemoveGuildMemberRequest
            {
                memberId = memberIdToRemove,
                guildId = PlayerManager.GuildData.id,
                function = "GuildService.RemoveMember",
            };

            ServerManager.SendRequest(request, OnSendMemberRemoveResponse, null);
        }

        /// <summary>
        /// On success, removes the member from the local guild data and refreshes the guild screen.
        /// No details popup is reopened, because the popup closed when the kick dialog opened.
        /// </summary>
        void OnSendMemberRemoveResponse(string responseJson)
        {
            var response = JsonUtility.FromJson<RemoveGuildMemberResponse>(responseJson);
            if (response.success)
            {
                PlayerManager.GuildData.UpdateGuildMemberRemoval(response.memberId);
                InnerScreenGuild.instance.RefreshMainContent();
            }
        }

        /// <summary>
        /// Always asks for confirmation before a kick. It fills the member's name into the warning
        /// text and closes this popup, and the dialog's callbacks take over from there.
        /// </summary>
        void KickMemberClick()
        {
            string body = LocalizationManager.GetText("ui_guild_member_details_kick_warning_body");
            body = body.Replace("{MEMBERNAME}", _member.displayData.name);

            ConfirmRequest confirmRequest = new ConfirmRequest
            {
                title = LocalizationManager.GetText("ui_guild_member_details_kick_warning_title"),
                body = body,
                confirmCallBack = SendStashedMemberChanges,
                noCallBack = AbandonStashedChanges
            };

            UI.ShowConfirmation(confirmRequest);
            Close();
        }

        /// <summary>
        /// Opens the banner-selection popup with a details request for this member, typed as a
        /// popup of the PopupMemberDetails subtype.
        /// </summary>
        void EditDetailsClick()
        {
            UIMemberDetailsRequest request = new UIMemberDetailsRequest
            {
                type = UIType.Popup,
                subType = UISubType.PopupMemberDetails,
                member = _member,
            };
            UI.ShowBannerSelectPopup(request);
        }

        void GiftMember()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        #region INTRO AND OUTRO
        /// <summary>
        /// Waits a single frame and then ends, so the popup appears without an animated transition.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            yield return null;
        }

        /// <summary>
        /// Also ends after one frame, so closing has no animated transition either.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            yield return null;
        }

        #endregion
    }
}
