/*
 * Records which item instance sits in one numbered slot of one equipment type, and maps each slot
 * type to its fixed number of slots. Both count lookups return 0 for any type without a case, such
 * as None.
 */
using System;

namespace CALNEVEL {
  [Serializable]
  public class EquipSlot {
    public const int MAX_WEAPON_SLOTS = 1;
    public const int MAX_ARMOR_SLOTS = 1;
    public const int MAX_HELMET_SLOTS = 1;
    public const int MAX_ACCESSORY_SLOTS = 2;
    public const int MAX_ITEM_SLOTS = 4;
    public const int MAX_ABILITY_SLOTS = 4;
    public const int MAX_TOOL_SLOTS = 1;
    public const int MAX_EQUIP_SLOTS = 5;

    //----------------------------------------------------------------
    // pub fields
    //----------------------------------------------------------------
    public EquipSlotType slotType;
    public int slotIndex;
    public long instanceId;

    /// <summary>
    /// Example: Accessory gives 2 slots, Item and Ability give 4, and Weapon, Armor, Helmet and
    /// Tool give 1.
    /// </summary>
    public static int GetMaxSlotSize(EquipSlotType equipSlotType) {
      switch (equipSlotType) {
        case EquipSlotType.Ability:
          return MAX_ABILITY_SLOTS;
        case EquipSlotType.Accessory:
          return MAX_ACCESSORY_SLOTS;
        case EquipSlotType.Armor:
          return MAX_ARMOR_SLOTS;
        case EquipSlotType.Helmet:
          return MAX_HELMET_SLOTS;
        case EquipSlotType.Item:
          return MAX_ITEM_SLOTS;
        case EquipSlotType.Tool:
          return MAX_TOOL_SLOTS;
        case EquipSlotType.Weapon:
          return MAX_WEAPON_SLOTS;
      }
      return 0;
    }

    /// <summary>
    /// Returns the same count as GetMaxSlotSize for every type, case for case, including 0 for
    /// unlisted types.
    /// </summary>
    public static int GetMaxEquipSlotCountForType(EquipSlotType equipSlotType) {
      switch (equipSlotType) {
        case EquipSlotType.Ability:
          return MAX_ABILITY_SLOTS;
        case EquipSlotType.Accessory:
          return MAX_ACCESSORY_SLOTS;
        case EquipSlotType.Armor:
          return MAX_ARMOR_SLOTS;
        case EquipSlotType.Helmet:
          return MAX_HELMET_SLOTS;
        case EquipSlotType.Item:
          return MAX_ITEM_SLOTS;
        case EquipSlotType.Tool:
          return MAX_TOOL_SLOTS;
        case EquipSlotType.Weapon:
          return MAX_WEAPON_SLOTS;
      }
      return 0;
    }
  }
}
