/*
 * Declares the enums that classify UI pieces: grid units, map node kinds, partition activity,
 * anchor positions, each screen, sub-screen and popup identifier, and the broad UI categories.
 * None gives explicit values beyond the -1 markers, so declaration order fixes every number.
 */
using UnityEngine;

namespace CALNEVEL {
	#region Enums Consts Statics Delegates
		public enum UIGridType {
			Lines, Pixels
		}


		public enum UIMapNodeType {
			Area, Trunk, Emberprint, QueenTent, DashTown, Outpost
		}


		public enum UIMapPartitionState {
			Active, Inactive
		}


		public enum UIPosition {
			/// <summary>
			/// None is -1 so the nine real positions run 0 to 8 and COUNT lands on 9, exactly the
			/// position count, fit for a loop bound or array size.
			/// </summary>
			None = -1,

			BottomRight, BottomLeft, BottomCenter, 
			TopRight, TopLeft, TopCenter, 
			MidLeft, MidRight, Center,

			COUNT
		}

		public enum UISubType {
			/// <summary>
			/// None is -1, so ScreenGame is 0; values follow declaration order, so inserting a name
			/// mid-list shifts every later value, e.g. adding one before PopupConfirm moves all
			/// popups up by one.
			/// </summary>
			None = -1,

			// Screens
			ScreenGame, ScreenLoad, ScreenCreateChar, ScreenHUD,
			ScreenDebug, ScreenBattleOver, ScreenShop, ScreenRaidOver, 
			ScreenCreditRoll, ScreenTownView, ScreenDungeonComplete,
			ScreenLabelOverlay, ScreenRaidComplete,

			// Sub Screens
			SubScreenHandbook, SubScreenAttributes, SubScreenMailbox, 
			SubScreenDebugShop, SubScreenItemTransfer, SubScreenMiniEntrance,
			SubScreenAlchemy, SubScreenRydian, SubScreenUpgrade,
			SubScreenBlacksmith, SubScreenNewIAPBundle,
			SubScreenMysteryChestBonus, SubScreenEmberprint,
			SubScreenGrades, SubScreenRush,

			// Popups
			PopupConfirm, PopupOptions, PopupGearDetails, PopupItemDetails,
			PopupCreateGuild, PopupMemberDetails, PopupGuildDetails, PopupGuildSettings,
			PopupBannerSelect, PopupGuildApplicants, PopupGuildIconSelector, 
			PopupInvitePlayer, PopupRaids, PopupGuildLeaderBoard, PopupRaidLobby,
			PopupBonusCollected, PopupMonsterPrev, PopupSocialScreenShare,
			PopupDialog, PopupTextReader, PopupGuildMemberNameEntry, 
			PopupChooseChestRoundOver, PopupChestDetails, PopupPlayerStatus,
			PopupCaughtAFish, PopupGemsAdOrLeave, PopupLeaderboard,
			PopupLureInventory, PopupNewThing, PopupRecycleGear, PopupMinigameRules,
			PopupPrizes, PopupInBeta, PopupNews, PopupLocationClosed,
			PopupQuestsCompleted, PopupNotEnoughGold, PopupFishingInstructions,
			PopupErrorReport, PopupRateUs, PopupNotEnoughMaterials,
			PopupEquipSlots, PopupClassDetails, PopupAbilityDetails,
			PopupToolDetails, PopupAreaComplete, PopupBlessingDetails,
			PopupKeyItemDetails
		}


		public enum UIType {
			Popup,
			SubScreen,
			Screen
		}
	#endregion

} // end namespace
