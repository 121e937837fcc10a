/*
 * ChestInst is one chest held in the inventory and shown as a loot drop. Its state comes from
 * openedAfterUnixTime compared with server time: -1 means locked, otherwise it is unlocking until
 * that time passes and unlocked after. Initialize has to run before any member that reads
 * ChestDef, because that is the only place the definition is cached. Gem costs scale seconds by a
 * per-second rate. Many inventory and merchant members return fixed values, so a chest cannot be
 * equipped, sold or bought through them.
 */
using UnityEngine;
using System;

namespace CALNEVEL
{
	public enum ChestState
	{
		Locked,     //Can be unlocked and has no countdown.
		Unlocking,
		Unlocked,
	}

	[System.Serializable]
	public class ChestInst : IInventoryItem, ILootDrop
	{
		public long id;
		public int defId;
		public int areaId;
		public int level;
		public int classDefId;
		
		public int createdAtUnixTime;
		public int openedAfterUnixTime;
		
		/// <summary>
		/// Set per chest while a request for it is waiting on the server; not saved with the chest.
		/// </summary>
		[NonSerialized]
		public bool hasPendingRequest = false;
		/// <summary>
		/// Static, so this flag and the opening one below are shared by every chest, not tracked
		/// per chest.
		/// </summary>
		[NonSerialized]
		public static bool inUnlockingRequest = false;
		[NonSerialized]
		public static bool inOpeningRequest = false;

		[NonSerialized]
		public bool isNew = false;
		
		[NonSerialized]
		public bool fromLevelUp = false;

		[NonSerialized]
		private ChestDef _chestDef;
		
		/// <summary>
		/// Returns the cached definition, which stays null until Initialize has looked it up.
		/// </summary>
		public ChestDef ChestDef { 
			get { return _chestDef; }
		}
		
		public ChestState CurrentState { 
			get {
				// -1 is the marker for a chest whose countdown has not started; server time is
				// ignored in that case.
				if (openedAfterUnixTime == -1)
					return ChestState.Locked;

				// The comparison is strict, so at exactly openedAfterUnixTime the chest still
				// counts as Unlocking.
				return ServerManager.CurrentUnixTime > openedAfterUnixTime 
					? ChestState.Unlocked 
					: ChestState.Unlocking; 
			}
		}

		public bool IsLocked {
			get { return CurrentState == ChestState.Locked; }
		}

		public Sprite ExtractSpriteInst()
		{
			return UI.ExtractSpriteFromAtlas(Game.Def.uiAtlas, GetIconSpriteName());
		}

		public int SpeedUpUnlockingGemCost
		{
			get {
				TimeSpan timeSpan = ServerManager.GetTimeSpanUntil(openedAfterUnixTime);
				
				// Charges for the time still left. For example, a rate of 0.01 gems per second
				// with 250 seconds left gives 2.5, rounded up to 3. If the span is zero or
				// negative, the result is held at a minimum of 1.
				return Mathf.Max(1, Mathf.CeilToInt( DefManager.GetChestGemCostPerSecond() * (float)timeSpan.TotalSeconds ) );
			}
		}

		public int OpenImmediatelyGemCost
		{
			get {
				// Unlike the speed-up cost, this prices the chest's whole unlock time, not the
				// time remaining.
				return Mathf.Max(1, Mathf.CeilToInt( DefManager.GetChestGemCostPerSecond() * (float)UnlockTimeSeconds ) );
			}
		}
		
		public int UnlockTimeSeconds 
		{
			get
			{
				// Level 1 uses only the base time. For example, base 600, growth 60 and level 5
				// give 600 + 4 × 60 = 840 seconds, then maxTime caps it.
				int time = ChestDef.baseTimeSeconds + (level - 1) * ChestDef.growthTimeSeconds;
				//cap the number of seconds a chest can take to unlock.
				return Mathf.Min(time, ChestDef.maxTime);
			}
		}

		public void Initialize()
		{
			// The definition is looked up only once; later calls keep the cached one.
			if(_chestDef == null)
				_chestDef = DefManager.GetChestDef(defId);

			// The new flag is not saved, so it is rebuilt from pending chest notifications each
			// time the chest is initialized.
			if (Game.localDataInstance.CheckForNotification(this.id, NotificationType.Chests))
				this.isNew = true;	
		}

		public string GetIconSpriteName()
		{
			return ChestDef.IconSpriteName;
		}
		
		public bool IsEquipped(CharacterClassInst character) 
		{
			return false;
		}
		
		public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex) 
		{
		}
		
		public void Unequip(CharacterClassInst character) 
		{
		}
		
		public int GetOwnedCount() 
		{
			return 1;
		}
		
		public int GetBaseLevel(CharacterClassInst character) 
		{
			return level;
		}
		
		public int GetModifiedLevel(CharacterClassInst character) 
		{
			return level;
		}
		
