namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopFacebookDef : IAPShopItemDef
	{
		public string url;
		public int gemAmount;

		public override string GetIAPShopCurrencyQuantity()
		{
			return "+" + gemAmount.ToCommaString();
		}

		public override bool IsIAPShopItemSoldOut()
		{
			return HasFollowed(SocialMediaPlatform.Facebook);
		}
	}
}
