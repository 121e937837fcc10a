namespace CALNEVEL
{
	public class UIMiniEntranceRequest : UIRequest
	{
	}
}
