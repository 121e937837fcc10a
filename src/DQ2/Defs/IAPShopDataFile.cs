using System.Collections.Generic;

namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopDataFile : BaseDataFile
	{
		public float goldToGemRatio;
		public int adStackSize;

		public List<IAPShopSectionType> sectionDisplayOrder;

		public IAPShopBundleDef[] bundleDefs;
		public IAPShopGemBundleDef[] gemBundles;
		public IAPShopGoldItemDef[] goldItems;
		public IAPShopBlessingDef[] blessings;
		public IAPShopAdWatchDef[] adWatchBonuses;
		public IAPShopFacebookDef facebookBonus;
		public IAPShopTwitterDef twitterBonus;
		public List<IAPShopKeyItemDef> goldExpansionDefs;
		public List<IAPShopKeyItemDef> invExpansionDefs;
		public IAPShopSpecialGearDef specialGear;

		public void Initialize()
		{
			for (int i = 0; i < goldExpansionDefs.Count; i++)
			{
				goldExpansionDefs[i].iapType = IAPShopKeyItemType.WalletExpansion;
				goldExpansionDefs[i].IAPShopInitialize();
			}
			for (int i = 0; i < invExpansionDefs.Count; i++)
			{
				invExpansionDefs[i].iapType = IAPShopKeyItemType.InventoryExpansion;
				invExpansionDefs[i].IAPShopInitialize();
			}
			for (int i = 0; i < blessings.Length; i++)
			{
				blessings[i].IAPShopInitialize();
			}
		}
	}
}
