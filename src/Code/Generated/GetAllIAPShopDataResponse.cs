/*
 * Serializable shop entries and the payloads for fetching the whole in-app shop. Three entry
 * types, plain items, gear and chests, each answer the same IIAPShopItem queries, so one shop
 * display can ask any of them for a name, icon, rarity, cost, currency and sale state.
 * GetAllIAPShopDataResponse carries arrays of each entry type plus per-category expiry times. Item
 * entries must be initialized before use, because their def lookup happens only in
 * IAPShopInitialize. Gear entries defer to their GearInstance base, and chests look up their def
 * on first access.
 */
namespace CALNEVEL {
    [System.Serializable]
    public class IAPShopItemInst : IIAPShopItem {
        /// <summary>
        /// Filled from the server JSON by field name; itemDefId is the key IAPShopInitialize
        /// resolves into _itemDef.
        /// </summary>
        public int itemDefId;
        public int currentAmount;
        public int maxStackAmount;
        public int stackQuantity;
        public int index;
        public SalesDef salesDef;

        /// <summary>
        /// Stays null until IAPShopInitialize runs, and is not serialized, so every getter that
        /// reads it needs IAPShopInitialize to have run first.
        /// </summary>
        [System.NonSerialized] private ItemDef _itemDef;

        public ItemDef ItemDef {
            get => _itemDef;
        }

        /// <summary>
        /// Per-unit def cost times the stack size, for example 3 × 20 = 60; an active sale changes
        /// only the displayed quantity, not this cost.
        /// </summary>
        public int TotalCost => stackQuantity * _itemDef.cost;

        public string GetIAPShopName() {
            return _itemDef.LocalizedName;
        }

        public string GetIAPShopLevel() {
            return string.Empty;
        }

        public UIAtlas GetIAPShopUIAtlas() {
            return Game.Def.uiAtlas;
        }

        public string GetIAPShopSpriteName() {
            return _itemDef.IconSpriteName;
        }

        public string GetIAPShopCurrencyIcon() {
            return _itemDef.currencyType.GetIconName();
        }

        public Rarity GetIAPShopRarity() {
            return _itemDef.rarity;
        }

        public string GetIAPShopCurrencyQuantity() {
            return string.Empty;
        }

        public bool ShowIAPShopItemFrame() {
            return true;
        }

        public string GetIAPItemDuration() {
            return string.Empty;
        }

        public SaleDef GetSaleDef() {
            // salesDef itself is dereferenced, so it must be set; ActiveSale may return null,
            // which IsOnSale handles.
            return salesDef.ActiveSale;
        }

        public bool IsOnSale() {
            var isOnSale = false;
            var saleDef = GetSaleDef();
            // With no active sale the entry counts as not on sale; otherwise the sale's own
            // IsActive flag decides.
            if (saleDef != null)
                isOnSale = saleDef.IsActive;
            return isOnSale;
        }

        public void IAPShopInitialize() {
            // Looks the def up only once, so repeated calls keep the first lookup.
            if (_itemDef == null)
                _itemDef = DefManager.GetItemDef(itemDefId);
        }

        public CurrencyType GetIAPShopCurrencyType() {
            return _itemDef.currencyType;
        }

        public int GetIAPShopCost() {
            return TotalCost;
        }

        public bool IsIAPShopItemSoldOut() {
            // Zero or a negative count both show as sold out.
            return currentAmount <= 0;
        }

        public string GetIAPShopQuantityLeft() {
            var left = LocalizationManager.GetText("ui_iap_amount_available");
            // Fills both placeholders of the localized template with the current and maximum
            // counts.
            left = left.Replace("{AMOUNT}", currentAmount.ToString());
            left = left.Replace("{MAX_AMOUNT}", maxStackAmount.ToString());
            return left;
        }

        public string GetIAPShopStackAmount() {
            var quantity = stackQuantity;
            var isOnSale = IsOnSale();
            var saleDef = GetSaleDef();
            var discount = string.Empty;
            // During a sale the bonus is saleAmount percent of the stack, rounded down, and the
            // text gets a colour tag. For example 5 units at 30 give 5 + floor(1.5) = 6, shown as
            // the tag then "x6".
            if (isOnSale && saleDef != null) {
                discount += "[00ff00]";
                quantity += UnityEngine.Mathf.FloorToInt(quantity * (saleDef.saleAmount / 100f));
            }
            // A quantity of 1 shows no count, so a single unit on sale returns only the colour
            // tag.
            return discount + (quantity > 1 ? "x" + quantity : string.Empty);
        }

        public string GetIAPShopCostString() {
            return TotalCost.ToString();
        }
    }

    [System.Serializable]
    public class IAPShopGearInst : GearInstance, IIAPShopItem {
        public CurrencyType currencyType;
        public int cost;
        public int currentAmount;
        public int maxAmount;
        public int index;
        public CharacterClass classDefId;
        public SalesDef salesDef;

        public string GetIAPShopName() {
            return GetLootDropName();
        }

        public string GetIAPShopLevel() {
            // Inserts the inherited gear level into the localized level template.
            return LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", this.level.ToString());
        }

        public UIAtlas GetIAPShopUIAtlas() {
            return Game.Def.uiAtlas;
        }

