using System;

namespace CALNEVEL
{
    [Serializable]
    public class CharacterClassDef : IInventoryItem
    {
        public CharacterClass id;
        public bool disabled;

        public CharacterAttributeDef[] attributes;

        public int requiredKeyItemDefId = -1;
        public int requiredLevel;

        [NonSerialized]
        private bool _inMerchantShop;

        public string Name { get { return id.LocalizedName(); } }

        private CharacterClassInst Inst { get { return PlayerManager.GetClassInstance(id); } }

        public void Initialize()
        {
            CharacterClassInst inst = Inst;
            if (inst != null && Game.localDataInstance.CheckForNotification((int)id, NotificationType.Class))
            {
                inst.isNew = true;
            }
        }

        public string GetIconSpriteName()
        {
            return BattleSuperAbility.GetIconName(id);
        }

        // the class being played is the equipped one
        public bool IsEquipped(CharacterClassInst character)
        {
            return character != null && character.classDefId == id;
        }

        public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex)
        {
            if (!IsEquipped(character) && Inst != null)
            {
                PlayerManager.TrySwitchCharacter(id);
            }
        }

        public void Unequip(CharacterClassInst character)
        {
            // the player always plays a class: one is only left by equipping another
        }

        public int GetOwnedCount()
        {
            return Inst != null ? 1 : 0;
        }

        public int GetBaseLevel(CharacterClassInst character)
        {
            CharacterClassInst inst = Inst;
            return inst != null ? inst.level : 0;
        }

        public int GetModifiedLevel(CharacterClassInst character)
        {
            return GetBaseLevel(character);
        }

        public EquipSlotType GetEquipSlotType()
        {
            return EquipSlotType.None;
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
            CharacterClassInst inst = Inst;
            return inst != null && inst.isNew;
        }

        public void ClearNewFlag(CharacterClassInst character)
        {
            CharacterClassInst inst = Inst;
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

        // classes are unlocked, never bought or sold
        public MerchantItemType GetMerchantType()
        {
            return MerchantItemType.NONE;
        }

        public int GetMerchantDefId()
        {
            return (int)id;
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
            _inMerchantShop = true;
        }

        public bool InMerchantShop()
        {
            return _inMerchantShop;
        }

        public void SetUIInfoDetails(UIDetailsRefs refs, CharacterClassInst classInst)
        {
            refs.ClearAllUIElements();

            refs.nameLabel.text = Name;
            refs.icon.atlas = Game.Def.uiAtlas;
            refs.icon.spriteName = GetIconSpriteName();
            refs.descLineOne.text = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", GetBaseLevel(classInst).ToString());
            refs.descLineTwo.text = string.Empty;

            refs.icon.MakePixelPerfect();
        }

        public string GetItemName()
        {
            return Name;
        }

        public long GetEquipInstanceId()
        {
            return (long)id;
        }

        public bool CanEquip(CharacterClassInst classInst, out string unlockText)
        {
            unlockText = string.Empty;
            if (!PlayerManager.HasRequiredClassItem(requiredKeyItemDefId))
            {
                KeyItemDef keyItemDef = DefManager.GetKeyItemDef(requiredKeyItemDefId);
                unlockText = LocalizationManager.GetText("ui_common_requires_item").Replace("{NAME}", keyItemDef != null ? keyItemDef.Name : string.Empty);
                return false;
            }
            if (classInst == null || classInst.level < requiredLevel)
            {
                unlockText = LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", requiredLevel.ToString());
                return false;
            }
            return true;
        }
    }
}
