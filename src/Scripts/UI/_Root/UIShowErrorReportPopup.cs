namespace CALNEVEL
{
	public class UIShowErrorReportPopup : UIRequest
	{
		public string logMessage;
		public string stackTrace;
	}
}
