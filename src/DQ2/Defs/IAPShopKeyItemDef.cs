/*
 * Shop entry that sells a key item, implementing IIAPShopItem for the shop UI. An entry with an
 * empty identifier is priced in an in-game currency, possibly discounted by the active sale from
 * salesDef. An entry with an identifier takes its price string from UnityServices and reports
 * CurrencyType.None with no currency icon. keyItemDef is not serialized and is filled by
 * IAPShopInitialize, which must run before it is read.
 */
using UnityEngine;

namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopKeyItemDef : IIAPShopItem
	{
		public int id;
		public int keyItemId;

        [System.NonSerialized]
        public KeyItemDef keyItemDef;

        [System.NonSerialized]
        public IAPShopKeyItemType iapType;

        public int cost;
		public string iconImage;

		public string NameToken;
		public string DescToken;

		public int AddedValue;
		public string identifier;
		public string bannerToken; // not-localized banner image name. Used with bannerToken prefix

		public int totalDollars; // US Dollars

		public bool enabled;

		public SalesDef salesDef;

        public CurrencyType currencyType = CurrencyType.Gem;

		//IAPShopItemDef
		public string GetIAPShopName()
		{
			return LocalizationManager.GetText(NameToken);
		}

		public string GetIAPShopDesc()
		{
			// {VALUE} receives the plus-prefixed AddedValue built by GetIAPShopCurrencyQuantity.
			return LocalizationManager.GetText(DescToken).Replace("{VALUE}", GetIAPShopCurrencyQuantity());
		}

		public string GetIAPShopLevel()
		{
			return string.Empty;
		}

		public UIAtlas GetIAPShopUIAtlas()
		{
			return Game.Def.miscAtlas;
		}

		public string GetIAPShopSpriteName()
		{
			return iconImage;
		}

		public string GetIAPShopCostString()
		{
			// With an empty identifier this shows the possibly discounted number from
			// GetIAPShopCost; otherwise it shows the store's localized price for that product.
			return string.IsNullOrEmpty(identifier) ? GetIAPShopCost().ToString() : UnityServices.GetProduct(identifier).localizedPrice;
		}

		public string GetIAPShopCurrencyIcon()
		{
			return string.IsNullOrEmpty(identifier) ? GetIAPShopCurrencyType().GetIconName() : string.Empty;
		}

		public CurrencyType GetIAPShopCurrencyType()
		{
            return string.IsNullOrEmpty(identifier) ? currencyType : CurrencyType.None;
		}

		public int GetIAPShopCost()
		{
			int cost = this.cost;

			bool onSale = IsOnSale();
			SaleDef saleDef = GetSaleDef();
			if (onSale && saleDef != null) {
				// The discount rounds down on the amount taken off, then clamps to at least 1:
				// cost 150 at saleAmount 20 loses 30 and becomes 120, while cost 1 at saleAmount
				// 100 would reach 0 and is raised to 1.
				cost = Mathf.Max(1, cost - Mathf.FloorToInt(cost * (saleDef.saleAmount / 100f))); 
			}

			return cost;
		}

		public string GetIAPShopQuantityLeft()
		{
			return string.Empty;
		}

		public string GetIAPShopStackAmount()
		{
			return string.Empty;
		}

		public bool IsIAPShopItemSoldOut()
		{
			return false;
		}

		public Rarity GetIAPShopRarity()
		{
			return Rarity.None;
		}

		public string GetIAPShopCurrencyQuantity()
		{
			return "+" + AddedValue.ToCommaString();
		}

		public bool ShowIAPShopItemFrame()
		{
			return false;
		}

        public string GetIAPItemDuration()
        {
            return string.Empty;
        }

        public SaleDef GetSaleDef()
        {
            // salesDef must be non-null here; ActiveSale returns the first active sale or null.
            return salesDef.ActiveSale;
        }

        public bool IsOnSale()
		{
			bool isOnSale = false;

			SaleDef saleDef = GetSaleDef();
			if (saleDef != null)
			{
				isOnSale = saleDef.IsActive;
			}

			return isOnSale;
		}
        public void IAPShopInitialize()
        {
            keyItemDef = DefManager.GetKeyItemDef(keyItemId);
        }
    }
}