        public string GetIAPShopSpriteName() {
            return GetIconSpriteName();
        }

        public string GetIAPShopCurrencyIcon() {
            return currencyType.GetIconName();
        }

        public string GetIAPShopCostString() {
            return cost.ToString();
        }

        public Rarity GetIAPShopRarity() {
            return rarity;
        }

        public string GetIAPShopCurrencyQuantity() {
            return string.Empty;
        }

        public bool ShowIAPShopItemFrame() {
            return true;
        }

        public string GetIAPItemDuration() {
            return string.Empty;
        }

        public SaleDef GetSaleDef() {
            return salesDef.ActiveSale;
        }

        public bool IsOnSale() {
            var isOnSale = false;
            var saleDef = GetSaleDef();
            if (saleDef != null)
                isOnSale = saleDef.IsActive;
            return isOnSale;
        }

        public bool IsIAPShopItemSoldOut() {
            return currentAmount <= 0;
        }

        public string GetIAPShopQuantityLeft() {
            return string.Empty;
        }

        public void IAPShopInitialize() {
            // Delegates setup to the base gear initialization.
            Initialize();
        }

        public CurrencyType GetIAPShopCurrencyType() {
            return currencyType;
        }

        public int GetIAPShopCost() {
            return cost;
        }

        public string GetIAPShopStackAmount() {
            return string.Empty;
        }
    }

    [System.Serializable]
    public class IAPShopChestInst : IIAPShopItem {
        public int defId;
        public int currentAmount;
        public int maxAmount;
        public int index;
        public SalesDef salesDef;

        /// <summary>
        /// Filled lazily by the ChestDef property from defId.
        /// </summary>
        private ChestDef _chestDef;

        public ChestDef ChestDef {
            get {
                // Fetches the def on first access and reuses it afterwards.
                if (_chestDef == null)
                    _chestDef = DefManager.GetChestDef(defId);
                return _chestDef;
            }
        }

        public bool IsFreeSlot {
            // An index of -1 marks the free chest rather than a paid slot.
            get { return index == -1; }
        }

        public int ChestLevel {
            get {
                // Taken from the player's current class each time it is read, so the level and
                // cost follow that class.
                var chestLevel = PlayerManager.CurrentClassInst.level;
                return chestLevel;
            }
        }

        public int ChestCost {
            get {
                // Grows linearly from the base cost and is rounded up. At level 1 the cost is
                // exactly baseCost. With baseCost 100, growthCost 12.5 and level 4, the result is
                // 100 + 3 × 12.5 = 137.5, which rounds up to 138.
                var cost = UnityEngine.Mathf.CeilToInt(ChestDef.baseCost + ((ChestLevel - 1) * ChestDef.growthCost));
                return cost;
            }
        }

        public string GetIAPShopName() {
            return ChestDef.LocalizedName;
        }

        public UIAtlas GetIAPShopUIAtlas() {
            return Game.Def.uiAtlas;
        }

        public string GetIAPShopSpriteName() {
            return ChestDef.IconSpriteName;
        }

        public string GetIAPShopQuantityLeft() {
            return string.Empty;
        }

        public string GetIAPShopStackAmount() {
            return string.Empty;
        }

        public Rarity GetIAPShopRarity() {
            return ChestDef.rarity;
        }

        public string GetIAPShopCurrencyQuantity() {
            return string.Empty;
        }

        public bool ShowIAPShopItemFrame() {
            return true;
        }

        public string GetIAPItemDuration() {
            return string.Empty;
        }

        public SaleDef GetSaleDef() {
            return salesDef.ActiveSale;
        }

        public bool IsOnSale() {
            var isOnSale = false;
            var saleDef = GetSaleDef();
            if (saleDef != null)
                isOnSale = saleDef.IsActive;
            return isOnSale;
        }

        public string GetIAPShopLevel() {
            return LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", ChestLevel.ToString());
        }

        public string GetIAPShopCostString() {
            return ChestCost.ToString();
        }

        public string GetIAPShopCurrencyIcon() {
            return ChestDef.currencyType.GetIconName();
        }

        public bool IsIAPShopItemSoldOut() {
            return currentAmount <= 0;
        }

        /// <summary>
        /// Needs no setup, since ChestDef loads itself on demand.
        /// </summary>
        public void IAPShopInitialize() { }

        public CurrencyType GetIAPShopCurrencyType() {
            return ChestDef.currencyType;
        }

        public int GetIAPShopCost() {
            return ChestCost;
        }
    }

    [System.Serializable]
    public class GetAllIAPShopDataRequest : AuthenticatedServerRequest {
        // No members.
    }

    [System.Serializable]
    public class GetAllIAPShopDataResponse : BaseServerResponse {
        public bool success;
        public int itemExpireUnixTime;
        public IAPShopItemInst[] items;
        public int gearExpireUnixTime;
        public IAPShopGearInst[] gear;
        public IAPShopGearInst[] specialGear;
        public int chestExpireUnixTime;
        public IAPShopChestInst[] chests;
        /// <summary>
        /// The free chest arrives apart from the paid chests array.
        /// </summary>
        public IAPShopChestInst freeChest;
        public AdBonusData adsData;
    }
}
