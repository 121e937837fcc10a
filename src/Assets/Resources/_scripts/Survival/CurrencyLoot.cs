/*
 * Describes a gold or gem reward as a loot drop. The currency type picks the localized name, label
 * and stroke colors, icon and rarity: gold gets the rare styling and gems the mythic styling.
 * Every lookup switches on the same type, so any other CurrencyType falls back to a plain name, a
 * white label, a black stroke, an empty icon name and basic rarity. The amount only changes the
 * name text.
 */
using UnityEngine;

namespace CALNEVEL {
    
    [System.Serializable]
    public class CurrencyLoot : ILootDrop {
        /// <summary>
        /// Chooses every presentation value below; the branches in each getter must stay in step so
        /// a currency's color, stroke and rarity agree.
        /// </summary>
        public CurrencyType type;
        public int amount = 0;

        public CurrencyLoot() {}

        public LootDropType GetLootDropType() {
            return LootDropType.Currency;
        }

        public void Initialize() {
            
        }

        public string GetLootDropName() {
            // The {AMOUNT} placeholder in the localized text is replaced by the amount as
            // formatted by ToCommaString.
            switch (type) {
                case CurrencyType.Gold:
                return LocalizationManager.GetText("ui_common_gold_bonus").Replace("{AMOUNT}", amount.ToCommaString());
                case CurrencyType.Gem:
                return LocalizationManager.GetText("ui_common_gems_bonus").Replace("{AMOUNT}", amount.ToCommaString());
                default:
                break;
            }
            // Fallback for currencies without a localized key: an amount of 5 gives "5 " followed
            // by the enum name.
            return amount.ToString() + " " + type.ToString();
        }
                
        public Sprite ExtractSpriteInst() {
            return null;
        }

        public Color GetLootDropNameColor() {
            switch (type) {
                case CurrencyType.Gold:
                // Gold and gems reuse the rarity label colors, so they read like rare and mythic
                // drops; this matches GetLootDropNameColorType and GetLootDropRarity.
                return UI.Style.GetLabelColor(UILabelColorType.RarityRare).color;
                case CurrencyType.Gem:
                return UI.Style.GetLabelColor(UILabelColorType.RarityMythic).color;
                default:
                break;
            }
            return UI.Style.GetLabelColor(UILabelColorType.White).color;
        }

        public UILabelColorType GetLootDropNameColorType() {
            switch (type) {
                case CurrencyType.Gold:
                return UILabelColorType.RarityRare;
                case CurrencyType.Gem:
                return UILabelColorType.RarityMythic;
                default:
                break;
            }
            return UILabelColorType.White;
        }

        public Color GetLootDropNameEffectColor() {
            switch (type) {
                case CurrencyType.Gold:
                return UI.Style.GetLabelStrokeColor(UILabelStrokeType.RarityRare).color;
                case CurrencyType.Gem:
                return UI.Style.GetLabelStrokeColor(UILabelStrokeType.RarityMythic).color;
                default:
                break;
            }
            return UI.Style.GetLabelStrokeColor(UILabelStrokeType.Black).color;
        }

        public UILabelStrokeType GetLootDropNameStrokeType() {
            switch (type) {
                case CurrencyType.Gold:
                return UILabelStrokeType.RarityRare;
                case CurrencyType.Gem:
                return UILabelStrokeType.RarityMythic;
                default:
                break;
            }
            return UILabelStrokeType.Black;
        }

        public string GetLootDropIconSpriteName() {
            switch (type) {
                case CurrencyType.Gold:
                return "icon_loot_gold";
                case CurrencyType.Gem:
                return "icon_loot_gem";
                default:
                break;
            }
            // Currencies other than gold and gem have no icon name and get an empty string.
            return string.Empty;
        }

        public string GetLootDropMiniLootName() {
            return GetLootDropName();
        }

        public Rarity GetLootDropRarity() {            
            switch (type) {
                case CurrencyType.Gold:
                return Rarity.Rare;
                case CurrencyType.Gem:
                return Rarity.Mythic;
                default:
                break;
            }
            return Rarity.Basic;
        }

        public UIAtlas GetLootDropBigIconAtlas() {
            return Game.Def.uiAtlas;
        }

        public string GetLootDropBigIconSpriteName() {
            return string.Empty;
        }
    }
}
