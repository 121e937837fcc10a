namespace CALNEVEL
{
	public class PopupDialogRequest : UIRequest
	{
		public DialogueData data;
	}
}
