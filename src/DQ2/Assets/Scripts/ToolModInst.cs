using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class ToolModInst : IInventoryItem
	{
		public int toolModDefId;
		public int createdAtUnixTime;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public bool inMerchantShop;
		[NonSerialized]
		private ToolModDef _def;

		public ToolModDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = DefManager.GetToolModDef<ToolModDef>(toolModDefId);
				}
				return _def;
			}
		}

		private ToolInst OwningTool
		{
			get
			{
				ToolDef toolDef = DefManager.GetToolDefFromToolMod(this);
				return toolDef != null ? PlayerManager.GetToolInst(toolDef.id) : null;
			}
		}

		public void Initialize()
		{
			_def = DefManager.GetToolModDef<ToolModDef>(toolModDefId);
		}

		public string GetIconSpriteName()
		{
			return Def.Icon;
		}

		public bool IsEquipped(CharacterClassInst character)
		{
			ToolInst tool = OwningTool;
			return tool != null && tool.equippedModDefId == toolModDefId && tool.IsEquipped(character);
		}

		public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex)
		{
			ToolInst tool = OwningTool;
			if (tool != null)
			{
				tool.equippedModDefId = toolModDefId;
				PlayerManager.SendToolModEquip(tool, toolModDefId);
			}
		}

		public void Unequip(CharacterClassInst character)
		{
			ToolInst tool = OwningTool;
			if (tool != null && tool.equippedModDefId == toolModDefId)
			{
				tool.equippedModDefId = tool.ToolDef.DefaultModDefId;
				PlayerManager.SendToolModEquip(tool, tool.equippedModDefId);
			}
		}

		public int GetOwnedCount()
		{
			return 1;
		}

		public int GetBaseLevel(CharacterClassInst character)
		{
			return Def.unlockLevel;
		}

		public int GetModifiedLevel(CharacterClassInst character)
		{
			return GetBaseLevel(character);
		}

		public bool CanEquip(CharacterClassInst character, out string equipRuleViolationText)
		{
			equipRuleViolationText = string.Empty;
			ToolInst tool = OwningTool;
			if (tool == null)
			{
				return false;
			}
			if (Def.unlockLevel > tool.level)
			{
				equipRuleViolationText = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", Def.unlockLevel.ToString());
				return false;
			}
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
			return true;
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
			return MerchantItemType.UNUSED_was_tool_mod;
		}

		public int GetMerchantDefId()
		{
			return toolModDefId;
		}

		public int GetMerchantBuyCost()
		{
			ToolInst tool = OwningTool;
			return tool != null ? tool.GetMerchantBuyCost() : 0;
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

			refs.nameLabel.text = Def.Name;
			refs.icon.atlas = Game.Def.uiAtlas;
			refs.icon.spriteName = GetIconSpriteName();
			refs.descLineOne.text = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", Def.unlockLevel.ToString());
			refs.descLineTwo.text = string.Empty;

			refs.icon.MakePixelPerfect();
		}

		public string GetItemName()
		{
			return Def.Name;
		}

		public long GetEquipInstanceId()
		{
			return toolModDefId;
		}
	}
}
