namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopAdWatchDef : IAPShopItemDef
	{
		public int weight;
		public int gemAmount;

		public override string GetIAPShopCurrencyQuantity()
		{
			return "+" + gemAmount.ToCommaString();
		}

		public override bool IsIAPShopItemSoldOut()
		{
			return PlayerManager.adBonusData == null || PlayerManager.adBonusData.adsLeft <= 0;
		}
	}
}
