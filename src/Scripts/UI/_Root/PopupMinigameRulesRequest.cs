namespace CALNEVEL
{
	public class PopupMinigameRulesRequest : UIRequest
	{
	}
}
