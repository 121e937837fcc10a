using System;

namespace CALNEVEL
{
	public class UISocialScreenShareRequest : UIRequest
	{
		public Action closeCallback;
	}
}
