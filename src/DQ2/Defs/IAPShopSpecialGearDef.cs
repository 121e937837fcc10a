namespace CALNEVEL
{
	[System.Serializable]
	public class IAPShopSpecialGearDef
	{
		public ServerTimeSpans timeSpans;
	}
}
