using UnityEngine;

namespace CALNEVEL
{
	public class AbilityInventoryItem : IInventoryItem
	{
		public AbilityDef def;
		public AvailableAbilityDef availableAbility;

		private bool _inMerchantShop;

		public AbilityInventoryItem(AbilityDef def, AvailableAbilityDef availableAbility)
		{
			this.def = def;
			this.availableAbility = availableAbility;
		}

		private AbilityInst GetInst(CharacterClassInst character)
		{
			return character.GetAbilityInstance(def.id);
		}

		public void Initialize()
		{
			availableAbility.upgradeData.Init();
		}

		public string GetIconSpriteName()
		{
			return def.IconSpriteName;
		}

		public bool IsEquipped(CharacterClassInst character)
		{
			EquipSlot[] slots = character.GetEquipSlotsOfType(EquipSlotType.Ability);
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i].instanceId == def.id)
				{
					return true;
				}
			}
			return false;
		}

		public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex)
		{
			character.Equip(equipSlotType, slotIndex, def.id);
		}

		public void Unequip(CharacterClassInst character)
		{
			EquipSlot[] slots = character.GetEquipSlotsOfType(EquipSlotType.Ability);
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i].instanceId == def.id)
				{
					character.Unequip(EquipSlotType.Ability, i);
				}
			}
		}

		public int GetOwnedCount()
		{
			return 1;
		}

		public int GetBaseLevel(CharacterClassInst character)
		{
			AbilityInst inst = GetInst(character);
			return inst != null ? inst.level : 0;
		}

		public int GetModifiedLevel(CharacterClassInst character)
		{
			int baseLevel = GetBaseLevel(character);
			if (baseLevel == 0 || Game.player == null)
			{
				return baseLevel;
			}
			return baseLevel + BattleAbility.GetLevelBonuses(Game.player, def);
		}

		public bool CanEquip(CharacterClassInst character, out string equipRuleViolationText)
		{
			equipRuleViolationText = string.Empty;
			return GetInst(character) != null && !IsEquipped(character);
		}

		public EquipSlotType GetEquipSlotType()
		{
			return EquipSlotType.Ability;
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
			AbilityInst inst = GetInst(character);
			return inst != null && inst.isNew;
		}

		public void ClearNewFlag(CharacterClassInst character)
		{
			AbilityInst inst = GetInst(character);
			if (inst != null)
			{
				inst.isNew = false;
			}
		}

		public int GetCreationUnixTime()
		{
			return 0;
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
			return def.id;
		}

		public int GetMerchantBuyCost()
		{
			CurrencyType currencyType;
			int cost;
			availableAbility.upgradeData.GetCurrencyAndCost(GetBaseLevel(PlayerManager.CurrentClassInst), out currencyType, out cost);
			return cost;
		}

		public bool CostsGemsForMerchant()
		{
			CurrencyType currencyType;
			int cost;
			availableAbility.upgradeData.GetCurrencyAndCost(GetBaseLevel(PlayerManager.CurrentClassInst), out currencyType, out cost);
			return currencyType == CurrencyType.Gem;
		}

		public int GetMerchantGemBuyCost()
		{
			return GetMerchantBuyCost();
		}

		public int GetMerchantSellCost()
		{
			GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
			return Mathf.Max(1, (int)(costVals.sellRate / 100f * GetMerchantBuyCost()));
		}

		public void SetFromMerchantShop()
		{
			_inMerchantShop = true;
		}

		public bool InMerchantShop()
		{
			return _inMerchantShop;
		}

		public void SetUIInfoDetails(UIDetailsRefs refs, CharacterClassInst classInst)
		{
			refs.ClearAllUIElements();

			refs.nameLabel.text = def.LocalizedName;
			refs.icon.atlas = Game.Def.uiAtlas;
			refs.icon.spriteName = GetIconSpriteName();
			refs.descLineOne.text = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", GetBaseLevel(classInst).ToString());
			refs.descLineTwo.text = string.Empty;

			refs.icon.MakePixelPerfect();
		}

		public string GetItemName()
		{
			return def.LocalizedName;
		}

		public long GetEquipInstanceId()
		{
			return def.id;
		}
	}
}
