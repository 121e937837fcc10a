/*
 * Drives a tabbed handbook screen with five tabs (achievements, beastiary, key items, perks and
 * mail), showing only the content of the selected tab. Awake fills every widget reference by name
 * from a component dictionary, and Init does one-time setup (tab icon tweens, tab click callbacks,
 * the per-tab lazy-init table and the static instance) before reselecting the current tab on every
 * open. SetSelectedTab is the hub: it swaps tab visuals and content, builds a tab through
 * InitializeTab the first time it is shown, then refreshes only that tab. Key-item toggles and
 * achievement claims are sent to the server and share the makingServerRequest busy flag, while
 * mail actions keep an in-flight flag on each message. Each response handler parses the JSON
 * reply, writes the server's values into PlayerManager state and redraws the affected slots.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    /// <summary>
    /// Handbook screen component. Every NonSerialized field below is excluded from Unity
    /// serialization and is assigned at runtime in Awake or by later setup code. The static
    /// instance field is set the first time Init runs.
    /// </summary>
    public class InnerScreenBook : UIInnerScreen
    {
        /// <summary>
        /// Widget references grouped by component type. Each is named after a scene object plus a
        /// component type, and Awake assigns each one through InstaFinderUtils.SetField, passing a
        /// key string identical to the field name. Renaming a field means changing that key string
        /// to match.
        /// </summary>
        [NonSerialized] public BoxCollider2D AddedScrollCollider1_BoxCollider2D;
        [NonSerialized] public BoxCollider2D AddedScrollCollider2_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Close_BoxCollider2D;
        [NonSerialized] public BoxCollider2D TabKeyItems_BoxCollider2D;
        [NonSerialized] public BoxCollider2D TabAchievements_BoxCollider2D;
        [NonSerialized] public BoxCollider2D TabPerks_BoxCollider2D;
        [NonSerialized] public BoxCollider2D TabBeastiary_BoxCollider2D;
        [NonSerialized] public BoxCollider2D TabMail_BoxCollider2D;
        [NonSerialized] public BoxCollider2D NewsIcon_BoxCollider2D;
        [NonSerialized] public BoxCollider2D MailListingScrollBar_FG_BoxCollider2D;
        [NonSerialized] public BoxCollider2D MessageBody_BoxCollider2D;
        [NonSerialized] public BoxCollider2D MailBodyScrollBar_FG_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Action2Button_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Action1Button_BoxCollider2D;
        [NonSerialized] public BoxCollider2D AchievScrollBar_FG_BoxCollider2D;
        [NonSerialized] public BoxCollider2D AchievGrid_BoxCollider2D;
        [NonSerialized] public BoxCollider2D SecretIcon_BoxCollider2D;
        [NonSerialized] public BoxCollider2D KeyItemScrollBar_FG_BoxCollider2D;
        [NonSerialized] public BoxCollider2D KeyItemGrid_BoxCollider2D;
        [NonSerialized] public BoxCollider2D PerkScrollBar_FG_BoxCollider2D;
        [NonSerialized] public BoxCollider2D PerkGrid_BoxCollider2D;
        [NonSerialized] public BoxCollider2D PerksActiveIcon_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Beastiary_MonsterIcon_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Beastiary_Skull_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Beastiary_Skull2_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Beastiary_BeastGrid_BoxCollider2D;
        [NonSerialized] public BoxCollider2D Beastiary_KilledByIcon_BoxCollider2D;
        [NonSerialized] public InnerScreenBook InnerScreenBook_InnerScreenBook;
        [NonSerialized] public SpringPanel MailListingScroll_SpringPanel;
        [NonSerialized] public TinyButton Close_TinyButton;
        [NonSerialized] public TinyButton TabKeyItems_TinyButton;
        [NonSerialized] public TinyButton TabAchievements_TinyButton;
        [NonSerialized] public TinyButton TabPerks_TinyButton;
        [NonSerialized] public TinyButton TabBeastiary_TinyButton;
        [NonSerialized] public TinyButton TabMail_TinyButton;
        [NonSerialized] public TinyButton NewsIcon_TinyButton;
        [NonSerialized] public TinyButton Action2Button_TinyButton;
        [NonSerialized] public TinyButton Action1Button_TinyButton;
        [NonSerialized] public TinyButton SecretIcon_TinyButton;
        [NonSerialized] public TinyButton PerksActiveIcon_TinyButton;
        [NonSerialized] public TinyButton Beastiary_MonsterIcon_TinyButton;
        [NonSerialized] public TinyButton Beastiary_Skull_TinyButton;
        [NonSerialized] public TinyButton Beastiary_Skull2_TinyButton;
        [NonSerialized] public TinyButton Beastiary_KilledByIcon_TinyButton;
        [NonSerialized] public TinyCenterOnChild MailListingGrid_TinyCenterOnChild;
        [NonSerialized] public TinyLabel Title_TinyLabel;
        [NonSerialized] public TinyLabel NewMessagesLabel_TinyLabel;
        [NonSerialized] public TinyLabel NewMessagesAmountLabel_TinyLabel;
        [NonSerialized] public TinyLabel AgeLabel_TinyLabel;
        [NonSerialized] public TinyLabel ItemLabel_TinyLabel;
        [NonSerialized] public TinyLabel SubjectLabel_TinyLabel;
        [NonSerialized] public TinyLabel MessageTitleLabel_TinyLabel;
        [NonSerialized] public TinyLabel ActionDescriptionLabel_TinyLabel;
        [NonSerialized] public TinyLabel Action2Label_TinyLabel;
        [NonSerialized] public TinyLabel Action1Label_TinyLabel;
        [NonSerialized] public TinyLabel RetentionWarningLabel_TinyLabel;
        [NonSerialized] public TinyLabel SecretCount_LBL_TinyLabel;
        [NonSerialized] public TinyLabel PerksActiveVal_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_FoundIn_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterScore_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_FoundInVal_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterName_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterSubtitle_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterKillsVal_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterKilledBy_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterKilledByVal_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterStrongVs_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterWeakVs_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MonsterDesc_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_MasteryTitle_TinyLabel;
        [NonSerialized] public TinyLabel Beastiary_PageCount_TinyLabel;
        [NonSerialized] public TinyUIAnim KeyItemNotificationIcon_TinyUIAnim;
        [NonSerialized] public TinyUIAnim AchievementNotificationIcon_TinyUIAnim;
        [NonSerialized] public TinyUIAnim PerksNotificationIcon_TinyUIAnim;
        [NonSerialized] public TinyUIAnim BeastNotificationIcon_TinyUIAnim;
        [NonSerialized] public TinyUIAnim MailNotificationIcon_TinyUIAnim;
        [NonSerialized] public TinyUIAnim StatusNotification_TinyUIAnim;
        [NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
        [NonSerialized] public TinyUIAnim Beastiary_Skull2_TinyUIAnim;
        [NonSerialized] public Transform InnerScreenBook_T;
        [NonSerialized] public Transform Main_T;
        [NonSerialized] public Transform AddedScrollCollider1_T;
        [NonSerialized] public Transform AddedScrollCollider2_T;
        [NonSerialized] public Transform Close_T;
        [NonSerialized] public Transform CloseIcon_T;
        [NonSerialized] public Transform Title_T;
        [NonSerialized] public Transform BGTop_T;
        [NonSerialized] public Transform TopTabGrid_T;
        [NonSerialized] public Transform TabKeyItems_T;
        [NonSerialized] public Transform TabKeyItems_Icon_T;
        [NonSerialized] public Transform KeyItemNotificationIcon_T;
        [NonSerialized] public Transform TabAchievements_T;
        [NonSerialized] public Transform TabAchievements_Icon_T;
        [NonSerialized] public Transform AchievementNotificationIcon_T;
        [NonSerialized] public Transform TabPerks_T;
        [NonSerialized] public Transform TabPerks_Icon_T;
        [NonSerialized] public Transform PerksNotificationIcon_T;
        [NonSerialized] public Transform TabBeastiary_T;
        [NonSerialized] public Transform TabBeastiary_Icon_T;
        [NonSerialized] public Transform BeastNotificationIcon_T;
        [NonSerialized] public Transform TabMail_T;
        [NonSerialized] public Transform TabMail_Icon_T;
        [NonSerialized] public Transform MailNotificationIcon_T;
        [NonSerialized] public Transform AllContent_T;
        [NonSerialized] public Transform ContentMail_T;
        [NonSerialized] public Transform HeaderFrame_T;
        [NonSerialized] public Transform NewsIcon_T;
        [NonSerialized] public Transform StatusNotification_T;
        [NonSerialized] public Transform BodyFrame_T;
        [NonSerialized] public Transform MailFrame_T;
        [NonSerialized] public Transform NewMessagesSection_T;
        [NonSerialized] public Transform NewMessagesLabel_T;
        [NonSerialized] public Transform NewMessagesAmountLabel_T;
        [NonSerialized] public Transform MailColumnsFrame_T;
        [NonSerialized] public Transform AgeLabel_T;
        [NonSerialized] public Transform ItemLabel_T;
        [NonSerialized] public Transform SubjectLabel_T;
        [NonSerialized] public Transform MailboxInset_T;
        [NonSerialized] public Transform MailListingScroll_T;
        [NonSerialized] public Transform MailListingGrid_T;
        [NonSerialized] public Transform MailListingScrollBar_T;
        [NonSerialized] public Transform MailListingScrollBar_BG_T;
        [NonSerialized] public Transform MailListingScrollBar_FG_T;
        [NonSerialized] public Transform LeftFiligree_T;
        [NonSerialized] public Transform RightFiligree_T;
        [NonSerialized] public Transform Fade_T;
        [NonSerialized] public Transform Fade1_T;
        [NonSerialized] public Transform MailViewerSection_T;
        [NonSerialized] public Transform MessageTitle_T;
        [NonSerialized] public Transform MessageTitleLabel_T;
        [NonSerialized] public Transform MessageBody_T;
        [NonSerialized] public Transform MessageBodyLabel_T;
        [NonSerialized] public Transform MailBodyScrollBar_T;
        [NonSerialized] public Transform MailBodyScrollBar_BG_T;
        [NonSerialized] public Transform MailBodyScrollBar_FG_T;
        [NonSerialized] public Transform Overlay_0_T;
        [NonSerialized] public Transform Overlay_1_T;
        [NonSerialized] public Transform ActionSection_T;
        [NonSerialized] public Transform ActionDescriptionLabel_T;
        [NonSerialized] public Transform Spinner_T;
        [NonSerialized] public Transform ActionsGrid_T;
        [NonSerialized] public Transform Action2Button_T;
        [NonSerialized] public Transform Action2Label_T;
        [NonSerialized] public Transform Action1Button_T;
        [NonSerialized] public Transform Action1Label_T;
        [NonSerialized] public Transform RetentionWarningLabel_T;
        [NonSerialized] public Transform ContentAchiev_T;
        [NonSerialized] public Transform ContentAchiev_BG_T;
        [NonSerialized] public Transform AchievScrollBar_T;
        [NonSerialized] public Transform AchievFrameFade_T;
        [NonSerialized] public Transform AchievFrameFade1_T;
        [NonSerialized] public Transform AchievScrollBar_BG_T;
        [NonSerialized] public Transform AchievScrollBar_FG_T;
        [NonSerialized] public Transform AchievScroll_T;
        [NonSerialized] public Transform AchievGrid_T;
        [NonSerialized] public Transform SecretCount_T;
        [NonSerialized] public Transform SecretCount_LBL_T;
        [NonSerialized] public Transform SecretIcon_T;
        [NonSerialized] public Transform ContentKeyItem_T;
        [NonSerialized] public Transform ContentKeyItem_BG_T;
        [NonSerialized] public Transform KeyItemScrollBar_T;
        [NonSerialized] public Transform KeyItemFrameFade_T;
        [NonSerialized] public Transform KeyItemFrameFade1_T;
        [NonSerialized] public Transform KeyItemScrollBar_BG_T;
        [NonSerialized] public Transform KeyItemScrollBar_FG_T;
        [NonSerialized] public Transform KeyItemScroll_T;
        [NonSerialized] public Transform KeyItemGrid_T;
        [NonSerialized] public Transform ContentPerks_T;
        [NonSerialized] public Transform ContentKeyPerks_BG_T;
        [NonSerialized] public Transform PerkScrollBar_T;
        [NonSerialized] public Transform PerkFrameFade_T;
        [NonSerialized] public Transform PerkFrameFade1_T;
        [NonSerialized] public Transform PerkScrollBar_BG_T;
        [NonSerialized] public Transform PerkScrollBar_FG_T;
        [NonSerialized] public Transform PerkScroll_T;
        [NonSerialized] public Transform PerkGrid_T;
        [NonSerialized] public Transform PerksActiveIcon_T;
        [NonSerialized] public Transform PerksActiveVal_T;
        [NonSerialized] public Transform ContentCards_T;
        [NonSerialized] public Transform ContentKeyCards_BG_T;
        [NonSerialized] public Transform ContentBeastiary_T;
        [NonSerialized] public Transform DividerPanel_T;
        [NonSerialized] public Transform Divider_T;
        [NonSerialized] public Transform Beastiary_BG_T;
        [NonSerialized] public Transform Beastiary_TopBG_T;
        [NonSerialized] public Transform Beastiary_DescBG_T;
        [NonSerialized] public Transform Beastiary_MonsterFrame_T;
        [NonSerialized] public Transform Beastiary_MonsterIcon_T;
        [NonSerialized] public Transform Beastiary_FoundIn_T;
        [NonSerialized] public Transform Beastiary_Skull_T;
        [NonSerialized] public Transform Beastiary_Skull2_T;
        [NonSerialized] public Transform Beastiary_MonsterScore_T;
        [NonSerialized] public Transform Beastiary_FoundInVal_T;
        [NonSerialized] public Transform Beastiary_MonsterName_T;
        [NonSerialized] public Transform Beastiary_MonsterSubtitle_T;
        [NonSerialized] public Transform Beastiary_MonsterKillsVal_T;
        [NonSerialized] public Transform Beastiary_MonsterKilledBy_T;
        [NonSerialized] public Transform Beastiary_MonsterKilledByVal_T;
        [NonSerialized] public Transform Beastiary_MonsterStrongVs_T;
        [NonSerialized] public Transform Beastiary_MonsterStrongGrid_T;
        [NonSerialized] public Transform Beastiary_MonsterWeakVs_T;
        [NonSerialized] public Transform Beastiary_MonsterWeakGrid_T;
        [NonSerialized] public Transform Beastiary_MonsterDesc_T;
        [NonSerialized] public Transform Beastiary_Mastery_T;
        [NonSerialized] public Transform Beastiary_MasteryBG_T;
        [NonSerialized] public Transform Beastiary_MasteryTitle_T;
        [NonSerialized] public Transform Beastiary_MasteryDiamond1_T;
        [NonSerialized] public Transform Beastiary_MasteryDiamond2_T;
        [NonSerialized] public Transform Beastiary_MasteryGrid_T;
        [NonSerialized] public Transform Beastiary_BeastPages_T;
        [NonSerialized] public Transform Beastiary_BeastGrid_T;
        [NonSerialized] public Transform Beastiary_MiniSelectionGrid_T;
        [NonSerialized] public Transform Beastiary_PageCount_T;
        [NonSerialized] public Transform Beastiary_KilledByIcon_T;
        [NonSerialized] public UICenterOnChild Beastiary_BeastGrid_UICenterOnChild;
        [NonSerialized] public UIDragScrollView AddedScrollCollider1_UIDragScrollView;
        [NonSerialized] public UIDragScrollView AddedScrollCollider2_UIDragScrollView;
        [NonSerialized] public UIDragScrollView AchievGrid_UIDragScrollView;
        [NonSerialized] public UIDragScrollView KeyItemGrid_UIDragScrollView;
        [NonSerialized] public UIDragScrollView PerkGrid_UIDragScrollView;
        [NonSerialized] public UIDragScrollView Beastiary_BeastGrid_UIDragScrollView;
        [NonSerialized] public UIEventListener MailListingScrollBar_UIEventListener;
        [NonSerialized] public UIEventListener MailBodyScrollBar_UIEventListener;
        [NonSerialized] public UIGrid TopTabGrid_UIGrid;
        [NonSerialized] public UIGrid MailListingGrid_UIGrid;
        [NonSerialized] public UIGrid ActionsGrid_UIGrid;
        [NonSerialized] public UIGrid AchievGrid_UIGrid;
        [NonSerialized] public UIGrid KeyItemGrid_UIGrid;
        [NonSerialized] public UIGrid PerkGrid_UIGrid;
        [NonSerialized] public UIGrid Beastiary_MonsterStrongGrid_UIGrid;
        [NonSerialized] public UIGrid Beastiary_MonsterWeakGrid_UIGrid;
        [NonSerialized] public UIGrid Beastiary_MasteryGrid_UIGrid;
        [NonSerialized] public UIGrid Beastiary_BeastGrid_UIGrid;
        [NonSerialized] public UIGrid Beastiary_MiniSelectionGrid_UIGrid;
        [NonSerialized] public UILabel Title_UILabel;
        [NonSerialized] public UILabel NewMessagesLabel_UILabel;
        [NonSerialized] public UILabel NewMessagesAmountLabel_UILabel;
        [NonSerialized] public UILabel AgeLabel_UILabel;
        [NonSerialized] public UILabel ItemLabel_UILabel;
        [NonSerialized] public UILabel SubjectLabel_UILabel;
        [NonSerialized] public UILabel MessageTitleLabel_UILabel;
        [NonSerialized] public UILabel MessageBodyLabel_UILabel;
        [NonSerialized] public UILabel ActionDescriptionLabel_UILabel;
        [NonSerialized] public UILabel Action2Label_UILabel;
        [NonSerialized] public UILabel Action1Label_UILabel;
        [NonSerialized] public UILabel RetentionWarningLabel_UILabel;
        [NonSerialized] public UILabel SecretCount_LBL_UILabel;
        [NonSerialized] public UILabel PerksActiveVal_UILabel;
        [NonSerialized] public UILabel Beastiary_FoundIn_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterScore_UILabel;
        [NonSerialized] public UILabel Beastiary_FoundInVal_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterName_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterSubtitle_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterKillsVal_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterKilledBy_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterKilledByVal_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterStrongVs_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterWeakVs_UILabel;
        [NonSerialized] public UILabel Beastiary_MonsterDesc_UILabel;
        [NonSerialized] public UILabel Beastiary_MasteryTitle_UILabel;
        [NonSerialized] public UILabel Beastiary_PageCount_UILabel;
        [NonSerialized] public UIPanel MailListingScroll_UIPanel;
        [NonSerialized] public UIPanel MailListingScrollBar_UIPanel;
        [NonSerialized] public UIPanel MailBodyScrollBar_UIPanel;
        [NonSerialized] public UIPanel AchievScrollBar_UIPanel;
        [NonSerialized] public UIPanel AchievScroll_UIPanel;
        [NonSerialized] public UIPanel KeyItemScrollBar_UIPanel;
        [NonSerialized] public UIPanel KeyItemScroll_UIPanel;
        [NonSerialized] public UIPanel PerkScrollBar_UIPanel;
        [NonSerialized] public UIPanel PerkScroll_UIPanel;
        [NonSerialized] public UIPanel DividerPanel_UIPanel;
        [NonSerialized] public UIPanel Beastiary_BeastPages_UIPanel;
        [NonSerialized] public UIScrollBar MailListingScrollBar_UIScrollBar;
        [NonSerialized] public UIScrollBar MailBodyScrollBar_UIScrollBar;
        [NonSerialized] public UIScrollBar AchievScrollBar_UIScrollBar;
        [NonSerialized] public UIScrollBar KeyItemScrollBar_UIScrollBar;
        [NonSerialized] public UIScrollBar PerkScrollBar_UIScrollBar;
        [NonSerialized] public UIScrollView MailListingScroll_UIScrollView;
        [NonSerialized] public UIScrollView AchievScroll_UIScrollView;
        [NonSerialized] public UIScrollView KeyItemScroll_UIScrollView;
        [NonSerialized] public UIScrollView PerkScroll_UIScrollView;
        [NonSerialized] public UIScrollView Beastiary_BeastPages_UIScrollView;
        [NonSerialized] public UISprite Close_UISprite;
        [NonSerialized] public UISprite CloseIcon_UISprite;
        [NonSerialized] public UISprite BGTop_UISprite;
        [NonSerialized] public UISprite TabKeyItems_UISprite;
        [NonSerialized] public UISprite TabKeyItems_Icon_UISprite;
        [NonSerialized] public UISprite KeyItemNotificationIcon_UISprite;
        [NonSerialized] public UISprite TabAchievements_UISprite;
        [NonSerialized] public UISprite TabAchievements_Icon_UISprite;
        [NonSerialized] public UISprite AchievementNotificationIcon_UISprite;
        [NonSerialized] public UISprite TabPerks_UISprite;
        [NonSerialized] public UISprite TabPerks_Icon_UISprite;
        [NonSerialized] public UISprite PerksNotificationIcon_UISprite;
        [NonSerialized] public UISprite TabBeastiary_UISprite;
        [NonSerialized] public UISprite TabBeastiary_Icon_UISprite;
        [NonSerialized] public UISprite BeastNotificationIcon_UISprite;
        [NonSerialized] public UISprite TabMail_UISprite;
        [NonSerialized] public UISprite TabMail_Icon_UISprite;
        [NonSerialized] public UISprite MailNotificationIcon_UISprite;
        [NonSerialized] public UISprite HeaderFrame_UISprite;
        [NonSerialized] public UISprite NewsIcon_UISprite;
        [NonSerialized] public UISprite StatusNotification_UISprite;
        [NonSerialized] public UISprite BodyFrame_UISprite;
        [NonSerialized] public UISprite MailFrame_UISprite;
        [NonSerialized] public UISprite MailColumnsFrame_UISprite;
        [NonSerialized] public UISprite MailboxInset_UISprite;
        [NonSerialized] public UISprite MailListingScrollBar_BG_UISprite;
        [NonSerialized] public UISprite MailListingScrollBar_FG_UISprite;
        [NonSerialized] public UISprite LeftFiligree_UISprite;
        [NonSerialized] public UISprite RightFiligree_UISprite;
        [NonSerialized] public UISprite Fade_UISprite;
        [NonSerialized] public UISprite Fade1_UISprite;
        [NonSerialized] public UISprite MailViewerSection_UISprite;
        [NonSerialized] public UISprite MessageBody_UISprite;
        [NonSerialized] public UISprite MailBodyScrollBar_BG_UISprite;
        [NonSerialized] public UISprite MailBodyScrollBar_FG_UISprite;
        [NonSerialized] public UISprite Overlay_0_UISprite;
        [NonSerialized] public UISprite Overlay_1_UISprite;
        [NonSerialized] public UISprite ActionSection_UISprite;
        [NonSerialized] public UISprite Spinner_UISprite;
        [NonSerialized] public UISprite Action2Button_UISprite;
        [NonSerialized] public UISprite Action1Button_UISprite;
        [NonSerialized] public UISprite ContentAchiev_BG_UISprite;
        [NonSerialized] public UISprite AchievFrameFade_UISprite;
        [NonSerialized] public UISprite AchievFrameFade1_UISprite;
        [NonSerialized] public UISprite AchievScrollBar_BG_UISprite;
        [NonSerialized] public UISprite AchievScrollBar_FG_UISprite;
        [NonSerialized] public UISprite SecretIcon_UISprite;
        [NonSerialized] public UISprite ContentKeyItem_BG_UISprite;
        [NonSerialized] public UISprite KeyItemFrameFade_UISprite;
        [NonSerialized] public UISprite KeyItemFrameFade1_UISprite;
        [NonSerialized] public UISprite KeyItemScrollBar_BG_UISprite;
        [NonSerialized] public UISprite KeyItemScrollBar_FG_UISprite;
        [NonSerialized] public UISprite ContentKeyPerks_BG_UISprite;
        [NonSerialized] public UISprite PerkFrameFade_UISprite;
        [NonSerialized] public UISprite PerkFrameFade1_UISprite;
        [NonSerialized] public UISprite PerkScrollBar_BG_UISprite;
        [NonSerialized] public UISprite PerkScrollBar_FG_UISprite;
        [NonSerialized] public UISprite PerksActiveIcon_UISprite;
        [NonSerialized] public UISprite ContentKeyCards_BG_UISprite;
        [NonSerialized] public UISprite Divider_UISprite;
        [NonSerialized] public UISprite Beastiary_BG_UISprite;
        [NonSerialized] public UISprite Beastiary_TopBG_UISprite;
        [NonSerialized] public UISprite Beastiary_DescBG_UISprite;
        [NonSerialized] public UISprite Beastiary_MonsterFrame_UISprite;
        [NonSerialized] public UISprite Beastiary_MonsterIcon_UISprite;
        [NonSerialized] public UISprite Beastiary_Skull_UISprite;
        [NonSerialized] public UISprite Beastiary_Skull2_UISprite;
        [NonSerialized] public UISprite Beastiary_MasteryBG_UISprite;
        [NonSerialized] public UISprite Beastiary_MasteryDiamond1_UISprite;
        [NonSerialized] public UISprite Beastiary_MasteryDiamond2_UISprite;
        [NonSerialized] public UISprite Beastiary_KilledByIcon_UISprite;
        [NonSerialized] public UITextList MessageBody_UITextList;
        [NonSerialized] public UIWidget InnerScreenBook_UIWidget;
        [NonSerialized] public UIWidget ContentMail_UIWidget;
        [NonSerialized] public UIWidget ContentAchiev_UIWidget;
        [NonSerialized] public UIWidget ContentKeyItem_UIWidget;
        [NonSerialized] public UIWidget ContentPerks_UIWidget;
        [NonSerialized] public UIWidget ContentCards_UIWidget;
        [NonSerialized] public UIWidget ContentBeastiary_UIWidget;

        /// <summary>
        /// Slot lists built by InitializeTab and reused on later visits. Click handlers and the
        /// Refresh methods index into them, so their order has to stay the same as the sortOrder
        /// ordering of the defs they were filled from.
        /// </summary>
        [NonSerialized] public List<CmpAchieve> achieveSlots = new List<CmpAchieve>();
        [NonSerialized] public List<CmpKeyItem> keyItemSlots = new List<CmpKeyItem>();
        [NonSerialized] public List<CmpPlayerPerk> playerPerkSlots = new List<CmpPlayerPerk>();
        /// <summary>
        /// One page indicator per beastiary page. It is filled only when more than one page is
        /// needed, and OnBeastPageCenter indexes it by page number only under that same
        /// more-than-one-page condition.
        /// </summary>
        [NonSerialized] public List<CmpMiniSelection> miniSelectionBeastiary = new List<CmpMiniSelection>();
        /// <summary>
        /// Beastiary page grids in creation order. CenterOnBeastPage indexes this list directly, so
        /// page 0 is the page that holds the first five filtered monsters.
        /// </summary>
        [NonSerialized] public List<CmpGrid> beastPages = new List<CmpGrid>();
        /// <summary>
        /// Every beast slot across all pages, appended in the same order as filteredMonsters. A
        /// slot's position in this list therefore equals its selectionIndex and its monster's index
        /// in filteredMonsters, and OnBeastClick depends on that alignment.
        /// </summary>
        [NonSerialized] public List<CmpBeastSlot> beastSlots = new List<CmpBeastSlot>();
        [NonSerialized] public List<MonsterDef> monsterDefs = new List<MonsterDef>();
        /// <summary>
        /// Strength and weakness entries spawned for the monster shown now.
        /// SetStrengthsAndWeaknesses releases them and rebuilds them on every call, so entries from
        /// the previous monster never pile up in the grids.
        /// </summary>
        [NonSerialized] public List<CmpMonsterWeakness> strengthsWeakness = new List<CmpMonsterWeakness>();

        /// <summary>
        /// Currently selected tab. SetSelectedTab returns early when asked for this same tab unless
        /// its init flag is set, and Init reselects it with init set on every open.
        /// </summary>
        [NonSerialized] public HandbookTab selectedTab;

        /// <summary>
        /// Position tweens created once in Init, one for each tab icon. SetSelectedTab passes each
        /// one to UI.SetTabSelected together with that tab's sprites.
        /// </summary>
        private TweenPosition _keyItemTweenPos;
        private TweenPosition _achieveTweenPos;
        private TweenPosition _perkTweenPos;
        private TweenPosition _beastiaryTweenPos;
        private TweenPosition _MailTweenPos;

        /// <summary>
        /// Per-tab lazy-initialization flags. A tab's InitializeTab case runs only while its entry
        /// is false, and the entry is then set to true. A tab missing from this dictionary is never
        /// built.
        /// </summary>
        [NonSerialized] public Dictionary<HandbookTab, bool> initializedTabs;
        /// <summary>
        /// Monster shown in the beastiary detail area. SetBeastInfo does nothing while this is
        /// null, and it stays null until the beastiary tab has been built and a slot selected.
        /// </summary>
        [NonSerialized] public MonsterDef selectedMonsterDef;
        [NonSerialized] public KeyItemDef selectedKeyItemDef;
        /// <summary>
        /// Three mastery widgets spawned when the beastiary tab is built. SetBeastInfo fills them
        /// with levels 1, 2 and 3 of the selected monster.
        /// </summary>
        [NonSerialized] public CmpBeastMastery masterySlot1;
        [NonSerialized] public CmpBeastMastery masterySlot2;
        [NonSerialized] public CmpBeastMastery masterySlot3;
        /// <summary>
        /// Monsters listed in the beastiary: ids below 1000 that are not flagged hideInBeastiary,
        /// ordered by sortOrder. The list is built once in InitializeTab and fixes the order of
        /// pages, slots and selection indices.
        /// </summary>
        [NonSerialized] public List<MonsterDef> filteredMonsters;
        /// <summary>
        /// Busy flag shared by key-item toggle requests and achievement claim requests. It is set
        /// right after a request is sent, and either response handler clears it whatever the
        /// outcome. While it is set, neither kind of request can be sent, so at most one of them is
        /// in flight.
        /// </summary>
        public bool makingServerRequest;
        /// <summary>
        /// Assigned in Init's one-time block, so it stays null until this screen has been
        /// initialized once.
        /// </summary>
        public static InnerScreenBook instance;

        private const float RETENTION_YOFFSET = 272;
        private const float ACTION_MISSING_YOFFSET = 39;
        private const float BODY_HEIGHT = 284;

        /// <summary>
        /// Mail rows spawned by SetMailContent. The list itself is created when the mail tab is
        /// first built, so it is null until then. CleanupMail and SetMailContent both need it.
        /// </summary>
        private List<CmpMailItem> _mailItems;
        /// <summary>
        /// Number of unread messages among the rows listed. SetMailContent resets and counts it,
        /// and CheckMessage decrements it as messages are opened.
        /// </summary>
        private int _newCount;
        /// <summary>
        /// Message open in the viewer, compared by reference against each row's message.
        /// SetMailContent resets it to null, which hides the title and clears the body until a row
        /// is clicked.
        /// </summary>
        private MailInstance _selectedMessage;

        /// <summary>
        /// Collects the components of this GameObject into a name-keyed dictionary once, then
        /// assigns every widget field from that one dictionary. The string given to each SetField
        /// call matches the field it fills. Other methods use these fields without null checks, so
        /// they rely on every lookup here succeeding.
        /// </summary>
        private void Awake()
        {
            Dictionary<string, Component> autoFinds;
            // DicAll fills autoFinds for this GameObject. Every SetField call below is passed this
            // same dictionary together with the owner name and the field's key.
            InstaFinderUtils.DicAll(this.gameObject, out autoFinds);

            AddedScrollCollider1_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "AddedScrollCollider1_BoxCollider2D", autoFinds);
            AddedScrollCollider2_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "AddedScrollCollider2_BoxCollider2D", autoFinds);
            Close_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Close_BoxCollider2D", autoFinds);
            TabKeyItems_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "TabKeyItems_BoxCollider2D", autoFinds);
            TabAchievements_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "TabAchievements_BoxCollider2D", autoFinds);
            TabPerks_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "TabPerks_BoxCollider2D", autoFinds);
            TabBeastiary_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "TabBeastiary_BoxCollider2D", autoFinds);
            TabMail_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "TabMail_BoxCollider2D", autoFinds);
            NewsIcon_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "NewsIcon_BoxCollider2D", autoFinds);
            MailListingScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "MailListingScrollBar_FG_BoxCollider2D", autoFinds);
            MessageBody_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "MessageBody_BoxCollider2D", autoFinds);
            MailBodyScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "MailBodyScrollBar_FG_BoxCollider2D", autoFinds);
            Action2Button_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Action2Button_BoxCollider2D", autoFinds);
            Action1Button_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Action1Button_BoxCollider2D", autoFinds);
            AchievScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "AchievScrollBar_FG_BoxCollider2D", autoFinds);
            AchievGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "AchievGrid_BoxCollider2D", autoFinds);
            SecretIcon_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "SecretIcon_BoxCollider2D", autoFinds);
            KeyItemScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "KeyItemScrollBar_FG_BoxCollider2D", autoFinds);
            KeyItemGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "KeyItemGrid_BoxCollider2D", autoFinds);
            PerkScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "PerkScrollBar_FG_BoxCollider2D", autoFinds);
            PerkGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "PerkGrid_BoxCollider2D", autoFinds);
            PerksActiveIcon_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "PerksActiveIcon_BoxCollider2D", autoFinds);
            Beastiary_MonsterIcon_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Beastiary_MonsterIcon_BoxCollider2D", autoFinds);
            Beastiary_Skull_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Beastiary_Skull_BoxCollider2D", autoFinds);
            Beastiary_Skull2_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Beastiary_Skull2_BoxCollider2D", autoFinds);
            Beastiary_BeastGrid_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Beastiary_BeastGrid_BoxCollider2D", autoFinds);
            Beastiary_KilledByIcon_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("InnerScreenBook", "Beastiary_KilledByIcon_BoxCollider2D", autoFinds);
            InnerScreenBook_InnerScreenBook = InstaFinderUtils.SetField<InnerScreenBook>("InnerScreenBook", "InnerScreenBook_InnerScreenBook", autoFinds);
            MailListingScroll_SpringPanel = InstaFinderUtils.SetField<SpringPanel>("InnerScreenBook", "MailListingScroll_SpringPanel", autoFinds);
            Close_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Close_TinyButton", autoFinds);
            TabKeyItems_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "TabKeyItems_TinyButton", autoFinds);
            TabAchievements_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "TabAchievements_TinyButton", autoFinds);
            TabPerks_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "TabPerks_TinyButton", autoFinds);
            TabBeastiary_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "TabBeastiary_TinyButton", autoFinds);
            TabMail_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "TabMail_TinyButton", autoFinds);
            NewsIcon_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "NewsIcon_TinyButton", autoFinds);
            Action2Button_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Action2Button_TinyButton", autoFinds);
            Action1Button_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Action1Button_TinyButton", autoFinds);
            SecretIcon_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "SecretIcon_TinyButton", autoFinds);
            PerksActiveIcon_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "PerksActiveIcon_TinyButton", autoFinds);
            Beastiary_MonsterIcon_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Beastiary_MonsterIcon_TinyButton", autoFinds);
            Beastiary_Skull_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Beastiary_Skull_TinyButton", autoFinds);
            Beastiary_Skull2_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Beastiary_Skull2_TinyButton", autoFinds);
            Beastiary_KilledByIcon_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBook", "Beastiary_KilledByIcon_TinyButton", autoFinds);
            MailListingGrid_TinyCenterOnChild = InstaFinderUtils.SetField<TinyCenterOnChild>("InnerScreenBook", "MailListingGrid_TinyCenterOnChild", autoFinds);
            Title_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Title_TinyLabel", autoFinds);
            NewMessagesLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "NewMessagesLabel_TinyLabel", autoFinds);
            NewMessagesAmountLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "NewMessagesAmountLabel_TinyLabel", autoFinds);
            AgeLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "AgeLabel_TinyLabel", autoFinds);
            ItemLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "ItemLabel_TinyLabel", autoFinds);
            SubjectLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "SubjectLabel_TinyLabel", autoFinds);
            MessageTitleLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "MessageTitleLabel_TinyLabel", autoFinds);
            ActionDescriptionLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "ActionDescriptionLabel_TinyLabel", autoFinds);
            Action2Label_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Action2Label_TinyLabel", autoFinds);
            Action1Label_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Action1Label_TinyLabel", autoFinds);
            RetentionWarningLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "RetentionWarningLabel_TinyLabel", autoFinds);
            SecretCount_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "SecretCount_LBL_TinyLabel", autoFinds);
            PerksActiveVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "PerksActiveVal_TinyLabel", autoFinds);
            Beastiary_FoundIn_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_FoundIn_TinyLabel", autoFinds);
            Beastiary_MonsterScore_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterScore_TinyLabel", autoFinds);
            Beastiary_FoundInVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_FoundInVal_TinyLabel", autoFinds);
            Beastiary_MonsterName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterName_TinyLabel", autoFinds);
            Beastiary_MonsterSubtitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterSubtitle_TinyLabel", autoFinds);
            Beastiary_MonsterKillsVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterKillsVal_TinyLabel", autoFinds);
            Beastiary_MonsterKilledBy_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterKilledBy_TinyLabel", autoFinds);
            Beastiary_MonsterKilledByVal_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterKilledByVal_TinyLabel", autoFinds);
            Beastiary_MonsterStrongVs_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterStrongVs_TinyLabel", autoFinds);
            Beastiary_MonsterWeakVs_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterWeakVs_TinyLabel", autoFinds);
            Beastiary_MonsterDesc_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MonsterDesc_TinyLabel", autoFinds);
            Beastiary_MasteryTitle_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_MasteryTitle_TinyLabel", autoFinds);
            Beastiary_PageCount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("InnerScreenBook", "Beastiary_PageCount_TinyLabel", autoFinds);
            KeyItemNotificationIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "KeyItemNotificationIcon_TinyUIAnim", autoFinds);
            AchievementNotificationIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "AchievementNotificationIcon_TinyUIAnim", autoFinds);
            PerksNotificationIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "PerksNotificationIcon_TinyUIAnim", autoFinds);
            BeastNotificationIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "BeastNotificationIcon_TinyUIAnim", autoFinds);
            MailNotificationIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "MailNotificationIcon_TinyUIAnim", autoFinds);
            StatusNotification_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "StatusNotification_TinyUIAnim", autoFinds);
            Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "Spinner_TinyUIAnim", autoFinds);
            Beastiary_Skull2_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("InnerScreenBook", "Beastiary_Skull2_TinyUIAnim", autoFinds);
            InnerScreenBook_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "InnerScreenBook_T", autoFinds);
            Main_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Main_T", autoFinds);
            AddedScrollCollider1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AddedScrollCollider1_T", autoFinds);
            AddedScrollCollider2_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AddedScrollCollider2_T", autoFinds);
            Close_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Close_T", autoFinds);
            CloseIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "CloseIcon_T", autoFinds);
            Title_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Title_T", autoFinds);
            BGTop_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "BGTop_T", autoFinds);
            TopTabGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TopTabGrid_T", autoFinds);
            TabKeyItems_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabKeyItems_T", autoFinds);
            TabKeyItems_Icon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabKeyItems_Icon_T", autoFinds);
            KeyItemNotificationIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemNotificationIcon_T", autoFinds);
            TabAchievements_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabAchievements_T", autoFinds);
            TabAchievements_Icon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabAchievements_Icon_T", autoFinds);
            AchievementNotificationIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievementNotificationIcon_T", autoFinds);
            TabPerks_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabPerks_T", autoFinds);
            TabPerks_Icon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabPerks_Icon_T", autoFinds);
            PerksNotificationIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerksNotificationIcon_T", autoFinds);
            TabBeastiary_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabBeastiary_T", autoFinds);
            TabBeastiary_Icon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabBeastiary_Icon_T", autoFinds);
            BeastNotificationIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "BeastNotificationIcon_T", autoFinds);
            TabMail_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabMail_T", autoFinds);
            TabMail_Icon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "TabMail_Icon_T", autoFinds);
            MailNotificationIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailNotificationIcon_T", autoFinds);
            AllContent_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AllContent_T", autoFinds);
            ContentMail_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentMail_T", autoFinds);
            HeaderFrame_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "HeaderFrame_T", autoFinds);
            NewsIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "NewsIcon_T", autoFinds);
            StatusNotification_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "StatusNotification_T", autoFinds);
            BodyFrame_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "BodyFrame_T", autoFinds);
            MailFrame_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailFrame_T", autoFinds);
            NewMessagesSection_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "NewMessagesSection_T", autoFinds);
            NewMessagesLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "NewMessagesLabel_T", autoFinds);
            NewMessagesAmountLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "NewMessagesAmountLabel_T", autoFinds);
            MailColumnsFrame_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailColumnsFrame_T", autoFinds);
            AgeLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AgeLabel_T", autoFinds);
            ItemLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ItemLabel_T", autoFinds);
            SubjectLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "SubjectLabel_T", autoFinds);
            MailboxInset_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailboxInset_T", autoFinds);
            MailListingScroll_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailListingScroll_T", autoFinds);
            MailListingGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailListingGrid_T", autoFinds);
            MailListingScrollBar_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailListingScrollBar_T", autoFinds);
            MailListingScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailListingScrollBar_BG_T", autoFinds);
            MailListingScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailListingScrollBar_FG_T", autoFinds);
            LeftFiligree_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "LeftFiligree_T", autoFinds);
            RightFiligree_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "RightFiligree_T", autoFinds);
            Fade_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Fade_T", autoFinds);
            Fade1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Fade1_T", autoFinds);
            MailViewerSection_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailViewerSection_T", autoFinds);
            MessageTitle_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MessageTitle_T", autoFinds);
            MessageTitleLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MessageTitleLabel_T", autoFinds);
            MessageBody_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MessageBody_T", autoFinds);
            MessageBodyLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MessageBodyLabel_T", autoFinds);
            MailBodyScrollBar_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailBodyScrollBar_T", autoFinds);
            MailBodyScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailBodyScrollBar_BG_T", autoFinds);
            MailBodyScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "MailBodyScrollBar_FG_T", autoFinds);
            Overlay_0_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Overlay_0_T", autoFinds);
            Overlay_1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Overlay_1_T", autoFinds);
            ActionSection_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ActionSection_T", autoFinds);
            ActionDescriptionLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ActionDescriptionLabel_T", autoFinds);
            Spinner_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Spinner_T", autoFinds);
            ActionsGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ActionsGrid_T", autoFinds);
            Action2Button_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Action2Button_T", autoFinds);
            Action2Label_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Action2Label_T", autoFinds);
            Action1Button_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Action1Button_T", autoFinds);
            Action1Label_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Action1Label_T", autoFinds);
            RetentionWarningLabel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "RetentionWarningLabel_T", autoFinds);
            ContentAchiev_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentAchiev_T", autoFinds);
            ContentAchiev_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentAchiev_BG_T", autoFinds);
            AchievScrollBar_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievScrollBar_T", autoFinds);
            AchievFrameFade_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievFrameFade_T", autoFinds);
            AchievFrameFade1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievFrameFade1_T", autoFinds);
            AchievScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievScrollBar_BG_T", autoFinds);
            AchievScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievScrollBar_FG_T", autoFinds);
            AchievScroll_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievScroll_T", autoFinds);
            AchievGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "AchievGrid_T", autoFinds);
            SecretCount_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "SecretCount_T", autoFinds);
            SecretCount_LBL_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "SecretCount_LBL_T", autoFinds);
            SecretIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "SecretIcon_T", autoFinds);
            ContentKeyItem_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentKeyItem_T", autoFinds);
            ContentKeyItem_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentKeyItem_BG_T", autoFinds);
            KeyItemScrollBar_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemScrollBar_T", autoFinds);
            KeyItemFrameFade_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemFrameFade_T", autoFinds);
            KeyItemFrameFade1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemFrameFade1_T", autoFinds);
            KeyItemScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemScrollBar_BG_T", autoFinds);
            KeyItemScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemScrollBar_FG_T", autoFinds);
            KeyItemScroll_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemScroll_T", autoFinds);
            KeyItemGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "KeyItemGrid_T", autoFinds);
            ContentPerks_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentPerks_T", autoFinds);
            ContentKeyPerks_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentKeyPerks_BG_T", autoFinds);
            PerkScrollBar_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkScrollBar_T", autoFinds);
            PerkFrameFade_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkFrameFade_T", autoFinds);
            PerkFrameFade1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkFrameFade1_T", autoFinds);
            PerkScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkScrollBar_BG_T", autoFinds);
            PerkScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkScrollBar_FG_T", autoFinds);
            PerkScroll_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkScroll_T", autoFinds);
            PerkGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerkGrid_T", autoFinds);
            PerksActiveIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerksActiveIcon_T", autoFinds);
            PerksActiveVal_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "PerksActiveVal_T", autoFinds);
            ContentCards_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentCards_T", autoFinds);
            ContentKeyCards_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentKeyCards_BG_T", autoFinds);
            ContentBeastiary_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "ContentBeastiary_T", autoFinds);
            DividerPanel_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "DividerPanel_T", autoFinds);
            Divider_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Divider_T", autoFinds);
            Beastiary_BG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_BG_T", autoFinds);
            Beastiary_TopBG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_TopBG_T", autoFinds);
            Beastiary_DescBG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_DescBG_T", autoFinds);
            Beastiary_MonsterFrame_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterFrame_T", autoFinds);
            Beastiary_MonsterIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterIcon_T", autoFinds);
            Beastiary_FoundIn_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_FoundIn_T", autoFinds);
            Beastiary_Skull_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_Skull_T", autoFinds);
            Beastiary_Skull2_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_Skull2_T", autoFinds);
            Beastiary_MonsterScore_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterScore_T", autoFinds);
            Beastiary_FoundInVal_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_FoundInVal_T", autoFinds);
            Beastiary_MonsterName_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterName_T", autoFinds);
            Beastiary_MonsterSubtitle_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterSubtitle_T", autoFinds);
            Beastiary_MonsterKillsVal_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterKillsVal_T", autoFinds);
            Beastiary_MonsterKilledBy_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterKilledBy_T", autoFinds);
            Beastiary_MonsterKilledByVal_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterKilledByVal_T", autoFinds);
            Beastiary_MonsterStrongVs_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterStrongVs_T", autoFinds);
            Beastiary_MonsterStrongGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterStrongGrid_T", autoFinds);
            Beastiary_MonsterWeakVs_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterWeakVs_T", autoFinds);
            Beastiary_MonsterWeakGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterWeakGrid_T", autoFinds);
            Beastiary_MonsterDesc_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MonsterDesc_T", autoFinds);
            Beastiary_Mastery_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_Mastery_T", autoFinds);
            Beastiary_MasteryBG_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MasteryBG_T", autoFinds);
            Beastiary_MasteryTitle_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MasteryTitle_T", autoFinds);
            Beastiary_MasteryDiamond1_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MasteryDiamond1_T", autoFinds);
            Beastiary_MasteryDiamond2_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MasteryDiamond2_T", autoFinds);
            Beastiary_MasteryGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MasteryGrid_T", autoFinds);
            Beastiary_BeastPages_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_BeastPages_T", autoFinds);
            Beastiary_BeastGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_BeastGrid_T", autoFinds);
            Beastiary_MiniSelectionGrid_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_MiniSelectionGrid_T", autoFinds);
            Beastiary_PageCount_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_PageCount_T", autoFinds);
            Beastiary_KilledByIcon_T = InstaFinderUtils.SetField<Transform>("InnerScreenBook", "Beastiary_KilledByIcon_T", autoFinds);
            Beastiary_BeastGrid_UICenterOnChild = InstaFinderUtils.SetField<UICenterOnChild>("InnerScreenBook", "Beastiary_BeastGrid_UICenterOnChild", autoFinds);
            AddedScrollCollider1_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenBook", "AddedScrollCollider1_UIDragScrollView", autoFinds);
            AddedScrollCollider2_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenBook", "AddedScrollCollider2_UIDragScrollView", autoFinds);
            AchievGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenBook", "AchievGrid_UIDragScrollView", autoFinds);
            KeyItemGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenBook", "KeyItemGrid_UIDragScrollView", autoFinds);
            PerkGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenBook", "PerkGrid_UIDragScrollView", autoFinds);
            Beastiary_BeastGrid_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>("InnerScreenBook", "Beastiary_BeastGrid_UIDragScrollView", autoFinds);
            MailListingScrollBar_UIEventListener = InstaFinderUtils.SetField<UIEventListener>("InnerScreenBook", "MailListingScrollBar_UIEventListener", autoFinds);
            MailBodyScrollBar_UIEventListener = InstaFinderUtils.SetField<UIEventListener>("InnerScreenBook", "MailBodyScrollBar_UIEventListener", autoFinds);
            TopTabGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "TopTabGrid_UIGrid", autoFinds);
            MailListingGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "MailListingGrid_UIGrid", autoFinds);
            ActionsGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "ActionsGrid_UIGrid", autoFinds);
            AchievGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "AchievGrid_UIGrid", autoFinds);
            KeyItemGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "KeyItemGrid_UIGrid", autoFinds);
            PerkGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "PerkGrid_UIGrid", autoFinds);
            Beastiary_MonsterStrongGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "Beastiary_MonsterStrongGrid_UIGrid", autoFinds);
            Beastiary_MonsterWeakGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "Beastiary_MonsterWeakGrid_UIGrid", autoFinds);
            Beastiary_MasteryGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "Beastiary_MasteryGrid_UIGrid", autoFinds);
            Beastiary_BeastGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "Beastiary_BeastGrid_UIGrid", autoFinds);
            Beastiary_MiniSelectionGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenBook", "Beastiary_MiniSelectionGrid_UIGrid", autoFinds);
            Title_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Title_UILabel", autoFinds);
            NewMessagesLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "NewMessagesLabel_UILabel", autoFinds);
            NewMessagesAmountLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "NewMessagesAmountLabel_UILabel", autoFinds);
            AgeLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "AgeLabel_UILabel", autoFinds);
            ItemLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "ItemLabel_UILabel", autoFinds);
            SubjectLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "SubjectLabel_UILabel", autoFinds);
            MessageTitleLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "MessageTitleLabel_UILabel", autoFinds);
            MessageBodyLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "MessageBodyLabel_UILabel", autoFinds);
            ActionDescriptionLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "ActionDescriptionLabel_UILabel", autoFinds);
            Action2Label_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Action2Label_UILabel", autoFinds);
            Action1Label_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Action1Label_UILabel", autoFinds);
            RetentionWarningLabel_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "RetentionWarningLabel_UILabel", autoFinds);
            SecretCount_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "SecretCount_LBL_UILabel", autoFinds);
            PerksActiveVal_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "PerksActiveVal_UILabel", autoFinds);
            Beastiary_FoundIn_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_FoundIn_UILabel", autoFinds);
            Beastiary_MonsterScore_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterScore_UILabel", autoFinds);
            Beastiary_FoundInVal_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_FoundInVal_UILabel", autoFinds);
            Beastiary_MonsterName_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterName_UILabel", autoFinds);
            Beastiary_MonsterSubtitle_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterSubtitle_UILabel", autoFinds);
            Beastiary_MonsterKillsVal_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterKillsVal_UILabel", autoFinds);
            Beastiary_MonsterKilledBy_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterKilledBy_UILabel", autoFinds);
            Beastiary_MonsterKilledByVal_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterKilledByVal_UILabel", autoFinds);
            Beastiary_MonsterStrongVs_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterStrongVs_UILabel", autoFinds);
            Beastiary_MonsterWeakVs_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterWeakVs_UILabel", autoFinds);
            Beastiary_MonsterDesc_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MonsterDesc_UILabel", autoFinds);
            Beastiary_MasteryTitle_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_MasteryTitle_UILabel", autoFinds);
            Beastiary_PageCount_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenBook", "Beastiary_PageCount_UILabel", autoFinds);
            MailListingScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "MailListingScroll_UIPanel", autoFinds);
            MailListingScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "MailListingScrollBar_UIPanel", autoFinds);
            MailBodyScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "MailBodyScrollBar_UIPanel", autoFinds);
            AchievScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "AchievScrollBar_UIPanel", autoFinds);
            AchievScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "AchievScroll_UIPanel", autoFinds);
            KeyItemScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "KeyItemScrollBar_UIPanel", autoFinds);
            KeyItemScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "KeyItemScroll_UIPanel", autoFinds);
            PerkScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "PerkScrollBar_UIPanel", autoFinds);
            PerkScroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "PerkScroll_UIPanel", autoFinds);
            DividerPanel_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "DividerPanel_UIPanel", autoFinds);
            Beastiary_BeastPages_UIPanel = InstaFinderUtils.SetField<UIPanel>("InnerScreenBook", "Beastiary_BeastPages_UIPanel", autoFinds);
            MailListingScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("InnerScreenBook", "MailListingScrollBar_UIScrollBar", autoFinds);
            MailBodyScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("InnerScreenBook", "MailBodyScrollBar_UIScrollBar", autoFinds);
            AchievScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("InnerScreenBook", "AchievScrollBar_UIScrollBar", autoFinds);
            KeyItemScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("InnerScreenBook", "KeyItemScrollBar_UIScrollBar", autoFinds);
            PerkScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("InnerScreenBook", "PerkScrollBar_UIScrollBar", autoFinds);
            MailListingScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenBook", "MailListingScroll_UIScrollView", autoFinds);
            AchievScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenBook", "AchievScroll_UIScrollView", autoFinds);
            KeyItemScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenBook", "KeyItemScroll_UIScrollView", autoFinds);
            PerkScroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenBook", "PerkScroll_UIScrollView", autoFinds);
            Beastiary_BeastPages_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("InnerScreenBook", "Beastiary_BeastPages_UIScrollView", autoFinds);
            Close_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Close_UISprite", autoFinds);
            CloseIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "CloseIcon_UISprite", autoFinds);
            BGTop_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "BGTop_UISprite", autoFinds);
            TabKeyItems_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabKeyItems_UISprite", autoFinds);
            TabKeyItems_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabKeyItems_Icon_UISprite", autoFinds);
            KeyItemNotificationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "KeyItemNotificationIcon_UISprite", autoFinds);
            TabAchievements_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabAchievements_UISprite", autoFinds);
            TabAchievements_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabAchievements_Icon_UISprite", autoFinds);
            AchievementNotificationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "AchievementNotificationIcon_UISprite", autoFinds);
            TabPerks_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabPerks_UISprite", autoFinds);
            TabPerks_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabPerks_Icon_UISprite", autoFinds);
            PerksNotificationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "PerksNotificationIcon_UISprite", autoFinds);
            TabBeastiary_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabBeastiary_UISprite", autoFinds);
            TabBeastiary_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabBeastiary_Icon_UISprite", autoFinds);
            BeastNotificationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "BeastNotificationIcon_UISprite", autoFinds);
            TabMail_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabMail_UISprite", autoFinds);
            TabMail_Icon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "TabMail_Icon_UISprite", autoFinds);
            MailNotificationIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailNotificationIcon_UISprite", autoFinds);
            HeaderFrame_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "HeaderFrame_UISprite", autoFinds);
            NewsIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "NewsIcon_UISprite", autoFinds);
            StatusNotification_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "StatusNotification_UISprite", autoFinds);
            BodyFrame_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "BodyFrame_UISprite", autoFinds);
            MailFrame_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailFrame_UISprite", autoFinds);
            MailColumnsFrame_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailColumnsFrame_UISprite", autoFinds);
            MailboxInset_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailboxInset_UISprite", autoFinds);
            MailListingScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailListingScrollBar_BG_UISprite", autoFinds);
            MailListingScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailListingScrollBar_FG_UISprite", autoFinds);
            LeftFiligree_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "LeftFiligree_UISprite", autoFinds);
            RightFiligree_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "RightFiligree_UISprite", autoFinds);
            Fade_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Fade_UISprite", autoFinds);
            Fade1_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Fade1_UISprite", autoFinds);
            MailViewerSection_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailViewerSection_UISprite", autoFinds);
            MessageBody_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MessageBody_UISprite", autoFinds);
            MailBodyScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailBodyScrollBar_BG_UISprite", autoFinds);
            MailBodyScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "MailBodyScrollBar_FG_UISprite", autoFinds);
            Overlay_0_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Overlay_0_UISprite", autoFinds);
            Overlay_1_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Overlay_1_UISprite", autoFinds);
            ActionSection_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "ActionSection_UISprite", autoFinds);
            Spinner_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Spinner_UISprite", autoFinds);
            Action2Button_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Action2Button_UISprite", autoFinds);
            Action1Button_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Action1Button_UISprite", autoFinds);
            ContentAchiev_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "ContentAchiev_BG_UISprite", autoFinds);
            AchievFrameFade_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "AchievFrameFade_UISprite", autoFinds);
            AchievFrameFade1_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "AchievFrameFade1_UISprite", autoFinds);
            AchievScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "AchievScrollBar_BG_UISprite", autoFinds);
            AchievScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "AchievScrollBar_FG_UISprite", autoFinds);
            SecretIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "SecretIcon_UISprite", autoFinds);
            ContentKeyItem_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "ContentKeyItem_BG_UISprite", autoFinds);
            KeyItemFrameFade_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "KeyItemFrameFade_UISprite", autoFinds);
            KeyItemFrameFade1_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "KeyItemFrameFade1_UISprite", autoFinds);
            KeyItemScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "KeyItemScrollBar_BG_UISprite", autoFinds);
            KeyItemScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "KeyItemScrollBar_FG_UISprite", autoFinds);
            ContentKeyPerks_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "ContentKeyPerks_BG_UISprite", autoFinds);
            PerkFrameFade_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "PerkFrameFade_UISprite", autoFinds);
            PerkFrameFade1_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "PerkFrameFade1_UISprite", autoFinds);
            PerkScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "PerkScrollBar_BG_UISprite", autoFinds);
            PerkScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "PerkScrollBar_FG_UISprite", autoFinds);
            PerksActiveIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "PerksActiveIcon_UISprite", autoFinds);
            ContentKeyCards_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "ContentKeyCards_BG_UISprite", autoFinds);
            Divider_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Divider_UISprite", autoFinds);
            Beastiary_BG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_BG_UISprite", autoFinds);
            Beastiary_TopBG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_TopBG_UISprite", autoFinds);
            Beastiary_DescBG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_DescBG_UISprite", autoFinds);
            Beastiary_MonsterFrame_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_MonsterFrame_UISprite", autoFinds);
            Beastiary_MonsterIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_MonsterIcon_UISprite", autoFinds);
            Beastiary_Skull_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_Skull_UISprite", autoFinds);
            Beastiary_Skull2_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_Skull2_UISprite", autoFinds);
            Beastiary_MasteryBG_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_MasteryBG_UISprite", autoFinds);
            Beastiary_MasteryDiamond1_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_MasteryDiamond1_UISprite", autoFinds);
            Beastiary_MasteryDiamond2_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_MasteryDiamond2_UISprite", autoFinds);
            Beastiary_KilledByIcon_UISprite = InstaFinderUtils.SetField<UISprite>("InnerScreenBook", "Beastiary_KilledByIcon_UISprite", autoFinds);
            MessageBody_UITextList = InstaFinderUtils.SetField<UITextList>("InnerScreenBook", "MessageBody_UITextList", autoFinds);
            InnerScreenBook_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "InnerScreenBook_UIWidget", autoFinds);
            ContentMail_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "ContentMail_UIWidget", autoFinds);
            ContentAchiev_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "ContentAchiev_UIWidget", autoFinds);
            ContentKeyItem_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "ContentKeyItem_UIWidget", autoFinds);
            ContentPerks_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "ContentPerks_UIWidget", autoFinds);
            ContentCards_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "ContentCards_UIWidget", autoFinds);
            ContentBeastiary_UIWidget = InstaFinderUtils.SetField<UIWidget>("InnerScreenBook", "ContentBeastiary_UIWidget", autoFinds);
        }

        /// <summary>
        /// Runs each time the screen is opened. base.Init runs first. The block guarded by
        /// initialized runs only on the first call, while the tab reselection and the notification
        /// check run on every call.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (!initialized)
            {
                // All five tabs start out unbuilt. SetSelectedTab builds each one the first time
                // it is shown and then flips its entry to true, so no tab is built until the
                // player visits it.
                initializedTabs = new Dictionary<HandbookTab, bool>();

                initializedTabs.Add(HandbookTab.Achievements, false);
                initializedTabs.Add(HandbookTab.Beastiary, false);
                initializedTabs.Add(HandbookTab.KeyItems, false);
                initializedTabs.Add(HandbookTab.Perks, false);
                initializedTabs.Add(HandbookTab.Mail, false);

                // Each tab icon gets a position tween from y = 2 to y = 4 along the shared
                // playerStatArrow curve. The out parameters keep the tweens so SetSelectedTab can
                // pass them to UI.SetTabSelected later.
                var start = new Vector3(0f, 2f);
                var end = new Vector3(0f, 4f);
                var curve = Game.Def.curves.playerStatArrow;

                UI.AddTweenFromTo(TabAchievements_Icon_UISprite.gameObject, start, end, curve, out _achieveTweenPos);
                UI.AddTweenFromTo(TabKeyItems_Icon_UISprite.gameObject, start, end, curve, out _keyItemTweenPos);
                UI.AddTweenFromTo(TabPerks_Icon_UISprite.gameObject, start, end, curve, out _perkTweenPos);
                UI.AddTweenFromTo(TabBeastiary_Icon_UISprite.gameObject, start, end, curve, out _beastiaryTweenPos);
                UI.AddTweenFromTo(TabMail_Icon_UISprite.gameObject, start, end, curve, out _MailTweenPos);

                // Each tab button selects its own tab. Clicking the tab that is already shown does
                // nothing, because SetSelectedTab returns early when the tab has not changed and
                // init is false.
                TabKeyItems_TinyButton.clickCallback = () => { SetSelectedTab(HandbookTab.KeyItems); };
                TabAchievements_TinyButton.clickCallback = () => { SetSelectedTab(HandbookTab.Achievements); };
                TabPerks_TinyButton.clickCallback = () => { SetSelectedTab(HandbookTab.Perks); };
                TabBeastiary_TinyButton.clickCallback = () => { SetSelectedTab(HandbookTab.Beastiary); };
                TabMail_TinyButton.clickCallback = () => { SetSelectedTab(HandbookTab.Mail); };

                // Whenever the beast page grid centers a page, OnBeastPageCenter receives it and
                // updates the page counter and page indicators.
                Beastiary_BeastGrid_UICenterOnChild.onCenter = OnBeastPageCenter;

                instance = this;
            }

            // Passing init as true bypasses the same-tab early return. Reopening the screen
            // therefore reapplies the tab visuals and refreshes the current tab's content, even
            // though selectedTab has not changed.
            SetSelectedTab(selectedTab, true);
            // Badges are rechecked through ScreenGame.instance on every open, after the tab
            // refresh above has updated any new markers.
            ScreenGame.instance.CheckForNewNotifications();

            // Set only at the end of the first call, so the one-time block above runs exactly
            // once, before this flag turns true.
            initialized = true;
        }

        /// <summary>
        /// Shows or hides each tab's notification badge from PlayerManager state and returns true
        /// when any badge is shown. Mail, key items, achievements and perks each query their own
        /// source. The achievement found by AreAnyAchievementsReadyToCollect comes back through its
        /// out parameter, but only the boolean result is used here.
        /// </summary>
        public override bool CheckForNewNotifications()
        {
            var newMail = PlayerManager.NewMailCheck();
            MailNotificationIcon_T.gameObject.SetActive(newMail);

            var newKeyItem = PlayerManager.keyItems.HasNewKeyItem();
            KeyItemNotificationIcon_T.gameObject.SetActive(newKeyItem);

            PlayerAchievementInst achieve;
            var newAchievement = PlayerManager.playerAchievements.AreAnyAchievementsReadyToCollect(out achieve);
            AchievementNotificationIcon_T.gameObject.SetActive(newAchievement);

            var newPerk = PlayerManager.HasNewPlayerPerks();
            PerksNotificationIcon_T.gameObject.SetActive(newPerk);

            var newMonsterDef = false;
            BeastNotificationIcon_T.gameObject.SetActive(newMonsterDef);

            return newMail || newKeyItem || newAchievement || newPerk || newMonsterDef;
        }

        /// <summary>
        /// Calls ScreenGame.RecenterBattle while Escape is held and this screen's GameObject is
        /// active. Input.GetKey reports true on every frame the key is down, so the call repeats on
        /// each Tick for as long as the key is held.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            if (Input.GetKey(KeyCode.Escape) && gameObject.activeSelf)
            {
                ScreenGame.RecenterBattle();
            }
        }

        /// <summary>
        /// Central tab switch. It stores the tab, updates the five tab visuals and content roots,
        /// builds the tab on its first visit, refreshes the beast details and the title, and then
        /// refreshes only the selected tab. The build must come before the refresh: the perks,
        /// achievements and key-item branches run only when their slot lists are non-empty, and the
        /// mail branch needs _mailItems, which InitializeTab creates.
        /// </summary>
        public void SetSelectedTab(HandbookTab tab, bool init = false)
        {
            // Reselecting the current tab is ignored unless init forces a full pass.
            if (!init && (selectedTab == tab))
            {
                return;
            }

            selectedTab = tab;

            // For the five tabs handled here, at most one of these flags is true. Each pair of
            // calls below uses its flag to select or deselect one tab and to show or hide that
            // tab's content.
            var selectedAchieve = selectedTab == HandbookTab.Achievements;
            var selectedKeyItems = selectedTab == HandbookTab.KeyItems;
            var selectedPerk = selectedTab == HandbookTab.Perks;
            var selectedBeastiary = selectedTab == HandbookTab.Beastiary;
            var selectedMail = selectedTab == HandbookTab.Mail;

            UI.SetTabSelected(selectedAchieve, TabAchievements_UISprite, TabAchievements_Icon_UISprite, _achieveTweenPos);
            UI.SetTabSelected(selectedKeyItems, TabKeyItems_UISprite, TabKeyItems_Icon_UISprite, _keyItemTweenPos);
            UI.SetTabSelected(selectedPerk, TabPerks_UISprite, TabPerks_Icon_UISprite, _perkTweenPos);
            UI.SetTabSelected(selectedBeastiary, TabBeastiary_UISprite, TabBeastiary_Icon_UISprite, _beastiaryTweenPos);
            UI.SetTabSelected(selectedMail, TabMail_UISprite, TabMail_Icon_UISprite, _MailTweenPos);

            SetSelectedContent(selectedAchieve, ContentAchiev_UIWidget);
            SetSelectedContent(selectedKeyItems, ContentKeyItem_UIWidget);
            SetSelectedContent(selectedPerk, ContentPerks_UIWidget);
            SetSelectedContent(selectedBeastiary, ContentBeastiary_UIWidget);
            SetSelectedContent(selectedMail, ContentMail_UIWidget);

            var tabInitialized = false;

            // TryGetValue guards against a tab that has no entry in initializedTabs. Such a tab is
            // neither built nor marked as built.
            if (initializedTabs.TryGetValue(tab, out tabInitialized))
            {
                if (!tabInitialized)
                {
                    InitializeTab(tab);
                    initializedTabs[tab] = true;
                }
            }

            // SetBeastInfo runs on every tab switch but returns at once while no monster is
            // selected, which is the case until the beastiary has been built.
            SetBeastInfo();
            SetMainTitle();

            // Only the selected tab is refreshed. The Count > 0 checks skip perks, achievements
            // and key items until their slots exist. Each scrollbar is reset to value 0, so every
            // visit starts its list from the same scroll position.
            if ((selectedPerk) && (playerPerkSlots.Count > 0))
            {
                RefreshPlayerPerks();
                PerkScrollBar_UIScrollBar.value = 0f;
            }
            else if ((selectedAchieve) && (achieveSlots.Count > 0))
            {
                RefreshAchieveSlots();
                AchievScrollBar_UIScrollBar.value = 0f;
            }
            else if ((selectedKeyItems) && (keyItemSlots.Count > 0))
            {
                RefreshKeyItemSlots();
                KeyItemScrollBar_UIScrollBar.value = 0f;
            }
            else if (selectedBeastiary)
            {
                // The beastiary refresh has no slot-count check. With no slots, the loop in
                // RefreshBeastiarySlots simply does nothing.
                RefreshBeastiarySlots();
            }
            else if (selectedMail)
            {
                // Mail is rebuilt on every visit. The old rows are cleaned up first, then
                // SetMailContent spawns a fresh row for each message in the mailbox, so changes
                // made to the mailbox elsewhere show up here.
                CleanupMail();
                SetMailContent();
            }

            if (tab == HandbookTab.Perks)
            {
                // The tip check runs whenever the perks tab is shown, including when the screen is
                // reopened on that tab, because Init passes init = true.
                TipManager.Check(TipType.EmberBonusesIntro);
            }
        }

        /// <summary>
        /// Builds a tab's slots and bindings once. SetSelectedTab calls it only while that tab's
        /// initializedTabs entry is false. The beastiary case spawns new mastery widgets, pages and
        /// slots every time it runs, so it must stay one-shot.
        /// </summary>
        public void InitializeTab(HandbookTab tab)
        {
            switch (tab)
            {
                case HandbookTab.Achievements:
                    Int32 secretAchievements = 0;
                    Int32 secretAchievementsComplete = 0;

                    // Achievements are listed in sortOrder. Slot i receives allAchievements[i], so
                    // this relies on Populate leaving the slot list with at least that many
                    // entries.
                    var allAchievements = DefManager.achievementDefList.OrderBy(x => x.sortOrder).ToList();
                    CmpAchieve.Populate(achieveSlots, AchievGrid_T, allAchievements.Count);

                    for (var i = 0; i < allAchievements.Count; i++)
                    {
                        var slot = achieveSlots[i];
                        slot.achieveDef = allAchievements[i];
                        // slot is declared inside the loop, so each lambda captures its own slot.
                        // A click then passes that slot's index to OnClickAchieveSlot, which tries
                        // to claim it.
                        slot.button.clickCallback = () => { OnClickAchieveSlot(slot.index); };

                        var achieve = PlayerManager.playerAchievements.GetAchieve(slot.achieveDef.id);

                        if (slot.achieveDef.secret)
                        {
                            secretAchievements++;

                            if (achieve != null && achieve.progress >= slot.achieveDef.goals[0])
                            {
                                secretAchievementsComplete++;
                            }
                        }
                    }

                    // The secret-count label shows the player's total achievement levels as
                    // reported by PlayerManager.
                    SecretCount_LBL_UILabel.text = PlayerManager.playerAchievements.GetTotalAchievementLevels().ToString();

                    // Index 0 goes through the claim path. If the first slot can be claimed and no
                    // shared request is pending, opening the achievements tab for the first time
                    // sends a claim for that slot.
                    OnClickAchieveSlot(0);
                    break;
                case HandbookTab.Beastiary:
                    // Each beastiary page holds at most five monsters.
                    Int32 maxMonstersPageCount = 5;

                    // The three mastery widgets are spawned into the mastery grid and laid out
                    // once here. After that, SetBeastInfo only changes what they show.
                    masterySlot1 = CmpBeastMastery.Spawn(Beastiary_MasteryGrid_T);
                    masterySlot2 = CmpBeastMastery.Spawn(Beastiary_MasteryGrid_T);
                    masterySlot3 = CmpBeastMastery.Spawn(Beastiary_MasteryGrid_T);

                    Beastiary_MasteryGrid_UIGrid.Reposition();
                    
                    // Keeps monsters with an id below 1000 that are not hidden, ordered by
                    // sortOrder. This list fixes the order of pages, slots and selection indices
                    // for the rest of the session.
                    filteredMonsters = Game.Def.MonsterDefs.monsterDefs.Where(monster => monster.id < 1000 && monster.hideInBeastiary == false).OrderBy(x => x.sortOrder).ToList();

                    var countOfAllMonsters = filteredMonsters.Count;
                    // The page count rounds up. For example, 12 monsters / 5 = 2.4, which gives 3
                    // pages. With 0 monsters there are 0 pages and no slots.
                    var pagesNeeded = Mathf.CeilToInt(Convert.ToSingle(countOfAllMonsters) / Convert.ToSingle(maxMonstersPageCount));

                    // Page indicators are created only when there is more than one page. That is
                    // why OnBeastPageCenter touches them only when beastPages.Count > 1.
                    if (pagesNeeded > 1)
                    {
                        CmpMiniSelection.Populate(miniSelectionBeastiary, Beastiary_MiniSelectionGrid_UIGrid, pagesNeeded);
                    }

                    var filteredMonsterIndex = 0;
                    var remainingToAdd = countOfAllMonsters;

                    for (var uilgrid = 0; uilgrid < pagesNeeded; uilgrid++)
                    {
                        // Each page takes five monsters and the last page takes whatever remains.
                        // With 12 monsters the pages hold 5, 5 and 2.
                        var monstersToAdd = remainingToAdd >= maxMonstersPageCount ? maxMonstersPageCount : remainingToAdd;

                        // Page grid named monsterPage_ plus the page number, sized for
                        // monstersToAdd cells of 32 by 32 and centered on its pivot.
                        var grid = CmpGrid.Spawn(Beastiary_BeastGrid_T, "monsterPage_" + uilgrid, monstersToAdd, 32, 32, UIWidget.Pivot.Center);
                        beastPages.Add(grid);

                        // The inner loop stops after five monsters or when none remain.
                        // remainingToAdd and filteredMonsterIndex carry over from page to page, so
                        // each filtered monster is placed exactly once.
                        for (var monster = 0; monster < maxMonstersPageCount && remainingToAdd > 0; remainingToAdd--, monster++)
                        {
                            var monsterDef = filteredMonsters[filteredMonsterIndex];

                            var slot = CmpBeastSlot.Spawn(grid.transform);
                            // Copying the index into a per-iteration local keeps each click
                            // handler bound to its own monster. A lambda capturing
                            // filteredMonsterIndex itself would see its value after all the
                            // increments.
                            var selectionIndex = filteredMonsterIndex;
                            slot.SetContent(selectionIndex, monsterDef, () => { OnBeastClick(selectionIndex); });
                            beastSlots.Add(slot);
                            filteredMonsterIndex++;
                        }

                        // Each page lays out its slots before getting its background frame. The
                        // outer beast grid is repositioned once, after every page exists.
                        grid.grid.Reposition();
                        grid.AddBackgroundFrame();
                    }

                    Beastiary_BeastGrid_UIGrid.Reposition();

                    // Selecting index 0 fills the detail panel with the first filtered monster
                    // right away.
                    OnBeastClick(0);
                    // Centering on page 0 and reselecting slot 0 run after a 0.1 second delay
                    // through Game.DelayedFunction. By then InitializeTab and SetSelectedTab have
                    // returned and the grids have been repositioned.
                    Game.DelayedFunction(() => 
                    {
                        CenterOnBeastPage(0);
                        CenterOnMonsterSlot(0);
                    }, 
                    0.1f);
                    break;
                case HandbookTab.KeyItems:
                    // Key items are rebuilt in full by RefreshKeyItemSlots. On the first visit
                    // SetSelectedTab calls it again right after this, because the slot list is
                    // then non-empty.
                    RefreshKeyItemSlots();
                    break;
                case HandbookTab.Perks:
                    // Perks are listed in sortOrder. Populate is given RefreshActivePerkLabel and
                    // PerksMaxedCallback as callbacks alongside the slot count.
                    var allPlayerPerks = DefManager.GetAllPlayerPerkDefs().OrderBy(x => x.sortOrder).ToList();

                    CmpPlayerPerk.Populate(playerPerkSlots, PerkGrid_T, allPlayerPerks.Count, RefreshActivePerkLabel, PerksMaxedCallback);
                    // The grid is laid out before the slots are filled. Later refreshes do not
                    // call Reposition for perks again.
                    PerkGrid_UIGrid.Reposition();

                    for (var i = 0; i < playerPerkSlots.Count; i++)
                    {
                        var slot = playerPerkSlots[i];
                        // slot is a per-iteration local, so each button toggles its own perk by
                        // slot.index. allPlayerPerks[i] relies on the slot list being no longer
                        // than the def list.
                        slot.ActivateButton_TinyButton.clickCallback = delegate
                        {
                            OnClickPlayerPerkSlot(slot.index);
                        };
                        slot.SetContent(allPlayerPerks[i]);
                    }
                    break;
                case HandbookTab.Mail:
                    // Only the row list is created here. SetMailContent spawns the rows each time
                    // the tab is shown.
                    _mailItems = new List<CmpMailItem>();
                    
                    // The news button opens the news popup and hides the status badge.
                    // SetMailContent shows the badge again on a later visit if DefManager.NewNews
                    // still reports news.
                    NewsIcon_TinyButton.clickCallback = () => {             
                        UI.ShowPopup(UISubType.PopupNews);
                        StatusNotification_T.SetActive(false);
                    };
                    break;
            }
        }

        /// <summary>
        /// Shows a tab's content root only while its tab is selected. SetSelectedTab calls it for
        /// all five roots, so every other root is hidden.
        /// </summary>
        public void SetSelectedContent(Boolean selected, UIWidget content)
        {
            content.gameObject.SetActive(selected);
        }

        /// <summary>
        /// Builds a localization token from the selected tab: ui_common_ plus a suffix, for example
        /// ui_common_perks. Mail replaces the whole token with ui_mail_title. A tab not listed
        /// leaves only the bare ui_common_ prefix.
        /// </summary>
        public void SetMainTitle()
        {
            var title = "ui_common_";

            switch (selectedTab)
            {
                case HandbookTab.Achievements:
                    title += "achievements";
                    break;
                case HandbookTab.Beastiary:
                    title += "beastiary";
                    break;
                case HandbookTab.KeyItems:
                    title += "keyitems";
                    break;
                case HandbookTab.Perks:
                    title += "perks";
                    break;
                case HandbookTab.Mail:
                    title = "ui_mail_title";
                    break;
            }

            Title_TinyLabel.Token = title;
        }





        #region Key Items

        /// <summary>
        /// Sends a request to flip a toggleable key item between Unlocked and Locked, then clears
        /// the slot's new marker. An out-of-range index returns with no effect. No request is sent
        /// while a shared request is pending, while the player has no instance of the item, or
        /// while the item cannot be toggled, but NotNew still runs in those cases.
        /// </summary>
        public void ToggleSelectedKeyItem(Int32 selectedIndex)
        {
            // InRange bounds the index by 0 and the slot count. An index outside that gives null,
            // so the next check returns early.
            var slot = selectedIndex.InRange(0, keyItemSlots.Count) ? keyItemSlots[selectedIndex] : null;

            if (slot == null)
            {
                return;
            }

            selectedKeyItemDef = slot.keyItemDef;

            if (selectedKeyItemDef != null)
            {
                var keyItem = PlayerManager.keyItems.GetInst(selectedKeyItemDef.id);

                if (!makingServerRequest && keyItem != null && selectedKeyItemDef.canToggle)
                {
                    // Unlocked becomes Locked, and any other status becomes Unlocked. The function
                    // string names the server handler that receives the request.
                    var request = new SwitchKeyItemStatusRequest
                    {
                        function = "PlayerService.SwitchStatusOnKeyItem",
                        keyItemId = selectedKeyItemDef.id,
                        newStatus = keyItem.status == KeyItemStatus.Unlocked ? KeyItemStatus.Locked : KeyItemStatus.Unlocked
                    };

                    ServerManager.SendRequest(request, OnToggleSelectedKeyItemResponse);
                    // Set after SendRequest. OnToggleSelectedKeyItemResponse clears it when the
                    // reply arrives.
                    makingServerRequest = true;
                }

                slot.NotNew();
            }
        }

        /// <summary>
        /// Parses the server reply. On success it writes the server's newStatus onto the local key
        /// item and rebuilds the key-item list. The shared busy flag is cleared whether or not the
        /// call succeeded, so a failed toggle can be tried again.
        /// </summary>
        public void OnToggleSelectedKeyItemResponse(String json)
        {
            var response = JsonUtility.FromJson<SwitchKeyItemStatusResponse>(json);

            if (response.success)
            {
                var keyItem = PlayerManager.keyItems.GetInst(response.keyItemId);

                if (keyItem != null)
                {
                    keyItem.status = response.newStatus;
                    RefreshKeyItemSlots();
                }
            }

            makingServerRequest = false;
        }

        /// <summary>
        /// Rebuilds the key-item grid. It takes every key item def in sortOrder, drops the owned
        /// items that are not the best in their category, spawns one slot for each remaining def,
        /// wires each slot's buttons and then refreshes every slot.
        /// </summary>
        public void RefreshKeyItemSlots()
        {
            // Existing slots are handed to CleanupTinyCmpList before Populate spawns the new set.
            UIComponents.CleanupTinyCmpList(keyItemSlots);

            var allKeyItems = DefManager.keyItemDefs.Select(def => def.Value).OrderBy(x => x.sortOrder).ToList();

            // Walks backwards so that RemoveAt(i) only shifts entries already visited. A forward
            // loop would skip the item that follows each removal.
            for (Int32 i = allKeyItems.Count - 1; i > -1; i--)
            {
                var currentKeyItemDef = allKeyItems[i];
                var currentInst = PlayerManager.keyItems.GetInst(currentKeyItemDef.id);

                // Only defs the player owns and that have a category other than None are filtered.
                // Unowned defs and uncategorized items stay in the list.
                if (currentInst != null && currentKeyItemDef.category != KeyItemCategory.None)
                {
                    var bestItemInCategory = PlayerManager.keyItems.BestItemInCategory(currentKeyItemDef.category);

                    // An owned new item whose categoryPosition is below the best item's loses its
                    // new flag, and badges are rechecked, because the next check removes it from
                    // the grid. For example, with the best at position 3 and a new owned item at
                    // position 1, the position-1 item is marked not new.
                    if (bestItemInCategory != null && currentKeyItemDef.categoryPosition < bestItemInCategory.Def.categoryPosition && currentInst != null && currentInst.isNew)
                    {
                        currentInst.isNew = false;
                        ScreenGame.instance.CheckForNewNotifications();
                    }

                    // Every owned item in a category other than the best one is removed, so each
                    // category shows at most one owned entry.
                    if (bestItemInCategory != null && currentKeyItemDef.id != bestItemInCategory.Def.id)
                    {
                        allKeyItems.RemoveAt(i);
                    }
                }
            }

            // Populate sizes the slot list to the filtered def count. The loop below pairs slot i
            // with allKeyItems[i].
            CmpKeyItem.Populate(keyItemSlots, KeyItemGrid_T, allKeyItems.Count);

            for (Int32 i = 0; i < keyItemSlots.Count; i++)
            {
                var slot = keyItemSlots[i];
                slot.keyItemDef = allKeyItems[i];

                if (slot.keyItemDef.id == 0) // player name change
                {
                    // The id 0 item opens the name entry popup instead of sending a toggle
                    // request.
                    slot.ActivateButton_TinyButton.clickCallback = delegate
                    {
                        UI.ShowPopup(UISubType.PopupGuildMemberNameEntry);
                        slot.NotNew();
                    };
                }
                else
                {
                    // Other items toggle through ToggleSelectedKeyItem by selectionIndex, which
                    // indexes keyItemSlots. selectionIndex must therefore equal the slot's
                    // position in the list.
                    slot.ActivateButton_TinyButton.clickCallback = delegate
                    {
                        ToggleSelectedKeyItem(slot.selectionIndex);
                    };
                }

                // Clicking the slot background only clears the new marker.
                slot.bg_TinyButton.clickCallback = slot.NotNew;
            }

            // Refresh runs in a second pass, after every slot has its def and callbacks.
            for (Int32 i = 0; i < keyItemSlots.Count; i++)
            {
                var slot = keyItemSlots[i];
                slot.Refresh();
            }

            // The grid is laid out after the refresh pass, so the slots are placed in their final
            // state.
            KeyItemGrid_UIGrid.Reposition();
        }

        #endregion





        #region Beastiary

        /// <summary>
        /// Redraws every beast slot from current data. The slots themselves are built once by
        /// InitializeTab and never respawned.
        /// </summary>
        public void RefreshBeastiarySlots()
        {
            for (var i = 0; i < beastSlots.Count; i++)
            {
                beastSlots[i].Refresh();
            }
        }

        #endregion





        #region Perks

        /// <summary>
        /// Toggles the perk at this slot index and clears its new marker. Badges are then
        /// rechecked, because the perks badge follows PlayerManager.HasNewPlayerPerks.
        /// </summary>
        void OnClickPlayerPerkSlot(Int32 index)
        {
            var slot = playerPerkSlots[index];

            slot.ToggleActive();
            slot.SetNotNew();

            ScreenGame.instance.CheckForNewNotifications();
        }

        /// <summary>
        /// Redraws every perk slot first, then the active counter, so the counter reflects the
        /// slots' current state.
        /// </summary>
        void RefreshPlayerPerks()
        {
            for (Int32 i = 0; i < playerPerkSlots.Count; i++)
            {
                var slot = playerPerkSlots[i];
                slot.Refresh();
            }

            RefreshActivePerkLabel();
        }

        /// <summary>
        /// Shows active perks over the global cap; for example, 2 active with a cap of 3 reads 2/3.
        /// It then plays a pop on the active icon.
        /// </summary>
        void RefreshActivePerkLabel()
        {
            var playerActivePerkAmount = PlayerManager.GetNumberOfActivePerks();
            var maxActivePerkAmount = DefManager.globalPlayerDataFile.maxActivePerkAmount;

            PerksActiveVal_UILabel.text = playerActivePerkAmount + "/" + maxActivePerkAmount;

            Coroutines.Pop(PerksActiveIcon_T);
        }

        /// <summary>
        /// Marks the counter by setting newStyle to red with a black stroke and swapping to it over
        /// 0.1 seconds, then plays a pop on the counter.
        /// </summary>
        void PerksMaxedCallback()
        {
            var _style = PerksActiveVal_TinyLabel.newStyle;
            _style.color = UILabelColorType.Red;
            _style.stroke = UILabelStrokeType.Black;

            PerksActiveVal_TinyLabel.StyleSwap(0.1f, _style);

            Coroutines.Pop(PerksActiveVal_T);
        }

        #endregion




        #region Achievements

        /// <summary>
        /// Clicking an achievement slot claims its reward. The slot whose index matches sends a
        /// claim if it can be claimed, has a player instance and no shared request is pending.
        /// Other slots are only visited for the index check.
        /// </summary>
        public void OnClickAchieveSlot(Int32 index)
        {
            for (var i = 0; i < achieveSlots.Count; i++)
            {
                var slot = achieveSlots[i];
                var ourIndex = slot.index == index;

                if (ourIndex && slot.canClaim && slot.achieveInst != null && !makingServerRequest)
                {
                    // The request carries the current rewardedLevel. The response returns the new
                    // level, which then replaces it locally.
                    var request = new ClaimAchievementRequest
                    {
                        function = "PlayerService.ClaimAchievementLevel",
                        achieveId = slot.achieveInst.achieveId,
                        rewardedLevel = slot.achieveInst.rewardedLevel
                    };

                    ServerManager.SendRequest(request, OnClaimAchievementResponse);
                    // Set after sending. OnClaimAchievementResponse clears it whether or not the
                    // claim succeeded.
                    makingServerRequest = true;
                }
            }
        }

        /// <summary>
        /// On success it updates the gem balance and the achievement's rewardedLevel from the
        /// server, redraws the slots, then plays the collect sound and the collect effect on the
        /// first slot whose def id matches. The sound and effect run even if the local achievement
        /// was not found. The busy flag is cleared in every case.
        /// </summary>
        public void OnClaimAchievementResponse(String json)
        {
            var response = JsonUtility.FromJson<ClaimAchievementResponse>(json);

            if (response.success)
            {
                var achieve = PlayerManager.playerAchievements.GetAchieve(response.achieveId);

                if (achieve != null)
                {
                    PlayerManager.SetGemsFromServer(response.gemBalance, true);
                    achieve.rewardedLevel = response.newRewardedLevel;
                    RefreshAchieveSlots();
                }

                Audio.PlaySound(SoundFXType.UiAchievementCollected);

                for (Int32 i = 0; i < achieveSlots.Count; i++)
                {
                    if (achieveSlots[i].achieveDef.id == response.achieveId)
                    {
                        achieveSlots[i].PlayCollectEffect();
                        break;
                    }
                }
            }

            makingServerRequest = false;
        }

        /// <summary>
        /// Redraws the slots, lays out the achievement grid again and rechecks badges, because a
        /// claim can change whether any achievement is ready to collect.
        /// </summary>
        public void RefreshAchieveSlots()
        {
            for (var i = 0; i < achieveSlots.Count; i++)
            {
                var slot = achieveSlots[i];
                slot.Refresh();
            }

            AchievGrid_UIGrid.Reposition();

            ScreenGame.instance.CheckForNewNotifications();
        }

        #endregion





        #region Beast Info

        /// <summary>
        /// Marks the slot whose selectionIndex equals index as selected and every other slot as not
        /// selected, then shows that slot's monster. filteredMonsters[i] uses the loop index, which
        /// equals selectionIndex because slots and monsters were added in the same order.
        /// </summary>
        public void OnBeastClick(Int32 index)
        {
            for (var i = 0; i < beastSlots.Count; i++)
            {
                var slot = beastSlots[i];
                var selected = index == slot.selectionIndex;

                slot.SetSelected(selected);

                if (selected)
                {
                    selectedMonsterDef = filteredMonsters[i];
                    SetBeastInfo();
                }
            }
        }

        /// <summary>
        /// Fills the detail area for selectedMonsterDef and does nothing when it is null. A monster
        /// counts as discovered once the player has killed it or been killed by it at least once.
        /// Until then, name, subtitle, description and found-in show the localized mystery text,
        /// the icon is dimmed and the preview click is removed.
        /// </summary>
        public void SetBeastInfo()
        {
            if (selectedMonsterDef != null)
            {
                var unknownText = LocalizationManager.GetText("ui_common_mystery");

                #region Kill count and KilledBy Count
                // Both counts are shown even for undiscovered monsters. Either count being above
                // zero reveals the monster.
                Int64 killCountResult = PlayerManager.monsterMastery.GetKillCount(selectedMonsterDef.id);
                Boolean killCountHasKills = killCountResult > 0;
                Beastiary_MonsterKillsVal_UILabel.text = killCountResult.ToCommaString();

                Int64 killedByCountResult = PlayerManager.monsterMastery.GetKilledByCount(selectedMonsterDef.id);
                Boolean killedByCountHasKills = killedByCountResult > 0;
                Beastiary_MonsterKilledByVal_UILabel.text = killedByCountResult.ToCommaString();

                var monsterHasKills = killCountHasKills || killedByCountHasKills;
                #endregion

                // The score comes from the player's overall monster mastery points, since no
                // monster is passed to GetMonsterMasteryPoints.
                Beastiary_MonsterScore_UILabel.text = PlayerManager.monsterMastery.GetMonsterMasteryPoints().ToString();
                Beastiary_FoundInVal_UILabel.text = monsterHasKills ? selectedMonsterDef.FoundIn : unknownText;

                var masteryLevel = PlayerManager.monsterMastery.GetMasteryLevel(selectedMonsterDef);
                // The title is the localized mastery word, a space and the level in Roman
                // numerals; for example, level 3 gives III. At level 0 only the word and a
                // trailing space remain.
                Beastiary_MasteryTitle_UILabel.text = LocalizationManager.GetText("ui_common_mastery") + " " + (masteryLevel > 0 ? masteryLevel.ToRomanNumerals() : String.Empty);
                Beastiary_MonsterIcon_UISprite.spriteName = selectedMonsterDef.IconLarge;
                // Undiscovered monsters show their large icon tinted with the disabled color.
                // Discovered ones get plain white, which leaves the sprite untinted.
                Beastiary_MonsterIcon_UISprite.color = monsterHasKills ? new Color(1f, 1f, 1f, 1f) : Colors.MASSIVELY_DISABLED_COLOR;

                masterySlot1.SetInfo(selectedMonsterDef, 1);
                masterySlot2.SetInfo(selectedMonsterDef, 2);
                masterySlot3.SetInfo(selectedMonsterDef, 3);

                Beastiary_MonsterName_UILabel.text = monsterHasKills ? selectedMonsterDef.Name : unknownText;
                Beastiary_MonsterSubtitle_UILabel.text = monsterHasKills ? selectedMonsterDef.SubTitle : unknownText;
                Beastiary_MonsterDesc_UILabel.text = monsterHasKills ? selectedMonsterDef.Description : unknownText;

                // frame set for other monster types, change if needed
                if (selectedMonsterDef.rarity == MonsterRarity.Common)
                {
                    // Common uses the plain portrait frame; Elite, Rare and Unique share the elite
                    // frame; Boss has its own. Any other rarity keeps the frame of the monster
                    // shown before.
                    Beastiary_MonsterFrame_UISprite.spriteName = "monster_portrait";
                }
                else if (selectedMonsterDef.rarity == MonsterRarity.Elite || selectedMonsterDef.rarity == MonsterRarity.Rare || selectedMonsterDef.rarity == MonsterRarity.Unique)
                {
                    Beastiary_MonsterFrame_UISprite.spriteName = "monster_portrait_elite";
                }
                else if (selectedMonsterDef.rarity == MonsterRarity.Boss)
                {
                    Beastiary_MonsterFrame_UISprite.spriteName = "monster_portrait_boss";
                }

                // The method group and null need an explicit Action type to share a conditional
                // expression. Undiscovered monsters get no click handler.
                Beastiary_MonsterIcon_TinyButton.clickCallback = monsterHasKills ? ShowCurrentMonsterPreview : null as Action;

                SetStrengthsAndWeaknesses();
            }
        }

        /// <summary>
        /// Updates the page counter and the page indicators when the grid centers a page. The
        /// counter adds up the child counts of the pages up to and including the centered one,
        /// giving the number of the last monster on that page. Pages of 5, 5 and 2 centered on the
        /// second page give 10/12.
        /// </summary>
        private void OnBeastPageCenter(GameObject centeredPage)
        {
            var displayNumberOfCurrentMonster = 0;
            Boolean monsterDisplayNumberDone = false;

            // Runs only with more than one page, the same condition InitializeTab uses to create
            // the page indicators. With a single page the loop is skipped and the first number
            // stays 0.
            if (beastPages.Count > 1)
            {
                for (var i = 0; i < beastPages.Count; i++)
                {
                    var currentBeastPage = beastPages[i];

                    // Counting stops after the centered page, but the loop continues so that every
                    // indicator's selected state is set.
                    if (!monsterDisplayNumberDone)
                    {
                        displayNumberOfCurrentMonster += currentBeastPage.transform.childCount;
                    }

                    Boolean isCentered = currentBeastPage.gameObject == centeredPage;

                    if (isCentered)
                    {
                        monsterDisplayNumberDone = true;
                    }

                    miniSelectionBeastiary[i].SetSelected(isCentered);
                }

                Beastiary_MiniSelectionGrid_UIGrid.Reposition();
            }

            // The second number is the total number of beast slots across all pages.
            Beastiary_PageCount_UILabel.text = String.Format("{0}/{1}", displayNumberOfCurrentMonster, beastSlots.Count);
        }

        /// <summary>
        /// Selects the slot at slotIndex. Assigning selectedMonsterDef afterwards sets the same
        /// monster OnBeastClick already chose, because slot order follows filteredMonsters.
        /// </summary>
        public void CenterOnMonsterSlot(Int32 slotIndex)
        {
            OnBeastClick(slotIndex);
            this.selectedMonsterDef = filteredMonsters[slotIndex];
        }

        /// <summary>
        /// Asks the grid's centering component to center the page at pageIndex. Its onCenter
        /// callback, set in Init, then reports the page to OnBeastPageCenter.
        /// </summary>
        public void CenterOnBeastPage(Int32 pageIndex)
        {
            Beastiary_BeastGrid_UICenterOnChild.CenterOn(beastPages[pageIndex].transform);
        }

        /// <summary>
        /// Rebuilds the strong-against and weak-against lists for selectedMonsterDef from its
        /// damage modifiers. A negative amount goes to the strong grid, and zero or positive goes
        /// to the weak grid; for example, -0.25 lands under strong and 0.5 under weak. Both
        /// headings are shown first, whatever the modifier count.
        /// </summary>
        public void SetStrengthsAndWeaknesses()
        {
            Beastiary_MonsterStrongVs_T.gameObject.SetActive(true);
            Beastiary_MonsterWeakVs_T.gameObject.SetActive(true);

            // Entries from the previous monster are released before new ones are spawned.
            UIComponents.CleanupTinyCmpList(strengthsWeakness);

            for (var i = 0; i < selectedMonsterDef.damageModifiers.Length; i++)
            {
                var currentDamageMod = selectedMonsterDef.damageModifiers[i];

                var newStrengthWeakness = CmpMonsterWeakness.Spawn(currentDamageMod.amount < 0f ? Beastiary_MonsterStrongGrid_UIGrid.transform : Beastiary_MonsterWeakGrid_UIGrid.transform);

                // Null spawns are skipped, so they are never added to strengthsWeakness.
                if (newStrengthWeakness != null)
                {
                    var monsterCount = PlayerManager.monsterMastery.GetKillCount(selectedMonsterDef.id);
                    // The second argument is true when the player has no kills of this monster.
                    newStrengthWeakness.SetContent(currentDamageMod, monsterCount == 0);
                    strengthsWeakness.Add(newStrengthWeakness);
                }
            }

            // Both grids are laid out once, after every entry has been spawned.
            Beastiary_MonsterStrongGrid_UIGrid.Reposition();
            Beastiary_MonsterWeakGrid_UIGrid.Reposition();
        }

        /// <summary>
        /// Opens the preview popup for the selected monster. SetBeastInfo connects it to the icon
        /// only for discovered monsters.
        /// </summary>
        public void ShowCurrentMonsterPreview()
        {
            if (selectedMonsterDef != null)
            {
                UI.ShowMonsterPrevPopup(selectedMonsterDef);
            }
        }

        #endregion

        #region Mail Content

        /// <summary>
        /// Rebuilds the mail list from PlayerManager.MailBox. It resets the unread count and the
        /// selection, spawns one row per message in descending SortOrder, counts the unread ones,
        /// and resets the viewer, the action area, the scroll position and the labels. It must run
        /// after CleanupMail, and after InitializeTab has created _mailItems.
        /// </summary>
        public void SetMailContent()
        {
            _newCount = 0;
            _selectedMessage = null;

            // ToArray copies the mailbox, so the sort reorders only this array and not
            // PlayerManager's collection.
            var messages = PlayerManager.MailBox.ToArray();
            // Sorts in descending SortOrder. With a = 3 and b = 5 the comparison gives 2, so b is
            // placed before a.
            System.Array.Sort(messages, (a, b) => (Int32)(b.SortOrder - a.SortOrder));

            for (var i = 0; i < messages.Length; i++)
            {
                if (messages[i].isNew)
                {
                    _newCount++;
                }

                // The loop spawns a row for every message, read or not. Only the unread ones add
                // to _newCount.
                var curItem = CmpMailItem.Spawn(MailListingGrid_T);
                curItem.SetContent(messages[i]);
                // curItem is a per-iteration local, so each row's click opens its own message and
                // then calls SetIsNew on that same row.
                curItem.BG_TinyButton.clickCallback = () =>
                {
                    CheckMessage(curItem.mailItem);
                    curItem.SetIsNew();
                };
                _mailItems.Add(curItem);
            }

            // With no selection, this clears every row highlight, hides the title and clears the
            // body.
            RefreshSelectedMail();

            NewMessagesAmountLabel_UILabel.text = _newCount.ToString();

            // Hides the action section and sets the body frame to its shorter height until a
            // message with an action is opened.
            SetActionSectionDisplayMail(false);

            MailListingGrid_UIGrid.Reposition();
            // ResetPosition and RestrictWithinBounds run after Reposition, so the scroll view
            // works from the newly laid out rows.
            MailListingScroll_UIScrollView.ResetPosition();
            MailListingScroll_UIScrollView.RestrictWithinBounds(true);

            Action1Button_TinyButton.Initialize();
            Action2Button_TinyButton.Initialize();

            // The {DAYS} placeholder in the localized warning is replaced with DefManager's mail
            // retention day count.
            RetentionWarningLabel_UILabel.text = LocalizationManager.GetText("ui_mail_retention_warning").Replace("{DAYS}", DefManager.GetMailRetentionDays().ToString());

            // The status badge on the news icon follows DefManager.NewNews.
            StatusNotification_T.SetActive(DefManager.NewNews());
        }

        /// <summary>
        /// Opens a message in the viewer. An unread message is marked read and the unread count
        /// drops; badges are rechecked only when the count reaches zero. Then the title and body
        /// are shown, the action buttons are set up, the row highlights are updated, and the
        /// spinner is shown if this message still has a request in flight, so returning to it
        /// mid-request keeps its buttons hidden.
        /// </summary>
        public void CheckMessage(MailInstance thisMessage)
        {
            if (thisMessage.isNew)
            {
                thisMessage.isNew = false;
                _newCount--;

                if (_newCount == 0)
                {
                    ScreenGame.instance.CheckForNewNotifications();
                }
            }

            _selectedMessage = thisMessage;

            MessageTitleLabel_UILabel.text = thisMessage.Subject;

            // The body list is cleared before adding, so only this message's text remains.
            MessageBody_UITextList.Clear();
            MessageBody_UITextList.Add(thisMessage.Body);

            NewMessagesAmountLabel_UILabel.text = _newCount.ToString();

            SetAction(thisMessage);

            RefreshSelectedMail();
            ShowActionSpinnerMail(thisMessage.makingServerRequest);
        }

        /// <summary>
        /// Sets up the action area for one message. Guild invites get Accept and Decline, enabled
        /// only while the message still has an action and the player has no guild. Other messages
        /// with rewards get a single Collect button. Messages with neither get blank labels and no
        /// callbacks. The grid is laid out again at the end because button visibility may have
        /// changed.
        /// </summary>
        void SetAction(MailInstance thisMessage)
        {
            var hasAction = thisMessage.HasAction;

            SetActionSectionDisplayMail(hasAction);

            if (thisMessage.mailType == MailType.GuildInvite)
            {
                // A player who already has GuildData cannot reply. Both buttons stay visible but
                // are disabled, with gray labels and no callbacks.
                var validToRSVP = PlayerManager.GuildData == null;

                Action1Label_UILabel.text = LocalizationManager.GetText("ui_common_accept");
                Action2Label_UILabel.text = LocalizationManager.GetText("ui_common_decline");

                ActionDescriptionLabel_UILabel.text = LocalizationManager.GetText("ui_mail_invite_ready");

                Action1Button_TinyButton.clickCallback = hasAction && validToRSVP ? () => { RSVPAction(true); } : null;
                Action2Button_TinyButton.clickCallback = hasAction && validToRSVP ? () => { RSVPAction(false); } : null;

                Action2Button_T.gameObject.SetActive(true);
                Action1Button_T.gameObject.SetActive(true);

                Action1Button_TinyButton.EnableButton(hasAction && validToRSVP);
                Action2Button_TinyButton.EnableButton(hasAction && validToRSVP);

                Action1Label_TinyLabel.Stroke = validToRSVP ? UILabelStrokeType.BlackLarge : UILabelStrokeType.BlackLargeNoGradient;
                Action2Label_TinyLabel.Stroke = validToRSVP ? UILabelStrokeType.BlackNoGradient : UILabelStrokeType.BlackLargeNoGradient;
                Action1Label_TinyLabel.Color = validToRSVP ? UILabelColorType.Orange : UILabelColorType.Gray;
                Action2Label_TinyLabel.Color = validToRSVP ? UILabelColorType.Orange : UILabelColorType.Gray;
            }
            else
            {
                // Any reward entry counts. Collect is enabled and connected only while HasAction
                // is true, so once the message is handled the button stays visible but disabled.
                var hasReward = thisMessage.MailDef.rewards.Length > 0;

                if (hasReward)
                {
                    Action1Button_TinyButton.EnableButton(hasAction);
                    Action1Label_UILabel.text = LocalizationManager.GetText("ui_common_collect");
                    ActionDescriptionLabel_UILabel.text = LocalizationManager.GetText("ui_mail_loot_ready");

                    Action1Button_TinyButton.clickCallback = hasAction ? (Action)LootAction : null;

                    Action2Button_T.gameObject.SetActive(false);
                    Action1Button_T.gameObject.SetActive(true);
                }
                else
                {
                    // This branch only blanks the labels and callbacks. It does not change whether
                    // the buttons are active.
                    Action1Label_UILabel.text = String.Empty;
                    Action1Button_TinyButton.clickCallback = null;
                    Action2Label_UILabel.text = String.Empty;
                    Action2Button_TinyButton.clickCallback = null;
                }
            }

            ActionsGrid_UIGrid.Reposition();
        }

        /// <summary>
        /// Shows or hides the action area and sizes the body frame: 284 high with actions and 245
        /// without.
        /// </summary>
        void SetActionSectionDisplayMail(Boolean show)
        {
            ActionSection_T.gameObject.SetActive(show);
            RetentionWarningLabel_T.SetActive(false);
            BodyFrame_UISprite.height = show ? 284 : 245;
        }

        /// <summary>
        /// Highlights the row whose message is the selected one, compared by reference. With no
        /// selection no row is highlighted, the title is hidden and the body is cleared.
        /// </summary>
        public void RefreshSelectedMail()
        {
            for (Int32 i = 0; i < _mailItems.Count; i++)
            {
                _mailItems[i].MailSelectedFG_T.gameObject.SetActive((_selectedMessage == _mailItems[i].mailItem));
            }

            MessageTitleLabel_T.gameObject.SetActive(_selectedMessage != null);

            if (_selectedMessage == null)
            {
                MessageBody_UITextList.Clear();
            }
        }

        /// <summary>
        /// The spinner and the action buttons are mutually exclusive: showing the spinner hides the
        /// buttons grid, and hiding the spinner shows it again.
        /// </summary>
        void ShowActionSpinnerMail(Boolean show)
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
        /// Returns true when any listed message has a request in flight. LootAction and RSVPAction
        /// check it, so only one mail request runs at a time across all rows.
        /// </summary>
        Boolean IsMakingServerRequest()
        {
            for (Int32 i = 0; i < _mailItems.Count; i++)
            {
                var item = _mailItems[i];

                if (item.mailItem.makingServerRequest)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends a collect request for the selected message unless another mail request is pending.
        /// The spinner is shown and the message flagged before sending; RewardsRetrievedResponse or
        /// ClearMailRequest undoes both when the reply arrives.
        /// </summary>
        void LootAction()
        {
            if (IsMakingServerRequest())
            {
                return;
            }

            ShowActionSpinnerMail(true);
            _selectedMessage.makingServerRequest = true;
            var request = new RetrieveMailRewardsRequest
            {
                function = "MailService.RetrieveReward",
                mailId = _selectedMessage.id
            };
            ServerManager.SendRequest(request, RewardsRetrievedResponse);
        }

        /// <summary>
        /// Same pattern as LootAction, for a guild invite; the request carries the mail id and
        /// whether the invite was accepted or declined.
        /// </summary>
        public void RSVPAction(Boolean accepted)
        {
            if (IsMakingServerRequest())
            {
                return;
            }

            ShowActionSpinnerMail(true);
            _selectedMessage.makingServerRequest = true;

            var request = new RSVPToGuildInviteRequest
            {
                function = "GuildService.RSVPToInvite",
                mailId = _selectedMessage.id,
                accept = accepted
            };
            ServerManager.SendRequest(request, RSVPSentResponse);
        }

        /// <summary>
        /// On success it hides the spinner, stores the returned guild and member data, and marks
        /// the message handled, which reruns SetAction with GuildData now set. On failure every
        /// in-flight flag is cleared so the player can try again.
        /// </summary>
        public void RSVPSentResponse(String responseJSON)
        {
            var response = JsonUtility.FromJson<RSVPToGuildInviteResponse>(responseJSON);

            if (response.success)
            {
                ShowActionSpinnerMail(false);

                PlayerManager.SetGuildData(response.guildData, response.guildMemberData);

                SetMailManaged(response.mailId);
            }
            else
            {
                ClearMailRequest();
            }
        }

        /// <summary>
        /// On success it hides the spinner, marks the message handled and passes the reward data to
        /// Game.HandleRewards. On failure it clears every mail request flag.
        /// </summary>
        public void RewardsRetrievedResponse(String responseJSON)
        {
            var response = JsonUtility.FromJson<RetrieveMailRewardsResponse>(responseJSON);

            if (response.success)
            {
                ShowActionSpinnerMail(false);

                SetMailManaged(response.mailId);

                Action onMonsterQueueShown = null;
                Action onRewardedShown = null;

                if (response.rewardData.pendingGear != null && response.rewardData.pendingGear.Length > 0)
                {
                    onMonsterQueueShown = null;
                    onRewardedShown = null;
                }

                Game.HandleRewards(response.rewardData, null, onMonsterQueueShown, onRewardedShown, null, false);
            }
            else
            {
                ClearMailRequest();
            }
        }

        /// <summary>
        /// Hides the spinner and clears the in-flight flag on every mailbox message, not only the
        /// selected one, so IsMakingServerRequest returns false afterwards.
        /// </summary>
        private void ClearMailRequest()
        {
            ShowActionSpinnerMail(false);

            for (Int32 i = 0; i < PlayerManager.MailBox.Count; i++)
            {
                PlayerManager.MailBox[i].makingServerRequest = false;
            }
        }

        /// <summary>
        /// Finds the first listed row with the given mail id, marks its message as handled and no
        /// longer pending, lets the row update its action state, and sets up the action area again
        /// for that message. An id not in the list changes nothing.
        /// </summary>
        void SetMailManaged(Int64 mailId)
        {
            for (Int32 i = 0; i < _mailItems.Count; i++)
            {
                var item = _mailItems[i];

                if (item.mailItem.id == mailId)
                {
                    item.mailItem.dataManaged = true;
                    item.mailItem.makingServerRequest = false;
                    item.CheckAction();
                    SetAction(item.mailItem);
                    break;
                }
            }
        }

        /// <summary>
        /// Hands the current rows to CleanupTinyCmpList. SetSelectedTab calls this right before
        /// SetMailContent, so the old rows are released before new ones are spawned.
        /// </summary>
        public void CleanupMail()
        {
            UIComponents.CleanupTinyCmpList(_mailItems);
        }
        #endregion
    }
}
