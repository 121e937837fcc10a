using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class KeyItemInst : IInventoryItem, ILootDrop
	{
		public int keyItemId;
		public int status;
		public int createdAtUnixTime;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public bool inMerchantShop;
		[NonSerialized]
		private KeyItemDef _def;

		public KeyItemDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = DefManager.GetKeyItemDef(keyItemId);
				}
				return _def;
			}
		}

		public void Initialize()
		{
			_def = DefManager.GetKeyItemDef(keyItemId);
			if (Game.localDataInstance.CheckForNotification(keyItemId, NotificationType.KeyItems))
			{
				isNew = true;
			}
		}

		public Sprite ExtractSpriteInst()
		{
			return UI.ExtractSpriteFromAtlas(Game.Def.miscAtlas, GetIconSpriteName());
		}

		// IInventoryItem
		public string GetIconSpriteName()
		{
			return Def.Icon;
		}

		public bool IsEquipped(CharacterClassInst character)
		{
			return Def.canToggle && status == KeyItemStatus.Active;
		}

		public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex)
		{
			status = KeyItemStatus.Active;
		}

		public void Unequip(CharacterClassInst character)
		{
			status = KeyItemStatus.Locked;
		}

		public int GetOwnedCount()
		{
			return 1;
		}

		public int GetBaseLevel(CharacterClassInst character)
		{
			return Def.categoryPosition;
		}

		public int GetModifiedLevel(CharacterClassInst character)
		{
			return GetBaseLevel(character);
		}

		public bool CanEquip(CharacterClassInst character, out string equipRuleViolationText)
		{
			equipRuleViolationText = string.Empty;
			return Def.canToggle && !IsEquipped(character);
		}

		public EquipSlotType GetEquipSlotType()
		{
			return EquipSlotType.None;
		}

		public Rarity GetRarity()
		{
			return Rarity.Legendary;
		}

		public bool HasEquipMode()
		{
			return Def.canToggle;
		}

		public bool IsNew(CharacterClassInst character)
		{
			return isNew;
		}

		public void ClearNewFlag(CharacterClassInst character)
		{
			isNew = false;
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

		public UIAnimationType GetOverlayAnimation()
		{
			return UIAnimationType.NONE;
		}

		public string GetCountdownTimeLeft()
		{
			return string.Empty;
		}

		public float GetCountdownPercentLeft()
		{
			return 0f;
		}

		public bool HasUITick()
		{
			return false;
		}

		public MerchantItemType GetMerchantType()
		{
			return MerchantItemType.KeyItem;
		}

		public int GetMerchantDefId()
		{
			return keyItemId;
		}

		public int GetMerchantBuyCost()
		{
			return Def.cost;
		}

		public bool CostsGemsForMerchant()
		{
			return Def.costsGems;
		}

		public int GetMerchantGemBuyCost()
		{
			return Def.cost;
		}

		public int GetMerchantSellCost()
		{
			GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
			return Mathf.Max(1, (int)(costVals.sellRate / 100f * Def.cost));
		}

		public void SetFromMerchantShop()
		{
			inMerchantShop = true;
		}

		public bool InMerchantShop()
		{
			return inMerchantShop;
		}

		public void SetUIInfoDetails(UIDetailsRefs refs, CharacterClassInst classInst)
		{
			refs.ClearAllUIElements();

			refs.nameLabel.text = Def.Name;
			refs.icon.atlas = Game.Def.miscAtlas;
			refs.icon.spriteName = GetIconSpriteName();
			refs.descLineOne.text = Def.Desc;
			refs.descLineTwo.text = string.Empty;

			refs.icon.MakePixelPerfect();
		}

		public string GetItemName()
		{
			return Def.Name;
		}

		public long GetEquipInstanceId()
		{
			return keyItemId;
		}

		// ILootDrop
		public LootDropType GetLootDropType()
		{
			return LootDropType.KeyItem;
		}

		public string GetLootDropName()
		{
			return Def.Name;
		}

		public Color GetLootDropNameColor()
		{
			return GetRarity().GetRarityColor();
		}

		public UILabelColorType GetLootDropNameColorType()
		{
			return GetRarity().GetRarityColorType();
		}

		public Color GetLootDropNameEffectColor()
		{
			return GetRarity().GetRarityStrokeColor();
		}

		public UILabelStrokeType GetLootDropNameStrokeType()
		{
			return GetRarity().GetRarityStrokeType();
		}

		public string GetLootDropIconSpriteName()
		{
			return GetIconSpriteName();
		}

		public string GetLootDropMiniLootName()
		{
			return Def.Name;
		}

		public Rarity GetLootDropRarity()
		{
			return GetRarity();
		}

		public UIAtlas GetLootDropBigIconAtlas()
		{
			return Game.Def.miscAtlas;
		}

		public string GetLootDropBigIconSpriteName()
		{
			return GetIconSpriteName();
		}
	}
}
