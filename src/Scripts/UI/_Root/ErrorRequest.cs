namespace CALNEVEL
{
	public class ErrorRequest : ConfirmRequest
	{
	}
}
