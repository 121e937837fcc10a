namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopGemBundleDef : IAPShopItemDef
	{
		public int gemAmount;
		public int totalDollars;

		public override string GetIAPShopCurrencyQuantity()
		{
			return "+" + gemAmount.ToCommaString();
		}
	}
}
