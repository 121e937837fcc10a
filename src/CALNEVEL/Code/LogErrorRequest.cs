using System;

namespace CALNEVEL
{
	[Serializable]
	public class LogErrorRequest : BaseServerRequest
	{
		public int pId;
		public string platform;
		public string logMessage;
		public string stackTrace;
		public string userInfo;
	}
}
