namespace CALNEVEL
{
	/// <summary>
	/// A request to show a screen, sub screen or popup; UI queues it and hands it to the shown UIBase's SetContent.
	/// Subclasses carry the content of a particular screen.
	/// </summary>
	public class UIRequest
	{
		public UIType type;
		public UISubType subType;

		public UIRequest()
		{
		}

		public UIRequest(UISubType subType, UIType type)
		{
			this.subType = subType;
			this.type = type;
		}
	}
}
