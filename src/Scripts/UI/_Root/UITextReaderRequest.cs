namespace CALNEVEL
{
	public class UITextReaderRequest : UIRequest
	{
		public string title;
		public string textAssetName;
		public UIRequest returnTo;
	}
}
