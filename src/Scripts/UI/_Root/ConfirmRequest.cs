using System;

namespace CALNEVEL
{
	public class ConfirmRequest : UIRequest
	{
		public string title;
		public string body;
		public string yesText;
		public string noText;
		public Action confirmCallBack;
		public Action noCallBack;
		public bool closeOnConfirm = true;
	}
}
