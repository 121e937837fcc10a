namespace CALNEVEL
{
	public class UIBannerSelectRequest : UIRequest
	{
		public UIRequest returnRequest;
	}
}
