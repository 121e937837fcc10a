namespace CALNEVEL
{
	public class PopupPrizesRequest : UIRequest
	{
	}
}
