namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopBlessingDef : IAPShopItemDef
	{
		public int blessingId;
		public Rarity rarity;

		[System.NonSerialized]
		public BlessingDef blessingDef;

		public override void IAPShopInitialize()
		{
			blessingDef = DefManager.GetBlessingByDefId(blessingId);
		}

		public override string GetIAPShopName()
		{
			return blessingDef.LocalizedName;
		}

		public override UIAtlas GetIAPShopUIAtlas()
		{
			return Game.Def.miscAtlas;
		}

		public override string GetIAPShopSpriteName()
		{
			return blessingDef.IconSpriteName;
		}

		public override CurrencyType GetIAPShopCurrencyType()
		{
			return blessingDef.currencyType;
		}

		public override int GetIAPShopCost()
		{
			return ApplySale(blessingDef.cost);
		}

		public override Rarity GetIAPShopRarity()
		{
			return rarity;
		}

		public override string GetIAPShopCurrencyQuantity()
		{
			return string.Empty;
		}

		public override bool ShowIAPShopItemFrame()
		{
			return true;
		}

		public override string GetIAPItemDuration()
		{
			return System.TimeSpan.FromMinutes(blessingDef.durationMinutes).ToHMSTimeLeftString();
		}
	}
}
