namespace CALNEVEL
{
	public class UIGuildIconRequest : UIRequest
	{
		public UIRequest returnRequest;
	}
}
