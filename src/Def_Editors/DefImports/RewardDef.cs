/*
 * Describes one reward of a given type and turns it into display data, details popups and loot
 * drops. Each member switches on rewardType. Currency-like types use fixed localization keys,
 * sprites and rarities, def-backed types look up their def through DefManager by defId, and the
 * server gear type reads serverGearInstance. The ConditionalDefField tags state which rewardType
 * values each field belongs to, so only the fields that match the type carry meaning.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace CALNEVEL {
[System.Serializable]
public class RewardDef
{
    public RewardType       rewardType;
    /// <summary>
    /// defId is tagged for KeyItem, Item, GearDefId, Tool and Chest, which are the types that look
    /// up a def with it.
    /// </summary>
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "KeyItem", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Item", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "GearDefId", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Tool", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Chest", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]    
    public int              defId;

    /// <summary>
    /// amount is tagged for Gems, Gold, Item and XP. For Item, CreateNewLootDrops uses it as the
    /// number of separate drops.
    /// </summary>
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Gems", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Gold", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Item", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "XP", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    public int              amount;

    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "RandomItem", underCondition = ConditionComparison.Equalto)]
    public List<int> itemDefIds = new List<int>();

    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "GearDefId", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
    public bool grantForSpecificClass;

    /// <summary>
    /// Both conditions use AND, so this field applies only to GearDefId rewards that have
    /// grantForSpecificClass set.
    /// </summary>
    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "GearDefId", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.AND)]
    [ConditionalDefField(variableToCheck = "grantForSpecificClass", watchValue = "True", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.AND)]
    public CharacterClass   specificClass;

    [ConditionalDefField(variableToCheck = "rewardType", watchValue = "Chest", underCondition = ConditionComparison.Equalto)]
    [Tooltip("-1 for current class, otherwise its the defId of the class")]
    public int chestClassDefId = -1;

    [HideAttribute]
    public GearInstance     serverGearInstance;

    /// <summary>
    /// Only a server gear reward has anything to initialize here.
    /// </summary>
    public void Initialize() {
        if (this.serverGearInstance != null) { this.serverGearInstance.Initialize(); }
    }

    public string Name {
        get {
            var name = string.Empty;
            
            // The "Nx " prefix survives only for the generic types, which append to it. Def-backed
            // cases assign name outright and drop it, so 3 Gold gives "3x " plus the localized
            // text, while 3 Items show just the item name.
            if (this.amount > 1) { name += this.amount + "x "; }

            switch (this.rewardType) {
                case RewardType.Gems:
                case RewardType.Gold:
                case RewardType.XP:
                case RewardType.RareGear:
                case RewardType.RandomItem: {
                    name += LocalizationManager.GetText("ui_reward_name_" + (int)this.rewardType);
                    break;
                }
                case RewardType.KeyItem: { name = DefManager.GetKeyItemDef(this.defId).Name; break; }
                case RewardType.Item: { name = DefManager.GetItemDef(this.defId).LocalizedName; break; }
                case RewardType.GearDefId: { name = DefManager.GetGearDef(this.defId).Name; break; }
                case RewardType.Tool: { name = DefManager.GetToolDef(this.defId).LocalizedName; break; }
                case RewardType.Chest: { name = DefManager.GetChestDef(this.defId).LocalizedName; break; }
                case RewardType.ServerGearInstance: { name = this.serverGearInstance.GearDef.Name; break; }
                // Any unlisted type yields an empty string, even when amount is above 1.
                default: { name = string.Empty; break; }
            }

            return name;
        }
    }
    public string FrameSpriteName { get { return RarityExtensions.GetRarityFrameName(this.Rarity); } }
    public Rarity Rarity {
        get {
            // Unlisted reward types stay Basic. Def-backed types take the rarity of their def,
            // which also picks the frame sprite.
            Rarity rarity = Rarity.Basic;
            switch (this.rewardType) {
                case RewardType.Gems:           { rarity = Rarity.Mythic;   break; }
                case RewardType.Gold:           { rarity = Rarity.Rare;     break; }
                case RewardType.XP:             { rarity = Rarity.Basic;    break; }
                case RewardType.RandomItem:     { rarity = Rarity.Magical;  break; }
                case RewardType.RareGear:       { rarity = Rarity.Rare;     break; }
                case RewardType.KeyItem:        { rarity = Rarity.Rare;     break; }
                case RewardType.Item:           { rarity = DefManager.GetItemDef(this.defId).rarity;        break; }
                case RewardType.GearDefId:      { rarity = DefManager.GetGearDef(this.defId).rarity;        break; }
                case RewardType.Tool:           { rarity = Rarity.Rare;     break; }
                case RewardType.Chest:          { rarity = DefManager.GetChestDef(this.defId).rarity;       break; }
                case RewardType.ServerGearInstance: { rarity = this.serverGearInstance.GetRarity();  break; }
            }
            return rarity;
        }
    }

    public void SetIcon(UISprite icon) {
        // Atlas and IconName switch on rewardType separately, so a new type must be added to both
        // for the sprite name to match its atlas.
        icon.atlas = this.Atlas;
        icon.spriteName = this.IconName;
        icon.MakePixelPerfect();
    }
    public void SetSmallIcon(UISprite icon) {
        icon.atlas = this.SmallAtlas;
        icon.spriteName = this.SmallIconName;
        icon.MakePixelPerfect();
    }
    public UIAtlas Atlas {
        get {
            // Gems and Gold use the IAP atlas, KeyItem and RareGear use the misc atlas, and every
            // other type uses the UI atlas.
            UIAtlas atlas = Game.Def.uiAtlas;
            switch (this.rewardType) {
                case RewardType.Gems:
                case RewardType.Gold: { atlas = Game.Def.iapAtlas; break; }
                case RewardType.KeyItem:
                case RewardType.RareGear: { atlas = Game.Def.miscAtlas; break; }
            }
            return atlas;
        }
    }
    public UIAtlas SmallAtlas { get { return Game.Def.uiAtlas; } }
    public string IconName {
        get {
            string iconName = string.Empty;
            switch (this.rewardType) {
                case RewardType.Gems: { iconName = "iap_gembundle_6"; break; }
                case RewardType.Gold: { iconName = "iap_gold_item_0"; break; }
                case RewardType.XP: { iconName = "iap_xp_0"; break; }
                case RewardType.RandomItem: { iconName = "icon_items_random"; break; }
                case RewardType.RareGear: { iconName = "blacksmith_icon_2"; break; }
                case RewardType.KeyItem: { iconName = DefManager.GetKeyItemDef(this.defId).Icon; break; }
                case RewardType.Item: { iconName = DefManager.GetItemDef(this.defId).IconSpriteName; break; }
                case RewardType.GearDefId: { iconName = DefManager.GetGearDef(this.defId).IconSpriteName; break; }
                case RewardType.Tool: { iconName = DefManager.GetToolDef(this.defId).Icon; break; }
                case RewardType.Chest: { iconName = DefManager.GetChestDef(this.defId).IconSpriteName; break; }
                case RewardType.ServerGearInstance: { iconName = this.serverGearInstance.GetIconSpriteName(); break; }
                default: { iconName = string.Empty; break; }
            }
            return iconName;
        }
    }
    public string SmallIconName {
        get {
            // Only Gems, Gold and XP have small icons; other types give an empty sprite name.
            string iconName = string.Empty;
            switch (this.rewardType) {
                case RewardType.Gems: { iconName = "icon_gem";  break; }
                case RewardType.Gold: { iconName = "icon_coin"; break; }
                case RewardType.XP: { iconName = "icon_xp";     break; }
            }
            return iconName;
        }
    }

    public void ShowDetailsPopup() {
        // Only Chest, Item, GearDefId and ServerGearInstance open a popup; other types do nothing.
        switch (this.rewardType) {
            case RewardType.Chest: {
                // Chest popups are shown at the player's current level, with chestClassDefId cast
                // directly to CharacterClass, so -1 is passed through unchanged.
                UI.ShowChestDefDetailsPopup(this.defId, PlayerManager.PlayerLevel, -1, null, string.Empty, CurrencyType.None, (CharacterClass)this.chestClassDefId);
                break;
            }
            case RewardType.Item: {
                UI.ShowItemDefDetailsPopup(this.defId, null, string.Empty, CurrencyType.None, string.Empty);
                break;
            }
            case RewardType.GearDefId: {
                UI.ShowGearDefDetailsPopup(this.defId, PlayerManager.PlayerLevel);
                break;
            }
            case RewardType.ServerGearInstance: {
                UI.ShowGearDetailsPopup(this.serverGearInstance, PlayerManager.CurrentClassInst, false, false, false, false, null);
                break;
            }
        }
    }

    public List<ILootDrop> CreateNewLootDrops() {
        List<ILootDrop> lootDrops = new List<ILootDrop>();
        // Only KeyItem, Item, ServerGearInstance and Tool produce drops. Gems, Gold, XP, Chest and
        // other types return an empty list.
        switch (this.rewardType) {
            case RewardType.KeyItem: {
                lootDrops.Add(new KeyItemInst() { keyItemId = this.defId });
                break;
            }
            case RewardType.Item: {
                // Creates one ItemInst of count 1 per unit, so amount 3 gives three drops and
                // amount 0 or below gives none.
                for (int i = 0; i < this.amount; i++) {
                    lootDrops.Add(new ItemInst() { itemDefId = this.defId, count = 1 });
                }
                break;
            }
            case RewardType.ServerGearInstance: {
                lootDrops.Add(this.serverGearInstance);
                break;
            }
            case RewardType.Tool: {
                // Tools start at level 1 with their def's default mod equipped.
                lootDrops.Add(new ToolInst() { toolDefId = this.defId, level = 1, equippedModDefId = DefManager.GetToolDef(this.defId).DefaultModDefId });
                break;
            }
        }

        // Each drop is initialized after the switch, before the list is returned.
        for (int i = 0; i < lootDrops.Count; i++) { lootDrops[i].Initialize(); }

        return lootDrops;
    }
}
}
