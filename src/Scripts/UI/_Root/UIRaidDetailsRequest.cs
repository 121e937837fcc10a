namespace CALNEVEL
{
	public class UIRaidDetailsRequest : UIRequest
	{
	}
}