		public bool CanEquip(CharacterClassInst character, out string equipRuleViolationText) 
		{
			equipRuleViolationText = String.Empty;
			return false;
		}
		
		public EquipSlotType GetEquipSlotType() 
		{
			return EquipSlotType.None;
		}
		
		public Rarity GetRarity() 
		{
			return _chestDef.rarity;
		}
		
		public MerchantItemType GetMerchantType() 
		{
			return MerchantItemType.NONE;
		}
		
		public int GetMerchantDefId() 
		{
			return defId;
		}
		
		public int GetMerchantBuyCost() 
		{
			return 0;
		}
		
		public bool CostsGemsForMerchant()
		{
			return false;
		}
		
		public int GetMerchantGemBuyCost()
		{
			return 0;
		}
		
		public int GetMerchantSellCost() 
		{
			return 0;
		}
		
		public void SetFromMerchantShop() 
		{
		}
		
		public bool InMerchantShop() 
		{
			return false;
		}

		public bool IsNew(CharacterClassInst character)
		{
			return isNew;
		}

		public void ClearNewFlag(CharacterClassInst character)
		{
			isNew = false;
		}

		public bool HasEquipMode()
		{
			return false;
		}

		public int GetCreationUnixTime()
		{
			return createdAtUnixTime;
		}

		public bool ShowTrashIcon()
		{
			return false;
		}
		
		public bool ShowDetailsIcon()
		{
			return true;
		}
		
		public void SetUIInfoDetails(UIDetailsRefs refs, CharacterClassInst classInst)
		{
			// Clearing first stops labels that are not set below from keeping text left over from
			// the last item shown.
			refs.ClearAllUIElements();

			refs.nameLabel.text 		= ChestDef.LocalizedName;
			refs.nameLabel.color 		= GetLootDropNameColor();
            refs.nameLabel.effectColor 	= GetLootDropNameEffectColor();
			
			refs.icon.atlas				= Game.Def.uiAtlas;
			refs.icon.spriteName 		= GetIconSpriteName();
			
			refs.frame.spriteName		= "slot_gear_basic";

			refs.descLineOne.text 		= LocalizationManager.GetText("ui_common_chests_nosell");
			refs.descLineTwo.text 		= string.Empty;		
			
			refs.icon.MakePixelPerfect();
		}
		
		public UIAnimationType GetOverlayAnimation() 
		{
			// The ready animation shows only once the countdown has finished; locked and unlocking
			// chests get none.
			if (CurrentState == ChestState.Unlocked)
			{
				return ChestDef.readyUIAnimation;
			}

			return UIAnimationType.NONE;
		}
		
		public string GetCountdownTimeLeft()
		{
			// Locked and unlocked chests have no countdown, so they show an empty string.
			if (CurrentState != ChestState.Unlocking)
				return String.Empty;
			
			return ServerManager.GetTimeSpanUntil(openedAfterUnixTime).ToHMSTimeLeftString();		
		}
		
		public float GetCountdownPercentLeft()
		{	
			if (CurrentState == ChestState.Unlocking)
			{
				float seconds 		= (float)ServerManager.GetTimeSpanUntil(openedAfterUnixTime).TotalSeconds;		
				float totalSeconds 	= UnlockTimeSeconds;
			
				// This is the fraction of time still left, falling toward 0. For example, 210 of
				// 840 seconds remaining gives 0.25.
				return seconds / totalSeconds;
			}
			
			return 0f;
		}

		public bool HasUITick()
		{
			return true;
		}

		public string GetItemName()
		{
			return ChestDef.LocalizedName;
		}

		public long GetEquipInstanceId() 
		{
			return id;
		}

		public LootDropType GetLootDropType()
		{
			return LootDropType.Chest;
		}

		public string GetLootDropName()
		{
			return ChestDef.LocalizedName;
		}

		public Color GetLootDropNameColor()
		{
			return ChestDef.rarity.GetRarityColor();
		}

		public UILabelColorType GetLootDropNameColorType()
		{
			return ChestDef.rarity.GetRarityColorType();
		}

		public Color GetLootDropNameEffectColor()
		{
			return ChestDef.rarity.GetRarityStrokeColor();
		}

		public UILabelStrokeType GetLootDropNameStrokeType()
		{
			return ChestDef.rarity.GetRarityStrokeType();
		}

		public string GetLootDropIconSpriteName()
		{
			return "icon_loot_chest";
		}

		public string GetLootDropMiniLootName()
		{
			// Replaces the {LEVEL} placeholder in the localized text with the chest's level.
			return ChestDef.LocalizedName + " - " + LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", level.ToString());
		}

		public Rarity GetLootDropRarity()
		{
			return GetRarity();
		}

		public UIAtlas GetLootDropBigIconAtlas()
		{
			return Game.Def.uiAtlas;
		}

		public string GetLootDropBigIconSpriteName()
		{
			return GetIconSpriteName();
		}
	}
}
