namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopGoldItemDef : IAPShopItemDef
	{
		public int goldAmount;

		public override string GetIAPShopCurrencyQuantity()
		{
			return "+" + goldAmount.ToCommaString();
		}
	}
}
