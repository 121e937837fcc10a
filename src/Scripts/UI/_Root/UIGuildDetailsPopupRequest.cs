namespace CALNEVEL
{
	public class UIGuildDetailsPopupRequest : UIRequest
	{
		public int guildId;
	}
}
