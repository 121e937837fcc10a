/*
 * Describes an experience reward as a loot drop with fixed styling: a green label, a dark green
 * stroke, the xp loot icon and basic rarity. Only the name depends on the amount.
 */
using UnityEngine;

namespace CALNEVEL {
    
    [System.Serializable]
    public class XpLoot : ILootDrop {
        public int amount = 0;

        public XpLoot() {}

        public LootDropType GetLootDropType() {
            return LootDropType.Xp;
        }

        public void Initialize() {
            
        }
        public Sprite ExtractSpriteInst() {
            return null;
        }

        public string GetLootDropName() {
            // The {AMOUNT} placeholder in the localized text is replaced by the amount as
            // formatted by ToCommaString.
            return LocalizationManager.GetText("ui_common_xp_bonus").Replace("{AMOUNT}", amount.ToCommaString());
        }

        public Color GetLootDropNameColor() {
            return UI.Style.GetLabelColor(UILabelColorType.Green).color;
        }

        public UILabelColorType GetLootDropNameColorType() {
            return UILabelColorType.Green;
        }

        public Color GetLootDropNameEffectColor() {
            return UI.Style.GetLabelStrokeColor(UILabelStrokeType.DarkGreen).color;
        }

        public UILabelStrokeType GetLootDropNameStrokeType() {
            return UILabelStrokeType.DarkGreen;
        }

        public string GetLootDropIconSpriteName() {
            return "icon_loot_xp";
        }

        /// <summary>
        /// The short name shown in small loot displays is the same text as the full name.
        /// </summary>
        public string GetLootDropMiniLootName() {
            return GetLootDropName();
        }

        public Rarity GetLootDropRarity() {
            return Rarity.Basic;
        }

        public UIAtlas GetLootDropBigIconAtlas() {
            return Game.Def.uiAtlas;
        }

        /// <summary>
        /// No big icon is named, so only the shared atlas from GetLootDropBigIconAtlas is supplied.
        /// </summary>
        public string GetLootDropBigIconSpriteName() {
            return string.Empty;
        }
    }
}
