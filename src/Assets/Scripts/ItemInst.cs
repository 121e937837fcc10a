using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class ItemInst : IInventoryItem, ILootDrop
	{
		public int itemDefId;
		public int count;

		[NonSerialized]
		public int equippedCount;
		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public bool activeServerRequest;
		[NonSerialized]
		public bool inMerchantShop;
		[NonSerialized]
		private ItemDef _def;

		public ItemDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = DefManager.GetItemDef(itemDefId);
				}
				return _def;
			}
		}

		public void Initialize()
		{
			_def = DefManager.GetItemDef(itemDefId);
			if (Game.localDataInstance.CheckForNotification(itemDefId, NotificationType.Items))
			{
				isNew = true;
			}
		}

		public void RefreshEquipCount(CharacterClassInst character)
		{
			if (!IsEquipped(character))
			{
				equippedCount = 0;
			}
			else if (Def.subtype == ItemSubtype.Potion)
			{
				equippedCount = Mathf.Min(count, character.PotionCapacity);
			}
			else
			{
				equippedCount = count;
			}
		}

		public Sprite ExtractSpriteInst()
		{
			return UI.ExtractSpriteFromAtlas(Game.Def.uiAtlas, GetIconSpriteName());
		}

		// IInventoryItem
		public string GetIconSpriteName()
		{
			return Def.IconSpriteName;
		}

		public bool IsEquipped(CharacterClassInst character)
		{
			return character.IsItemCurrentlyEquipped(this);
		}

		public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex)
		{
			character.Equip(equipSlotType, slotIndex, itemDefId);
		}

		public void Unequip(CharacterClassInst character)
		{
			character.UnequipItem(this);
		}

		public int GetOwnedCount()
		{
			return count;
		}

		public int GetBaseLevel(CharacterClassInst character)
		{
			return Def.useRequiredLevel;
		}

		public int GetModifiedLevel(CharacterClassInst character)
		{
			return GetBaseLevel(character);
		}

		public bool CanEquip(CharacterClassInst character, out string equipRuleViolationText)
		{
			equipRuleViolationText = string.Empty;
			return Def.type == ItemType.Battle && !IsEquipped(character);
		}

		public EquipSlotType GetEquipSlotType()
		{
			return Def.type == ItemType.Battle ? EquipSlotType.Item : EquipSlotType.None;
		}

		public Rarity GetRarity()
		{
			return Def.rarity;
		}

		public bool HasEquipMode()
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

		public int GetCreationUnixTime()
		{
			return 0;
		}

		public bool ShowTrashIcon()
		{
			return Def.type != ItemType.Quest;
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
			return MerchantItemType.Item;
		}

		public int GetMerchantDefId()
		{
			return itemDefId;
		}

		public int GetMerchantBuyCost()
		{
			return Def.cost;
		}

		public bool CostsGemsForMerchant()
		{
			return Def.currencyType == CurrencyType.Gem;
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

			refs.nameLabel.text = Def.LocalizedName;
			refs.nameTinyLabel.Color = GetLootDropNameColorType();
			refs.nameTinyLabel.Stroke = GetLootDropNameStrokeType();

			refs.icon.atlas = Game.Def.uiAtlas;
			refs.icon.spriteName = GetIconSpriteName();
			refs.frame.spriteName = Def.FrameSpriteName;

			refs.descLineOne.text = LocalizationManager.GetText("item_desc_" + itemDefId);
			refs.descLineTwo.text = string.Empty;

			refs.icon.MakePixelPerfect();
		}

		public string GetItemName()
		{
			return Def.LocalizedName;
		}

		public long GetEquipInstanceId()
		{
			return itemDefId;
		}

		// ILootDrop
		public LootDropType GetLootDropType()
		{
			return LootDropType.Item;
		}

		public string GetLootDropName()
		{
			return Def.LocalizedName;
		}

		public Color GetLootDropNameColor()
		{
			return Def.rarity.GetRarityColor();
		}

		public UILabelColorType GetLootDropNameColorType()
		{
			return Def.rarity.GetRarityColorType();
		}

		public Color GetLootDropNameEffectColor()
		{
			return Def.rarity.GetRarityStrokeColor();
		}

		public UILabelStrokeType GetLootDropNameStrokeType()
		{
			return Def.rarity.GetRarityStrokeType();
		}

		public string GetLootDropIconSpriteName()
		{
			return GetIconSpriteName();
		}

		public string GetLootDropMiniLootName()
		{
			return count > 1 ? Def.LocalizedName + " x" + count : Def.LocalizedName;
		}

		public Rarity GetLootDropRarity()
		{
			return Def.rarity;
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
