namespace CALNEVEL
{
	public class UIGuildApplicantsPopupRequest : UIRequest
	{
		public int guildId;
	}
}
