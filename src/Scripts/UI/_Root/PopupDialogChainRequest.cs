using System;

namespace CALNEVEL
{
	public class PopupDialogChainRequest : UIRequest
	{
		public Character character;
		public string[] messages;
		public Action onFinish;
		public DialogMood mood;
	}
}
