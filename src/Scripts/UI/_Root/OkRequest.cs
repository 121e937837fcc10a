namespace CALNEVEL
{
	public class OkRequest : ConfirmRequest
	{
	}
}
