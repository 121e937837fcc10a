namespace CALNEVEL
{
	public class UIPlayerStatusPopupRequest : UIRequest
	{
		public PlayerStatusTab startingTab;
	}
}
