using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class ToolInst : IInventoryItem, ILootDrop
	{
		public int toolDefId;
		public int level;
		public int equippedModDefId;
		public int createdAtUnixTime;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public bool inMerchantShop;
		[NonSerialized]
		private ToolDef _toolDef;

		public ToolDef ToolDef
		{
			get
			{
				if (_toolDef == null)
				{
					_toolDef = DefManager.GetToolDef(toolDefId);
				}
				return _toolDef;
			}
		}

		public void Initialize()
		{
			_toolDef = DefManager.GetToolDef(toolDefId);
			if (Game.localDataInstance.CheckForNotification(toolDefId, NotificationType.Tools))
			{
				isNew = true;
			}
		}

		public Sprite ExtractSpriteInst()
		{
			return UI.ExtractSpriteFromAtlas(Game.Def.uiAtlas, GetIconSpriteName());
		}

		// IInventoryItem
		public string GetIconSpriteName()
		{
			return ToolDef.Icon;
		}

		public bool IsEquipped(CharacterClassInst character)
		{
			return character.GetInstanceIdForSlot(EquipSlotType.Tool, 0) == toolDefId;
		}

		public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex)
		{
			character.Equip(equipSlotType, slotIndex, toolDefId);
		}

		public void Unequip(CharacterClassInst character)
		{
			if (IsEquipped(character))
			{
				character.Unequip(EquipSlotType.Tool, 0);
			}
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
			equipRuleViolationText = string.Empty;
			return !IsEquipped(character);
		}

		public EquipSlotType GetEquipSlotType()
		{
			return EquipSlotType.Tool;
		}

		public Rarity GetRarity()
		{
			return Rarity.Basic;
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
			return MerchantItemType.NONE;
		}

		public int GetMerchantDefId()
		{
			return toolDefId;
		}

		public int GetMerchantBuyCost()
		{
			return ToolDef.goldUpgradeBaseCost + ToolDef.goldUpgradeGrowthCost * (level - 1);
		}

		public bool CostsGemsForMerchant()
		{
			return false;
		}

		public int GetMerchantGemBuyCost()
		{
			GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
			return Mathf.CeilToInt(GetMerchantBuyCost() / (float)costVals.goldPerGem);
		}

		public int GetMerchantSellCost()
		{
			GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
			return Mathf.Max(1, (int)(costVals.sellRate / 100f * GetMerchantBuyCost()));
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

			refs.nameLabel.text = ToolDef.LocalizedName;
			refs.icon.atlas = Game.Def.uiAtlas;
			refs.icon.spriteName = GetIconSpriteName();
			refs.descLineOne.text = ToolDef.LocalizedDescription;
			refs.descLineTwo.text = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", level.ToString());

			refs.icon.MakePixelPerfect();
		}

		public string GetItemName()
		{
			return ToolDef.LocalizedName;
		}

		public long GetEquipInstanceId()
		{
			return toolDefId;
		}

		// ILootDrop
		public LootDropType GetLootDropType()
		{
			return LootDropType.Tool;
		}

		public string GetLootDropName()
		{
			return ToolDef.LocalizedName;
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
			return ToolDef.LocalizedName;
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
