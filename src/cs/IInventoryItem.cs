/*
 * Declares what the inventory needs from an item. Equip state, new flags and levels are queried
 * per character through a CharacterClassInst, and Equip also takes a slot type and index. The item
 * also reports its rarity and slot type, a countdown for display, and merchant buy, gem and sell
 * prices.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface IInventoryItem
    {
        #region public methods
        void Initialize();

        string GetIconSpriteName();

        bool IsEquipped(CharacterClassInst character);

        void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex);

        void Unequip(CharacterClassInst character);

        int GetOwnedCount();

        int GetBaseLevel(CharacterClassInst character);

        int GetModifiedLevel(CharacterClassInst character);

        /// <summary>
        /// Returns a bool and must also assign equipRuleViolationText as an out parameter, so every
        /// implementation sets the text even when equipping is allowed.
        /// </summary>
        bool CanEquip(CharacterClassInst character, out string equipRuleViolationText);

        EquipSlotType GetEquipSlotType();

        Rarity GetRarity();

        bool HasEquipMode();

        bool IsNew(CharacterClassInst character);

        void ClearNewFlag(CharacterClassInst character);

        int GetCreationUnixTime();

        bool ShowTrashIcon();

        bool ShowDetailsIcon();

        UIAnimationType GetOverlayAnimation();

        /// <summary>
        /// The countdown is exposed twice: as display text here, and as a float through
        /// GetCountdownPercentLeft.
        /// </summary>
        string GetCountdownTimeLeft();

        float GetCountdownPercentLeft();

        bool HasUITick();

        MerchantItemType GetMerchantType();

        int GetMerchantDefId();

        int GetMerchantBuyCost();

        bool CostsGemsForMerchant();

        int GetMerchantGemBuyCost();

        int GetMerchantSellCost();

        void SetFromMerchantShop();

        bool InMerchantShop();

        void SetUIInfoDetails(UIDetailsRefs refs, CharacterClassInst classInst);

        string GetItemName();

        long GetEquipInstanceId();
        #endregion
    }
}
