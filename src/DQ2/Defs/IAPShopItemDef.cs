using UnityEngine;

namespace CALNEVEL
{
	[System.Serializable]
	public abstract class IAPShopItemDef : IIAPShopItem
	{
		public int id;
		public bool enabled;

		public string identifier;
		public string iconImage;
		public string NameToken;
		public string bannerToken;

		public int cost;
		public CurrencyType currencyType = CurrencyType.Gem;

		public SalesDef salesDef;

		public virtual string GetIAPShopName()
		{
			return LocalizationManager.GetText(NameToken);
		}

		public string GetIAPShopLevel()
		{
			return string.Empty;
		}

		public virtual UIAtlas GetIAPShopUIAtlas()
		{
			return Game.Def.iapAtlas;
		}

		public virtual string GetIAPShopSpriteName()
		{
			return iconImage;
		}

		public string GetIAPShopCostString()
		{
			return string.IsNullOrEmpty(identifier) ? GetIAPShopCost().ToString() : UnityServices.GetProduct(identifier).localizedPrice;
		}

		public string GetIAPShopCurrencyIcon()
		{
			return string.IsNullOrEmpty(identifier) ? GetIAPShopCurrencyType().GetIconName() : string.Empty;
		}

		public virtual void IAPShopInitialize()
		{
		}

		public virtual CurrencyType GetIAPShopCurrencyType()
		{
			return string.IsNullOrEmpty(identifier) ? currencyType : CurrencyType.None;
		}

		public virtual int GetIAPShopCost()
		{
			return ApplySale(cost);
		}

		protected int ApplySale(int baseCost)
		{
			SaleDef saleDef = GetSaleDef();
			if (saleDef != null && saleDef.IsActive)
			{
				return Mathf.Max(1, baseCost - Mathf.FloorToInt(baseCost * (saleDef.saleAmount / 100f)));
			}
			return baseCost;
		}

		public virtual string GetIAPShopQuantityLeft()
		{
			return string.Empty;
		}

		public string GetIAPShopStackAmount()
		{
			return string.Empty;
		}

		public virtual bool IsIAPShopItemSoldOut()
		{
			return false;
		}

		public virtual Rarity GetIAPShopRarity()
		{
			return Rarity.None;
		}

		public abstract string GetIAPShopCurrencyQuantity();

		public virtual bool ShowIAPShopItemFrame()
		{
			return false;
		}

		public virtual string GetIAPItemDuration()
		{
			return string.Empty;
		}

		public SaleDef GetSaleDef()
		{
			return salesDef != null ? salesDef.ActiveSale : null;
		}

		public bool IsOnSale()
		{
			SaleDef saleDef = GetSaleDef();
			return saleDef != null && saleDef.IsActive;
		}

		protected static bool HasFollowed(SocialMediaPlatform platform)
		{
			if (PlayerManager.socialMediaData != null)
			{
				for (int i = 0; i < PlayerManager.socialMediaData.Length; i++)
				{
					SocialMediaData data = PlayerManager.socialMediaData[i];
					if (data.platform == platform && data.followed)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
