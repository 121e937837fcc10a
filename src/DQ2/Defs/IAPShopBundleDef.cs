namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopBundleDef
	{
		public int id;
		public bool disabled;
		public string identifier;

		public bool isRaidBundle;
		public int visibilityOrder;
		public int purchaseLimit;
		public int totalDollars;

		public string iconImage;
		public string highlightText;
		public string highlightTextVal;

		public RewardDef[] contents;

		[System.NonSerialized]
		public BundleVisibilityData visibilityData;

		public string LocalizedName { get { return LocalizationManager.GetText("iap_bundle_name_" + id); } }
		public string LocalizedDesc { get { return LocalizationManager.GetText("iap_bundle_desc_" + id); } }

		public int GoldAmount { get { return GetRewardAmount(RewardType.Gold); } }
		public int GemAmount { get { return GetRewardAmount(RewardType.Gems); } }

		int GetRewardAmount(RewardType type)
		{
			int total = 0;
			for (int i = 0; i < contents.Length; i++)
			{
				if (contents[i].rewardType == type)
				{
					total += contents[i].amount;
				}
			}
			return total;
		}

		public bool CanShow()
		{
			if (purchaseLimit > 0)
			{
				PurchaseData purchaseData = PlayerManager.GetPurchaseDataForIdentifier(identifier);
				if (purchaseData != null && purchaseData.purchaseCount >= purchaseLimit)
				{
					return false;
				}
			}

			visibilityData = Game.localDataInstance.GetVisibilityDataForBundleId(id);
			if (visibilityData != null && visibilityData.visibileUntilUnixTime > 0)
			{
				return visibilityData.visibileUntilUnixTime > ServerManager.CurrentUnixTime;
			}
			return true;
		}
	}
}
