/*
 * Holds the state of the ScreenHUD class: cached references to its UI components, tuning
 * constants, flags for run, revive, path and tutorial phases, and the element masks that decide
 * which HUD regions a mode shows. The component references are marked [NonSerialized]. Unity does
 * not save them or expose them in the Inspector, so they are null until code assigns them. The
 * plain public fields, such as the button arrays and the Cmp components, can be set in the
 * Inspector instead. The static fields (the instance slot, the current mask, circle-wipe overrides
 * and the side bounds) are shared by every ScreenHUD object and are never serialized.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
    public partial class ScreenHUD : UIBase
    {
        /// <summary>
        /// Each cached field is named as its node prefix, then an underscore, then the component
        /// type (_T for Transform), so one prefix can occur in several type blocks. [NonSerialized]
        /// makes Unity's serializer skip these fields. Whatever assigns them must do so at runtime,
        /// before anything reads them.
        /// </summary>
        [NonSerialized] public BoxCollider2D NookInfoLeaderBoardButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D NookInfoRules_BoxCollider2D;
        [NonSerialized] public BoxCollider2D NookLeaderBoardButt_BoxCollider2D;
        [NonSerialized] public BoxCollider2D NookRefreshFish_BoxCollider2D;
        [NonSerialized] public BoxCollider2D AutorunToggle_BoxCollider2D;
        [NonSerialized] public BoxCollider2D ReviveItemBG_BoxCollider2D;
        [NonSerialized] public BoxCollider2D GemCostButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D WatchAdButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D SkipButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D OutpostSkipSave_BoxCollider2D;
        [NonSerialized] public BoxCollider2D OutpostQuit_BoxCollider2D;
        [NonSerialized] public BoxCollider2D OutpostContinue_BoxCollider2D;
        [NonSerialized] public BoxCollider2D FishingControlButton_BoxCollider2D;
        /// <summary>
        /// Typed as this same class. The ScreenHUD prefix also appears on ScreenHUD_T and
        /// ScreenHUD_UIPanel.
        /// </summary>
        [NonSerialized] public ScreenHUD ScreenHUD_ScreenHUD;
        /// <summary>
        /// The thirteen TinyButton prefixes match the thirteen BoxCollider2D prefixes above, in the
        /// same order. Adding a button node means adding a field in both blocks if the pairing is
        /// to hold.
        /// </summary>
        [NonSerialized] public TinyButton NookInfoLeaderBoardButton_TinyButton;
        [NonSerialized] public TinyButton NookInfoRules_TinyButton;
        [NonSerialized] public TinyButton NookLeaderBoardButt_TinyButton;
        [NonSerialized] public TinyButton NookRefreshFish_TinyButton;
        [NonSerialized] public TinyButton AutorunToggle_TinyButton;
        [NonSerialized] public TinyButton ReviveItemBG_TinyButton;
        [NonSerialized] public TinyButton GemCostButton_TinyButton;
        [NonSerialized] public TinyButton WatchAdButton_TinyButton;
        [NonSerialized] public TinyButton SkipButton_TinyButton;
        [NonSerialized] public TinyButton OutpostSkipSave_TinyButton;
        [NonSerialized] public TinyButton OutpostQuit_TinyButton;
        [NonSerialized] public TinyButton OutpostContinue_TinyButton;
        [NonSerialized] public TinyButton FishingControlButton_TinyButton;
        /// <summary>
        /// Every TinyLabel prefix here also has a UILabel field further down with the same name
        /// before the suffix. A label change may need both references kept in step.
        /// </summary>
        [NonSerialized] public TinyLabel UnclaimedLootLabel_TinyLabel;
        [NonSerialized] public TinyLabel UnclaimedLootAmount_TinyLabel;
        [NonSerialized] public TinyLabel EnteringLBL_TinyLabel;
        [NonSerialized] public TinyLabel EnteringAreaVal_TinyLabel;
        [NonSerialized] public TinyLabel PowerAdjustmentLbl_TinyLabel;
        [NonSerialized] public TinyLabel ArcheryRoundVal_TinyLabel;
        [NonSerialized] public TinyLabel ArcheryScoreVal_TinyLabel;
        [NonSerialized] public TinyLabel ChooseChestRoundVal_TinyLabel;
        [NonSerialized] public TinyLabel ChooseChestScoreVal_TinyLabel;
        [NonSerialized] public TinyLabel NookInfoBestLbl_TinyLabel;
        [NonSerialized] public TinyLabel NookInfoBestVal_TinyLabel;
        [NonSerialized] public TinyLabel NookInfoNameLbl_TinyLabel;
        [NonSerialized] public TinyLabel NookInfoRankLbl_TinyLabel;
        [NonSerialized] public TinyLabel NookInfoRankVal_TinyLabel;
        [NonSerialized] public TinyLabel MinecartScoreVal_TinyLabel;
        [NonSerialized] public TinyLabel MinigameCommonRound_TinyLabel;
        [NonSerialized] public TinyLabel MinigameCommonRoundVal_TinyLabel;
        [NonSerialized] public TinyLabel MinigameCommonGameOver_TinyLabel;
        [NonSerialized] public TinyLabel ArcheryBullseyeVal_TinyLabel;
        [NonSerialized] public TinyLabel ChooseChestBestLbl_TinyLabel;
        [NonSerialized] public TinyLabel ChooseChestBestVal_TinyLabel;
        [NonSerialized] public TinyLabel CurDungeonTime_TinyLabel;
        [NonSerialized] public TinyLabel CurrentTime_TinyLabel;
        [NonSerialized] public TinyLabel CurrentLootDrop_TinyLabel;
        [NonSerialized] public TinyLabel MinecartBestLbl_TinyLabel;
        [NonSerialized] public TinyLabel MinecartBestVal_TinyLabel;
        [NonSerialized] public TinyLabel CurrentDistance_TinyLabel;
        [NonSerialized] public TinyLabel LootCount_TinyLabel;
        [NonSerialized] public TinyLabel ArcheryRoundTimeVal_TinyLabel;
        [NonSerialized] public TinyLabel RodDurabilityBar_LBL_TinyLabel;
        [NonSerialized] public TinyLabel HealthNum_TinyLabel;
        [NonSerialized] public TinyLabel ContinueLabel_TinyLabel;
        [NonSerialized] public TinyLabel ContinueCountdown_TinyLabel;
        [NonSerialized] public TinyLabel ReviveItemCount_TinyLabel;
        [NonSerialized] public TinyLabel ReviveItemTimer_TinyLabel;
        [NonSerialized] public TinyLabel GemCostVal_TinyLabel;
        [NonSerialized] public TinyLabel WatchAdTimer_TinyLabel;
        [NonSerialized] public TinyLabel Skip_LBL_TinyLabel;
        [NonSerialized] public TinyLabel OutpostSkipSave_LBL_TinyLabel;
        [NonSerialized] public TinyLabel OutpostQuitLbl_TinyLabel;
        [NonSerialized] public TinyLabel OutpostContinue_LBL_TinyLabel;
        [NonSerialized] public TinyLabel FishingButton_LBL_TinyLabel;
        [NonSerialized] public TinyLabel AP_TinyLabel;
        [NonSerialized] public TinyLabel TapToCastLabel_TinyLabel;
        [NonSerialized] public TinyLabel FishDistance_TinyLabel;
        [NonSerialized] public TinyLabel TutorialLeftLBL_TinyLabel;
        [NonSerialized] public TinyLabel TutorialRightLBL_TinyLabel;
        /// <summary>
        /// Each of these nine TinyUIAnim prefixes also has a UISprite field of the same prefix.
        /// </summary>
        [NonSerialized] public TinyUIAnim LeftLaneArrow_TinyUIAnim;
        [NonSerialized] public TinyUIAnim RightLaneArrow_TinyUIAnim;
        [NonSerialized] public TinyUIAnim StraightLaneArrow_TinyUIAnim;
        [NonSerialized] public TinyUIAnim HealthBarAnim_TinyUIAnim;
        [NonSerialized] public TinyUIAnim HeartIconAnim_TinyUIAnim;
        [NonSerialized] public TinyUIAnim OutpostSpinner_TinyUIAnim;
        [NonSerialized] public TinyUIAnim APBarAnim_TinyUIAnim;
        [NonSerialized] public TinyUIAnim ApIconAnim_TinyUIAnim;
        [NonSerialized] public TinyUIAnim EmberFadeIn_TinyUIAnim;
        /// <summary>
        /// The Transform block is the widest group and covers containers, sprites, labels and
        /// buttons alike. For nodes that also carry another component, the matching _T field sits
        /// alongside it under the same prefix.
        /// </summary>
        [NonSerialized] public Transform ScreenHUD_T;
        [NonSerialized] public Transform UnclaimedLootContainer_T;
        [NonSerialized] public Transform UnclaimedLootBG_T;
        [NonSerialized] public Transform UnclaimedLootLabel_T;
        [NonSerialized] public Transform UnclaimedLootAmount_T;
        [NonSerialized] public Transform UnclaimedLootDropInGrid_T;
        [NonSerialized] public Transform TC_T;
        [NonSerialized] public Transform BossHpContainer_T;
        [NonSerialized] public Transform BossHpBar_T;
        [NonSerialized] public Transform BossShieldVal_T;
        [NonSerialized] public Transform BossHpVal_T;
        [NonSerialized] public Transform BossHpIcon_T;
        [NonSerialized] public Transform BossHpIconTeeth_T;
        [NonSerialized] public Transform BossHPAnimContainer_T;
        [NonSerialized] public Transform BossHPAnim_T;
        [NonSerialized] public Transform LeftLaneArrow_T;
        [NonSerialized] public Transform RightLaneArrow_T;
        [NonSerialized] public Transform StraightLaneArrow_T;
        [NonSerialized] public Transform EnteringLBL_T;
        [NonSerialized] public Transform EnteringAreaVal_T;
        [NonSerialized] public Transform PowerAdjustmentLbl_T;
        /// <summary>
        /// SwitchBranchTimer has a Transform and a UISprite reference, but no label or animator
        /// field.
        /// </summary>
        [NonSerialized] public Transform SwitchBranchTimer_T;
        [NonSerialized] public Transform ArcheryContainer1_T;
        [NonSerialized] public Transform ArcheryRoundVal_T;
        [NonSerialized] public Transform ArcheryScoreBacking_T;
        [NonSerialized] public Transform ArcheryScoreVal_T;
        [NonSerialized] public Transform ChooseChestRoundContainer_T;
        [NonSerialized] public Transform ChooseChestRoundVal_T;
        [NonSerialized] public Transform ChooseChestScoreVal_T;
        [NonSerialized] public Transform ChooseChestScoreBacking_T;
        [NonSerialized] public Transform NookContainer_T;
        [NonSerialized] public Transform NookInfo_T;
        [NonSerialized] public Transform NookInfoBestLbl_T;
        [NonSerialized] public Transform NookInfoBestVal_T;
        [NonSerialized] public Transform NookInfoLeaderBoardButton_T;
        [NonSerialized] public Transform NookInfoLeaderBoardSprite_T;
        [NonSerialized] public Transform NookInfoNameLbl_T;
        [NonSerialized] public Transform NookInfoRankLbl_T;
        [NonSerialized] public Transform NookInfoRankVal_T;
        [NonSerialized] public Transform Detail01_T;
        [NonSerialized] public Transform Detail02_T;
        [NonSerialized] public Transform Detail03_T;
        [NonSerialized] public Transform WoodOverlay_T;
        [NonSerialized] public Transform NookInfoRules_T;
        [NonSerialized] public Transform NookInfoRulesSprite_T;
        [NonSerialized] public Transform MinecartContainer1_T;
        [NonSerialized] public Transform MinecartScoreBacking_T;
        [NonSerialized] public Transform MinecartScoreVal_T;
        [NonSerialized] public Transform MinigameCommonContainer_T;
        [NonSerialized] public Transform MinigameCommonRound_T;
        [NonSerialized] public Transform MinigameCommonRoundVal_T;
        [NonSerialized] public Transform MinigameCommonGameOver_T;
        [NonSerialized] public Transform DistanceBarContainer_T;
        [NonSerialized] public Transform TR_T;
        [NonSerialized] public Transform FishingLeaderBoardContainer_T;
        [NonSerialized] public Transform NookLeaderBoardButt_T;
        [NonSerialized] public Transform LeaderButtSprite_T;
        [NonSerialized] public Transform ArcheryContainer2_T;
        [NonSerialized] public Transform ArcheryBullseyeIcon_T;
        [NonSerialized] public Transform ArcheryBullseyeVal_T;
        [NonSerialized] public Transform BullseyeBG_T;
        [NonSerialized] public Transform ChooseChestBestContainer_T;
        [NonSerialized] public Transform ChooseChestBestLbl_T;
        [NonSerialized] public Transform ChooseChestBestVal_T;
        /// <summary>
        /// DebugLogLabel has a Transform and a UILabel reference only. It has no TinyLabel
        /// counterpart, unlike the other labels.
        /// </summary>
        [NonSerialized] public Transform DebugLogLabel_T;
        [NonSerialized] public Transform DungeonTimer_T;
        [NonSerialized] public Transform CurDungeonTime_T;
        [NonSerialized] public Transform DungeonClockSprite_T;
        [NonSerialized] public Transform TimerContainer_T;
        [NonSerialized] public Transform PerkProgContainer_T;
        [NonSerialized] public Transform PerkProgAnim_T;
        [NonSerialized] public Transform CurrentTime_T;
        [NonSerialized] public Transform CurrentLootDrop_T;
        [NonSerialized] public Transform ClockSprite_T;
        [NonSerialized] public Transform MinecartContainer2_T;
        [NonSerialized] public Transform MinecartBestLbl_T;
        [NonSerialized] public Transform MinecartBestVal_T;
        [NonSerialized] public Transform TL_T;
        [NonSerialized] public Transform FishingRefreshContainer_T;
        [NonSerialized] public Transform NookRefreshFish_T;
        [NonSerialized] public Transform RefreshSprite_T;
        [NonSerialized] public Transform LootSlideoutContainer_T;
        [NonSerialized] public Transform DistAndLootContainer_T;
        [NonSerialized] public Transform CurrentDistance_T;
        [NonSerialized] public Transform LootIcon_T;
        [NonSerialized] public Transform AutorunContainer_T;
        [NonSerialized] public Transform AutorunToggle_T;
        [NonSerialized] public Transform LootCount_T;
        [NonSerialized] public Transform ArcheryContainer3_T;
        [NonSerialized] public Transform ArcheryClockSprite_T;
        [NonSerialized] public Transform ArcheryRoundTimeVal_T;
        [NonSerialized] public Transform TimeBacking_T;
        [NonSerialized] public Transform ChooseChestHeartContainer_T;
        [NonSerialized] public Transform ChestBacking_T;
        [NonSerialized] public Transform ChooseChestHeartGrid_T;
        [NonSerialized] public Transform MinecartHeartContainer_T;
        [NonSerialized] public Transform MinecartHeartBacking_T;
        [NonSerialized] public Transform CmpHearts_T;
        [NonSerialized] public Transform BL_T;
        [NonSerialized] public Transform Special_T;
        [NonSerialized] public Transform Rod_T;
        [NonSerialized] public Transform BR_T;
        [NonSerialized] public Transform OffHand_T;
        [NonSerialized] public Transform Lure_T;
        [NonSerialized] public Transform BC_T;
        [NonSerialized] public Transform RodDurabilityContainer_T;
        [NonSerialized] public Transform RodDurabilityBar_T;
        [NonSerialized] public Transform RodDurabilityVal_T;
        [NonSerialized] public Transform RodDurabilityIcon_T;
        [NonSerialized] public Transform RodDurabilityValFade_T;
        [NonSerialized] public Transform RodDurabilityBar_LBL_T;
        [NonSerialized] public Transform HealthContainer_T;
        [NonSerialized] public Transform StatusGrid_T;
        [NonSerialized] public Transform HealthBarBG_T;
        [NonSerialized] public Transform HealthBarDamageFill_T;
        [NonSerialized] public Transform HealthBarFill_T;
        [NonSerialized] public Transform HealthBarShield_T;
        [NonSerialized] public Transform HealthBarAnim_T;
        [NonSerialized] public Transform HealthNum_T;
        [NonSerialized] public Transform HealthIcon_T;
        [NonSerialized] public Transform HeartIconAnim_T;
        [NonSerialized] public Transform SpecialAttack_T;
        [NonSerialized] public Transform ContinueContainer_T;
        [NonSerialized] public Transform ActivateButtonOnIcon_T;
        [NonSerialized] public Transform ContinueBG_T;
        [NonSerialized] public Transform ContinueLabel_T;
        [NonSerialized] public Transform ContinueCountdown_T;
        [NonSerialized] public Transform ContinueButtonGrid_T;
        [NonSerialized] public Transform ReviveItemContainer_T;
        [NonSerialized] public Transform ReviveItemBG_T;
        [NonSerialized] public Transform ReviveItemIcon_T;
        [NonSerialized] public Transform ReviveItemCount_T;
        [NonSerialized] public Transform ReviveItemTimer_T;
        [NonSerialized] public Transform GemCostButton_T;
        [NonSerialized] public Transform GemCostVal_T;
        [NonSerialized] public Transform GemSpriteContinue_T;
        [NonSerialized] public Transform WatchAdButton_T;
        [NonSerialized] public Transform WatchAdIcon_T;
        [NonSerialized] public Transform WatchAdTimer_T;
        [NonSerialized] public Transform SkipButton_T;
        [NonSerialized] public Transform Skip_LBL_T;
        [NonSerialized] public Transform ContinueOverlay_T;
        [NonSerialized] public Transform ContinueBGFade_T;
        [NonSerialized] public Transform Divider_T;
        [NonSerialized] public Transform OutpostContainer_T;
        [NonSerialized] public Transform OutpostSpinner_T;
        [NonSerialized] public Transform OutpostBG_T;
        [NonSerialized] public Transform EmberprintSaveContainer_T;
        [NonSerialized] public Transform OutpostSkipSave_T;
        [NonSerialized] public Transform OutpostSkipSave_LBL_T;
        [NonSerialized] public Transform OutpostQuit_T;
        [NonSerialized] public Transform OutpostQuitLbl_T;
        [NonSerialized] public Transform OutpostContinueContainer_T;
        [NonSerialized] public Transform OutpostContinue_T;
        [NonSerialized] public Transform OutpostContinue_LBL_T;
        [NonSerialized] public Transform FishingControlButton_T;
        [NonSerialized] public Transform FishingButton_LBL_T;
        [NonSerialized] public Transform MinecartJumpMeter_T;
        [NonSerialized] public Transform LC_T;
        [NonSerialized] public Transform ItemGrid_T;
        [NonSerialized] public Transform CollectableContainer_T;
        [NonSerialized] public Transform RC_T;
        [NonSerialized] public Transform AbilityGrid_T;
        [NonSerialized] public Transform APContainer_T;
        [NonSerialized] public Transform APBarBG_T;
        [NonSerialized] public Transform APBarUsedFill_T;
        [NonSerialized] public Transform APBarFill_T;
        [NonSerialized] public Transform APBarAnim_T;
        [NonSerialized] public Transform ApDroplet_T;
        [NonSerialized] public Transform ApIconAnim_T;
        /// <summary>
        /// AP_T is the Transform of the node whose text is reached through AP_UILabel and
        /// AP_TinyLabel.
        /// </summary>
        [NonSerialized] public Transform AP_T;
        [NonSerialized] public Transform C_T;
        [NonSerialized] public Transform CircleWipe_T;
        [NonSerialized] public Transform DisplayPlayerTex_T;
        [NonSerialized] public Transform BlackSquare_T;
        [NonSerialized] public Transform EmberFadeIn_T;
        [NonSerialized] public Transform TapToCastLabel_T;
        [NonSerialized] public Transform FishTensionContainer_T;
        [NonSerialized] public Transform FishDistanceContainer_T;
        [NonSerialized] public Transform FishDistance_T;
        [NonSerialized] public Transform TutorialOverlay_T;
        [NonSerialized] public Transform TutorialLeftContainer_T;
        [NonSerialized] public Transform TutorialLeftScreenPress_T;
        [NonSerialized] public Transform TutorialLeftLBL_T;
        [NonSerialized] public Transform ScreenFlashLeft_T;
        [NonSerialized] public Transform TutorialRightContainer_T;
        [NonSerialized] public Transform TutorialRightScreenPress_T;
        [NonSerialized] public Transform TutorialRightLBL_T;
        [NonSerialized] public Transform ScreenFlashRight_T;
        /// <summary>
        /// The two screen-flash prefixes each carry a TweenAlpha, a UISprite and a Transform
        /// reference.
        /// </summary>
        [NonSerialized] public TweenAlpha ScreenFlashLeft_TweenAlpha;
        [NonSerialized] public TweenAlpha ScreenFlashRight_TweenAlpha;
        /// <summary>
        /// These four TweenLetters prefixes are all also listed among the UILabel and TinyLabel
        /// fields.
        /// </summary>
        [NonSerialized] public TweenLetters MinigameCommonRound_TweenLetters;
        [NonSerialized] public TweenLetters MinigameCommonRoundVal_TweenLetters;
        [NonSerialized] public TweenLetters MinigameCommonGameOver_TweenLetters;
        [NonSerialized] public TweenLetters TapToCastLabel_TweenLetters;
        /// <summary>
        /// Seven grid references. Their Transforms appear above as UnclaimedLootDropInGrid_T,
        /// ChooseChestHeartGrid_T, CmpHearts_T, StatusGrid_T, ContinueButtonGrid_T, ItemGrid_T and
        /// AbilityGrid_T.
        /// </summary>
        [NonSerialized] public UIGrid UnclaimedLootDropInGrid_UIGrid;
        [NonSerialized] public UIGrid ChooseChestHeartGrid_UIGrid;
        [NonSerialized] public UIGrid CmpHearts_UIGrid;
        [NonSerialized] public UIGrid StatusGrid_UIGrid;
        [NonSerialized] public UIGrid ContinueButtonGrid_UIGrid;
        [NonSerialized] public UIGrid ItemGrid_UIGrid;
        [NonSerialized] public UIGrid AbilityGrid_UIGrid;
        [NonSerialized] public UILabel UnclaimedLootLabel_UILabel;
        [NonSerialized] public UILabel UnclaimedLootAmount_UILabel;
        [NonSerialized] public UILabel EnteringLBL_UILabel;
        [NonSerialized] public UILabel EnteringAreaVal_UILabel;
        [NonSerialized] public UILabel PowerAdjustmentLbl_UILabel;
        [NonSerialized] public UILabel ArcheryRoundVal_UILabel;
        [NonSerialized] public UILabel ArcheryScoreVal_UILabel;
        [NonSerialized] public UILabel ChooseChestRoundVal_UILabel;
        [NonSerialized] public UILabel ChooseChestScoreVal_UILabel;
        [NonSerialized] public UILabel NookInfoBestLbl_UILabel;
        [NonSerialized] public UILabel NookInfoBestVal_UILabel;
        [NonSerialized] public UILabel NookInfoNameLbl_UILabel;
        [NonSerialized] public UILabel NookInfoRankLbl_UILabel;
        [NonSerialized] public UILabel NookInfoRankVal_UILabel;
        [NonSerialized] public UILabel MinecartScoreVal_UILabel;
        [NonSerialized] public UILabel MinigameCommonRound_UILabel;
        [NonSerialized] public UILabel MinigameCommonRoundVal_UILabel;
        [NonSerialized] public UILabel MinigameCommonGameOver_UILabel;
        [NonSerialized] public UILabel ArcheryBullseyeVal_UILabel;
        [NonSerialized] public UILabel ChooseChestBestLbl_UILabel;
        [NonSerialized] public UILabel ChooseChestBestVal_UILabel;
        /// <summary>
        /// The only UILabel without a TinyLabel of the same prefix.
        /// </summary>
        [NonSerialized] public UILabel DebugLogLabel_UILabel;
        [NonSerialized] public UILabel CurDungeonTime_UILabel;
        [NonSerialized] public UILabel CurrentTime_UILabel;
        [NonSerialized] public UILabel CurrentLootDrop_UILabel;
        [NonSerialized] public UILabel MinecartBestLbl_UILabel;
        [NonSerialized] public UILabel MinecartBestVal_UILabel;
        [NonSerialized] public UILabel CurrentDistance_UILabel;
        [NonSerialized] public UILabel LootCount_UILabel;
        [NonSerialized] public UILabel ArcheryRoundTimeVal_UILabel;
        [NonSerialized] public UILabel RodDurabilityBar_LBL_UILabel;
        [NonSerialized] public UILabel HealthNum_UILabel;
        [NonSerialized] public UILabel ContinueLabel_UILabel;
        [NonSerialized] public UILabel ContinueCountdown_UILabel;
        [NonSerialized] public UILabel ReviveItemCount_UILabel;
        [NonSerialized] public UILabel ReviveItemTimer_UILabel;
        [NonSerialized] public UILabel GemCostVal_UILabel;
        [NonSerialized] public UILabel WatchAdTimer_UILabel;
        [NonSerialized] public UILabel Skip_LBL_UILabel;
        [NonSerialized] public UILabel OutpostSkipSave_LBL_UILabel;
        [NonSerialized] public UILabel OutpostQuitLbl_UILabel;
        [NonSerialized] public UILabel OutpostContinue_LBL_UILabel;
        [NonSerialized] public UILabel FishingButton_LBL_UILabel;
        [NonSerialized] public UILabel AP_UILabel;
        [NonSerialized] public UILabel TapToCastLabel_UILabel;
        [NonSerialized] public UILabel FishDistance_UILabel;
        [NonSerialized] public UILabel TutorialLeftLBL_UILabel;
        [NonSerialized] public UILabel TutorialRightLBL_UILabel;
        /// <summary>
        /// The one UIPanel reference, on the node that shares this class's name.
        /// </summary>
        [NonSerialized] public UIPanel ScreenHUD_UIPanel;
        /// <summary>
        /// Both slider prefixes, BossHpBar and RodDurabilityBar, also have a UISprite reference.
        /// </summary>
        [NonSerialized] public UISlider BossHpBar_UISlider;
        [NonSerialized] public UISlider RodDurabilityBar_UISlider;
        /// <summary>
        /// The UISprite block is the largest component group after Transform. Most of its prefixes
        /// also appear in the Transform block.
        /// </summary>
        [NonSerialized] public UISprite UnclaimedLootBG_UISprite;
        [NonSerialized] public UISprite BossHpBar_UISprite;
        [NonSerialized] public UISprite BossShieldVal_UISprite;
        [NonSerialized] public UISprite BossHpVal_UISprite;
        [NonSerialized] public UISprite BossHpIcon_UISprite;
        [NonSerialized] public UISprite BossHpIconTeeth_UISprite;
        [NonSerialized] public UISprite BossHPAnim_UISprite;
        [NonSerialized] public UISprite LeftLaneArrow_UISprite;
        [NonSerialized] public UISprite RightLaneArrow_UISprite;
        [NonSerialized] public UISprite StraightLaneArrow_UISprite;
        [NonSerialized] public UISprite SwitchBranchTimer_UISprite;
        [NonSerialized] public UISprite ArcheryScoreBacking_UISprite;
        [NonSerialized] public UISprite ChooseChestScoreBacking_UISprite;
        [NonSerialized] public UISprite NookInfo_UISprite;
        [NonSerialized] public UISprite NookInfoLeaderBoardButton_UISprite;
        [NonSerialized] public UISprite NookInfoLeaderBoardSprite_UISprite;
        [NonSerialized] public UISprite Detail01_UISprite;
        [NonSerialized] public UISprite Detail02_UISprite;
        [NonSerialized] public UISprite Detail03_UISprite;
        [NonSerialized] public UISprite WoodOverlay_UISprite;
        [NonSerialized] public UISprite NookInfoRules_UISprite;
        [NonSerialized] public UISprite NookInfoRulesSprite_UISprite;
        [NonSerialized] public UISprite MinecartScoreBacking_UISprite;
        [NonSerialized] public UISprite NookLeaderBoardButt_UISprite;
        [NonSerialized] public UISprite LeaderButtSprite_UISprite;
        [NonSerialized] public UISprite ArcheryBullseyeIcon_UISprite;
        [NonSerialized] public UISprite BullseyeBG_UISprite;
        [NonSerialized] public UISprite DungeonClockSprite_UISprite;
        [NonSerialized] public UISprite PerkProgAnim_UISprite;
        [NonSerialized] public UISprite ClockSprite_UISprite;
        [NonSerialized] public UISprite NookRefreshFish_UISprite;
        [NonSerialized] public UISprite RefreshSprite_UISprite;
        [NonSerialized] public UISprite LootIcon_UISprite;
        [NonSerialized] public UISprite AutorunToggle_UISprite;
        [NonSerialized] public UISprite ArcheryClockSprite_UISprite;
        [NonSerialized] public UISprite TimeBacking_UISprite;
        [NonSerialized] public UISprite ChestBacking_UISprite;
        [NonSerialized] public UISprite MinecartHeartBacking_UISprite;
        [NonSerialized] public UISprite RodDurabilityBar_UISprite;
        [NonSerialized] public UISprite RodDurabilityVal_UISprite;
        [NonSerialized] public UISprite RodDurabilityIcon_UISprite;
        [NonSerialized] public UISprite RodDurabilityValFade_UISprite;
        [NonSerialized] public UISprite HealthBarBG_UISprite;
        [NonSerialized] public UISprite HealthBarDamageFill_UISprite;
        [NonSerialized] public UISprite HealthBarFill_UISprite;
        [NonSerialized] public UISprite HealthBarShield_UISprite;
        [NonSerialized] public UISprite HealthBarAnim_UISprite;
        [NonSerialized] public UISprite HealthIcon_UISprite;
        [NonSerialized] public UISprite HeartIconAnim_UISprite;
        [NonSerialized] public UISprite ActivateButtonOnIcon_UISprite;
        [NonSerialized] public UISprite ContinueBG_UISprite;
        [NonSerialized] public UISprite ReviveItemBG_UISprite;
        [NonSerialized] public UISprite ReviveItemIcon_UISprite;
        [NonSerialized] public UISprite GemCostButton_UISprite;
        [NonSerialized] public UISprite GemSpriteContinue_UISprite;
        [NonSerialized] public UISprite WatchAdButton_UISprite;
        [NonSerialized] public UISprite WatchAdIcon_UISprite;
        [NonSerialized] public UISprite SkipButton_UISprite;
        [NonSerialized] public UISprite ContinueOverlay_UISprite;
        [NonSerialized] public UISprite ContinueBGFade_UISprite;
        [NonSerialized] public UISprite Divider_UISprite;
        [NonSerialized] public UISprite OutpostSpinner_UISprite;
        [NonSerialized] public UISprite OutpostBG_UISprite;
        [NonSerialized] public UISprite OutpostSkipSave_UISprite;
        [NonSerialized] public UISprite OutpostQuit_UISprite;
        [NonSerialized] public UISprite OutpostContinue_UISprite;
        [NonSerialized] public UISprite FishingControlButton_UISprite;
        [NonSerialized] public UISprite APBarBG_UISprite;
        [NonSerialized] public UISprite APBarUsedFill_UISprite;
        [NonSerialized] public UISprite APBarFill_UISprite;
        [NonSerialized] public UISprite APBarAnim_UISprite;
        [NonSerialized] public UISprite ApDroplet_UISprite;
        [NonSerialized] public UISprite ApIconAnim_UISprite;
        [NonSerialized] public UISprite BlackSquare_UISprite;
        [NonSerialized] public UISprite EmberFadeIn_UISprite;
        [NonSerialized] public UISprite TutorialOverlay_UISprite;
        [NonSerialized] public UISprite TutorialLeftScreenPress_UISprite;
        [NonSerialized] public UISprite ScreenFlashLeft_UISprite;
        [NonSerialized] public UISprite TutorialRightScreenPress_UISprite;
        [NonSerialized] public UISprite ScreenFlashRight_UISprite;
        /// <summary>
        /// CircleWipe carries both a UITexTransformer and a UITexture, read through these two
        /// fields.
        /// </summary>
        [NonSerialized] public UITexTransformer CircleWipe_UITexTransformer;
        [NonSerialized] public UITexture CircleWipe_UITexture;
        [NonSerialized] public UITexture DisplayPlayerTex_UITexture;
        /// <summary>
        /// Six UITinyAnimator references. Each of their prefixes also has a UISprite field.
        /// </summary>
        [NonSerialized] public UITinyAnimator BossHPAnim_UITinyAnimator;
        [NonSerialized] public UITinyAnimator PerkProgAnim_UITinyAnimator;
        [NonSerialized] public UITinyAnimator AutorunToggle_UITinyAnimator;
        [NonSerialized] public UITinyAnimator ActivateButtonOnIcon_UITinyAnimator;
        [NonSerialized] public UITinyAnimator TutorialLeftScreenPress_UITinyAnimator;
        [NonSerialized] public UITinyAnimator TutorialRightScreenPress_UITinyAnimator;
        /// <summary>
        /// UIWidget references are held mostly for container nodes. Many of these prefixes end in
        /// Container.
        /// </summary>
        [NonSerialized] public UIWidget TC_UIWidget;
        [NonSerialized] public UIWidget BossHpContainer_UIWidget;
        [NonSerialized] public UIWidget ArcheryContainer1_UIWidget;
        [NonSerialized] public UIWidget ChooseChestRoundContainer_UIWidget;
        [NonSerialized] public UIWidget NookContainer_UIWidget;
        [NonSerialized] public UIWidget MinecartContainer1_UIWidget;
        [NonSerialized] public UIWidget DistanceBarContainer_UIWidget;
        [NonSerialized] public UIWidget TR_UIWidget;
        [NonSerialized] public UIWidget FishingLeaderBoardContainer_UIWidget;
        [NonSerialized] public UIWidget ArcheryContainer2_UIWidget;
        [NonSerialized] public UIWidget ChooseChestBestContainer_UIWidget;
        [NonSerialized] public UIWidget DungeonTimer_UIWidget;
        [NonSerialized] public UIWidget TimerContainer_UIWidget;
        [NonSerialized] public UIWidget PerkProgContainer_UIWidget;
        [NonSerialized] public UIWidget MinecartContainer2_UIWidget;
        [NonSerialized] public UIWidget TL_UIWidget;
        [NonSerialized] public UIWidget FishingRefreshContainer_UIWidget;
        [NonSerialized] public UIWidget LootSlideoutContainer_UIWidget;
        [NonSerialized] public UIWidget DistAndLootContainer_UIWidget;
        [NonSerialized] public UIWidget ArcheryContainer3_UIWidget;
        [NonSerialized] public UIWidget ChooseChestHeartContainer_UIWidget;
        [NonSerialized] public UIWidget MinecartHeartContainer_UIWidget;
        [NonSerialized] public UIWidget CmpHearts_UIWidget;
        [NonSerialized] public UIWidget BL_UIWidget;
        [NonSerialized] public UIWidget Special_UIWidget;
        [NonSerialized] public UIWidget Rod_UIWidget;
        [NonSerialized] public UIWidget BR_UIWidget;
        [NonSerialized] public UIWidget OffHand_UIWidget;
        [NonSerialized] public UIWidget Lure_UIWidget;
        [NonSerialized] public UIWidget BC_UIWidget;
        [NonSerialized] public UIWidget RodDurabilityContainer_UIWidget;
        [NonSerialized] public UIWidget HealthContainer_UIWidget;
        [NonSerialized] public UIWidget SpecialAttack_UIWidget;
        [NonSerialized] public UIWidget ContinueContainer_UIWidget;
        [NonSerialized] public UIWidget ReviveItemContainer_UIWidget;
        [NonSerialized] public UIWidget OutpostContainer_UIWidget;
        [NonSerialized] public UIWidget EmberprintSaveContainer_UIWidget;
        [NonSerialized] public UIWidget OutpostContinueContainer_UIWidget;
        [NonSerialized] public UIWidget MinecartJumpMeter_UIWidget;
        [NonSerialized] public UIWidget LC_UIWidget;
        [NonSerialized] public UIWidget CollectableContainer_UIWidget;
        [NonSerialized] public UIWidget RC_UIWidget;
        [NonSerialized] public UIWidget APContainer_UIWidget;
        [NonSerialized] public UIWidget C_UIWidget;
        [NonSerialized] public UIWidget FishTensionContainer_UIWidget;
        [NonSerialized] public UIWidget FishDistanceContainer_UIWidget;

        /// <summary>
        /// Public and not marked [NonSerialized], so Unity's serializer can store this reference
        /// and it can be set in the Inspector.
        /// </summary>
        public CmpTopInfo topInfoBar; //hearts and AP

        /// <summary>
        /// Static, so one slot is shared by the whole process rather than held per HUD object.
        /// Whatever code assigns it decides which ScreenHUD is reached through ScreenHUD.instance.
        /// Unity never serializes static fields, so it starts null in each session.
        /// </summary>
        public static ScreenHUD instance;

        /// <summary>
        /// Static Vector3, so it starts at (0, 0, 0) and keeps its last value across ScreenHUD
        /// objects.
        /// </summary>
        public static Vector3 lastCircleZoomPosition;

        // Dungeon HUD
        const float SIDE_BAR_START_Y = 16f;
        /// <summary>
        /// SIDE_BAR_START_Y is 16 and this height is 24. The height matches HUD_BUTTON_SIZE, but
        /// the two are separate constants, so changing one does not change the other.
        /// </summary>
        const float SIDE_BAR_ITEM_HEIGHT = 24f;
        /// <summary>
        /// This field and the CmpHudButton fields below are public and serializable. They can be
        /// wired in the Inspector, unlike the [NonSerialized] references above.
        /// </summary>
        public GameObject cmpHudButton;
        /// <summary>
        /// Arrays whose length is whatever was assigned. Code that indexes them has to stay within
        /// that length, and either array may be null if never set.
        /// </summary>
        public CmpHudButton[] itemButtons;
        public CmpHudButton[] abilityButtons;
        /// <summary>
        /// Four single-button slots, each null until assigned in the Inspector or by code.
        /// </summary>
        public CmpHudButton toolButton;
        public CmpHudButton superButton;
        public CmpHudButton lureButton;
        public CmpHudButton rodButton;


        /// <summary>
        /// A public const value is copied into each calling assembly at compile time. Code compiled
        /// against an older value keeps it until rebuilt.
        /// </summary>
        public const float TUTORIAL_FADE_TIME = 0.15f;


        /// <summary>
        /// The per-item delay, 0.06, is shorter than the drop-in time, 0.1.
        /// </summary>
        private const float UNCLAIMED_LOOT_DROPIN_TIME = 0.1f;
        private const float UNCLAIMED_LOOT_DROPIN_DELAY = 0.06f;
        /// <summary>
        /// Private const, so the only code that can read it is code declared in ScreenHUD.
        /// </summary>
        private const float UNCLAIMED_LOOT_SCALE = 25f;

        /// <summary>
        /// The in-time, 0.18, is longer than the out-time, 0.1.
        /// </summary>
        private const float TRANS_IN_TIME = 0.18f;
        private const float TRANS_OUT_TIME = 0.1f;


        /// <summary>
        /// Each SLOW variant is larger than its normal one: in 0.35 against 0.65, out 0.25 against
        /// 0.45. Each in-value is also larger than its matching out-value.
        /// </summary>
        private const float GUI_TRANSITION_IN_SPEED = 0.35f;
        private const float GUI_TRANSITION_OUT_SPEED = 0.25f;
        private const float GUI_TRANSITION_IN_SPEEDSLOW = 0.65f;
        private const float GUI_TRANSITION_OUT_SPEEDSLOW = 0.45f;
        /// <summary>
        /// A fixed offset of 6, kept private to this class.
        /// </summary>
        private const float CMP_HUD_LEFTALIGN_OFFSET = 6f;

        /// <summary>
        /// Static Bounds shared by all ScreenHUD objects. Being structs, they hold a zero center
        /// and zero extents until code assigns them.
        /// </summary>
        public static Bounds leftSide, rightSide;

        /// <summary>
        /// Private and not serialized, so it stays null until code in ScreenHUD sets it.
        /// </summary>
        Player _player;

        /// <summary>
        /// Static flag, false until set. Together with overridenCircleWipeWorldTransform it lets
        /// code outside the class steer the circle wipe.
        /// </summary>
        public static bool overrideCircleWipePosition;
        /// <summary>
        /// Static Transform reference. If the Transform it points at is destroyed, Unity's
        /// overloaded == reports it as null, though the static field still holds the reference.
        /// </summary>
        public static Transform overridenCircleWipeWorldTransform;

        /// <summary>
        /// Static and false by default. Its value persists across ScreenHUD objects until
        /// reassigned.
        /// </summary>
        public static bool InRunUnlockEnabled;

        /// <summary>
        /// A compile-time limit of 5, private to this class.
        /// </summary>
        const int MAX_LOOT_COMPONENTS = 5;


        /// <summary>
        /// Two private UIBarFlash slots, null until created or assigned in ScreenHUD code.
        /// </summary>
        UIBarFlash _hpBarFlash;
        UIBarFlash _apBarFlash;
        /// <summary>
        /// Three independent flags, so more than one can be true at the same moment. The explicit
        /// false matches the default.
        /// </summary>
        public bool hasRightSplitPath = false;
        public bool hasLeftSplitPath = false;
        public bool hasStraightSplitPath = false;
        /// <summary>
        /// Integer countdown starting at 0. Its companions _pathSwitchPos and
        /// _pathCountdownDistance default to (0, 0) and 0.
        /// </summary>
        int _pathCountDown = 0;
        Vector2 _pathSwitchPos;
        float _pathCountdownDistance;

        // Debug System
        public const int MAX_LOG_MESSAGES = 11;
        /// <summary>
        /// Private flag, false by default. MAX_LOG_MESSAGES, just above, is public and fixed at 11.
        /// </summary>
        bool _debugLogActive;

        /// <summary>
        /// Public flag, so code outside the class can read or set it directly.
        /// </summary>
        public bool showingPathArrows = false;

        /// <summary>
        /// Public serializable component reference, settable in the Inspector.
        /// </summary>
        public CmpSpecialAttackBar specialAttackBar;

        /// <summary>
        /// Static delegate, null until something subscribes. Invoking it while null throws, so
        /// callers have to check first. Subscribers stay attached until removed, regardless of
        /// which ScreenHUD object exists.
        /// </summary>
        public static System.Action OnInitialization;

        /// <summary>
        /// The background Y values are int constants (42 and 68), while the continue Y values are
        /// float (-15 and 28). An int constant converts implicitly wherever a float is expected.
        /// </summary>
        public const int OUTPOST_BG_Y_SMALL = 42;
        public const int OUTPOST_BG_Y_NORMAL = 68;
        public const float OUTPOST_CONTINUE_Y_SMALL = -15.0f;
        public const float OUTPOST_CONTINUE_Y_NORMAL = 28.0f;

        /// <summary>
        /// Public flag, false at start. Any caller can change it.
        /// </summary>
        public bool inScreenTransition = false;

        /// <summary>
        /// Starts at HUDScreenTransitions.NONE rather than relying on the enum's default value.
        /// </summary>
        public HUDScreenTransitions lastScreenTransition = HUDScreenTransitions.NONE;

        public bool showingNowEntering = false;
        /// <summary>
        /// Unlike the neighbouring flags, this one starts true.
        /// </summary>
        public bool adWasReady = true;
        public bool emberPrintActive = false;
        /// <summary>
        /// Serializable references to HUD sub-components, each null until set in the Inspector or
        /// by code.
        /// </summary>
        public CmpDistanceEvent cmpDistanceEvent;
        public CmpAreaSplitChoice cmpAreaSplitChoice;
        public CmpGameModeChoice cmpGameModeChoice;
        public CmpMinecartJumpBar cmpMinecartJumpBar;
        public CmpHearts cmpMinecartHearts;

        /// <summary>
        /// Serializable component reference, null until wired.
        /// </summary>
        public CmpPathRevealed cmpPathRevealed;

        /// <summary>
        /// These two TinySprite fields are public and serializable, unlike autoModeTinySprite,
        /// which is marked [NonSerialized].
        /// </summary>
        public TinySprite bossShieldBarEffect;
        public TinySprite playerShieldBarEffect;
        
        public CmpComboMeter comboMeter;

        /// <summary>
        /// Both bouncy and minigame-round flags start false and are public, so any caller can
        /// change them.
        /// </summary>
        public bool showingMinigameRoundText = false;

        public bool showingBouncyText = false;


        /// <summary>
        /// A countdown start of 10.0, used to initialize _reviveSkipTimer below.
        /// </summary>
        public const float REVIVE_COUNTDOWN_TIME = 10.0f;
        /// <summary>
        /// showingReviveUI and revived are separate flags. Both start false and are set
        /// independently.
        /// </summary>
        public bool showingReviveUI = false;
        public bool revived = false;

        /// <summary>
        /// Starts at 0.0 and is public, so its value is whatever the last writer stored.
        /// </summary>
        public float reviveHealthAmount = 0.0f;
        /// <summary>
        /// Initialized from REVIVE_COUNTDOWN_TIME, so a freshly created HUD starts at 10.0. The
        /// field is private and not marked [SerializeField], so Unity does not save it and the
        /// initializer value holds.
        /// </summary>
        float _reviveSkipTimer = REVIVE_COUNTDOWN_TIME;
        /// <summary>
        /// Private, false by default.
        /// </summary>
        bool _tryingToRevive = false;
        /// <summary>
        /// Public, so it can be set and cleared from outside the class as well as from within it.
        /// </summary>
        public bool processingServerRequest = false;//used to prevent requests being spammed

        /// <summary>
        /// Starts at 0.0 and is public, so the last assigned value is what readers see.
        /// </summary>
        public float tutorialFadeOutDelay = 0.0f;
        /// <summary>
        /// Unity Coroutine handles. Holding one allows the running routine to be passed to
        /// StopCoroutine, and null means no handle is stored.
        /// </summary>
        public Coroutine tutLeftHandFadeIn;
        public Coroutine tutRightHandFadeIn;

        /// <summary>
        /// Fixed text constants. C# string equality is ordinal and case-sensitive, so any name
        /// compared against them must match exactly.
        /// </summary>
        public const String BOSS_HP_APPEAR = "boss_hp_appear";
        public const String BOSS_HP_DISAPPEAR = "boss_hp_disappear";

        /// <summary>
        /// Has the same value, 24, as SIDE_BAR_ITEM_HEIGHT.
        /// </summary>
        public const int HUD_BUTTON_SIZE = 24;

        /// <summary>
        /// _initializedHUDElements starts false, and both counters start at 0 until ScreenHUD code
        /// updates them.
        /// </summary>
        bool _initializedHUDElements;
        int _numActiveBattleAbilities;
        int _activeItemSlots;

        /// <summary>
        /// Static float shared by all ScreenHUD objects, 0 until assigned.
        /// </summary>
        public static float playerPerkProgAnimCD;

        /// <summary>
        /// Public fields that start at 0, 0 and false, so a reader sees those values until
        /// something writes them.
        /// </summary>
        public float lastBossShieldRatio;
        public float lastPlayerShieldAmount;
        public bool showingBossHPVal;

        /// <summary>
        /// Static reference shared process-wide, null until assigned.
        /// </summary>
        public static CmpLargeShoutout currentLargeShoutout;

        /// <summary>
        /// Marked [NonSerialized], so unlike the public TinySprite fields above it is never filled
        /// from the Inspector and stays null until code sets it.
        /// </summary>
        [NonSerialized] public TinySprite autoModeTinySprite;

        #region HUD Mask Bitflags

        /// <summary>
        /// The masks below are built by OR-ing HUDElementType flags, so testing one element means
        /// AND-ing a mask with that flag and checking for a nonzero result.
        /// </summary>
        public const HUDElementType SHOW_NOTHING = HUDElementType.None;

        /// <summary>
        /// Ten flags. DUNGEON_SHOW_MASK has the same set except that it swaps MainTimeContainer for
        /// DungeonTimer.
        /// </summary>
        public const HUDElementType MAIN_SHOW_MASK =
            HUDElementType.AbilityButtons |
            HUDElementType.ItemButtons |
            HUDElementType.HpContainer |
            HUDElementType.ApContainer |
            HUDElementType.SuperContainer |
            HUDElementType.ToolContainer |
            HUDElementType.MainTopElements |
            HUDElementType.MainTimeContainer |
            HUDElementType.ChestDistanceBarContainer |
            HUDElementType.CollectablesContainer;

        /// <summary>
        /// Identical to MAIN_SHOW_MASK except that DungeonTimer stands where MainTimeContainer is.
        /// Switching between the two masks toggles just those two flags.
        /// </summary>
        public const HUDElementType DUNGEON_SHOW_MASK =
            HUDElementType.AbilityButtons |
            HUDElementType.ItemButtons |
            HUDElementType.HpContainer |
            HUDElementType.ApContainer |
            HUDElementType.SuperContainer |
            HUDElementType.ToolContainer |
            HUDElementType.MainTopElements |
            HUDElementType.DungeonTimer |
            HUDElementType.ChestDistanceBarContainer |
            HUDElementType.CollectablesContainer;

        /// <summary>
        /// MAIN_SHOW_MASK minus AbilityButtons, ItemButtons, ApContainer and ToolContainer, which
        /// leaves six flags.
        /// </summary>
        public const HUDElementType SUPER_ACTIVE_SHOW_MASK =
            HUDElementType.HpContainer |
            HUDElementType.SuperContainer |
            HUDElementType.MainTopElements |
            HUDElementType.MainTimeContainer |
            HUDElementType.ChestDistanceBarContainer |
            HUDElementType.CollectablesContainer;

        /// <summary>
        /// SUPER_ACTIVE_SHOW_MASK plus AbilityButtons and ApContainer. Seen against MAIN_SHOW_MASK,
        /// it drops only ItemButtons and ToolContainer.
        /// </summary>
        public const HUDElementType SUPER_ACTIVE_MAGE_SHOW_MASK =
            HUDElementType.AbilityButtons |
            HUDElementType.HpContainer |
            HUDElementType.ApContainer |
            HUDElementType.SuperContainer |
            HUDElementType.MainTopElements |
            HUDElementType.MainTimeContainer |
            HUDElementType.ChestDistanceBarContainer |
            HUDElementType.CollectablesContainer;

        /// <summary>
        /// Shares FishingRodControls and FishingControl with FISHING_MASK. It adds FishingNookInfo
        /// where FISHING_MASK has FishingHUDButtons.
        /// </summary>
        public const HUDElementType FISHING_INFO_MASK =
            HUDElementType.FishingRodControls |
            HUDElementType.FishingNookInfo |
            HUDElementType.FishingControl;

        /// <summary>
        /// None of the fishing masks names any flag from the main, dungeon or super masks.
        /// </summary>
        public const HUDElementType FISHING_MASK =
            HUDElementType.FishingRodControls |
            HUDElementType.FishingControl |
            HUDElementType.FishingHUDButtons;

        /// <summary>
        /// Exactly the two flags that FISHING_INFO_MASK and FISHING_MASK have in common.
        /// </summary>
        public const HUDElementType FISHING_CAST_MASK =
            HUDElementType.FishingRodControls |
            HUDElementType.FishingControl;

        /// <summary>
        /// Has the same value as SHOW_NOTHING, so comparing currentMask with == cannot tell the two
        /// apart.
        /// </summary>
        public const HUDElementType TUTORIAL_MASK =
            HUDElementType.None;

        #endregion

        /// <summary>
        /// Static, so a single mask is shared by all ScreenHUD objects and keeps its last value
        /// across them. It holds the enum's default value until first assigned.
        /// </summary>
        public static HUDElementType currentMask;
    }
}
