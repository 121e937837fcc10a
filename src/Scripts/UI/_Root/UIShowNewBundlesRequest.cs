namespace CALNEVEL
{
	public class UIShowNewBundlesRequest : UIRequest
	{
		public IAPShopBundleDef newBundle;
	}
}
