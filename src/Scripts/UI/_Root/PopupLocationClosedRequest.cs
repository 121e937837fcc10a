namespace CALNEVEL
{
	public class PopupLocationClosedRequest : UIRequest
	{
		public int nodeDefId;
	}
}
