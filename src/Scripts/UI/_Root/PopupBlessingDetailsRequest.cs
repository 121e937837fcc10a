namespace CALNEVEL
{
	public class PopupBlessingDetailsRequest : UIRequest
	{
		public IAPShopBlessingDef def;
	}
}
