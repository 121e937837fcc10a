namespace CALNEVEL
{
	public class UIMemberDetailsRequest : UIRequest
	{
		public GuildMemberData member;
		public UIRequest returnTo;
	}
}
